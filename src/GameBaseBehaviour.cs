/*
 * Unity base behaviour carrying a cached transform; Dispose runs the overridable Dispose(true),
 * then suppresses finalization.
 */
using System;
using UnityEngine;

public abstract class GameBaseBehaviour : MonoBehaviour, System.IDisposable
{
	protected Transform _transform;
	protected bool _disposed;

	protected GameBaseBehaviour(){}
	
	/// IDisposable 成员方法
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing) { }
}
