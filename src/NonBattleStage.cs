/*
 * Unity component that only holds a private Actor reference named princess.
 */
using UnityEngine;

public class NonBattleStage : MonoBehaviour {

	private Actor princess;
}
