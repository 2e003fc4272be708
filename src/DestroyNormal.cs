/*
 * DestroyBase implementation whose Destroy leaves the source tile untouched.
 */
using UnityEngine;

public class DestroyNormal : DestroyBase {

	#region implemented abstract members of DestroyBase

	public override void Destroy (TileBehaviour sourceTile)
	{
	}

	#endregion
}
