/*
 * A serializable bundle of per-state settings: an interrupt level, six happiness rates, the owning
 * state, the pet and a target position that defaults to zero.
 */
using UnityEngine;
using System;

[Serializable]
public class StateDataObject
{
	public InterruptLevelEnum interruptLevel;
	public float happinessRateEnergetic;
	public float happinessRateTired;
	public float happinessRateFull;
	public float happinessRateHunger;
	public float happinessRateClean;
	public float happinessRateDirty;
	public PrincessBaseState ownState;
	public Princess pet;
	public Vector3 targetPosition = Vector3.zero;

}
