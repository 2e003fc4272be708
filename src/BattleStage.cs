using UnityEngine;

// Manages a battle stage, meaning the main action of the game.
public class BattleStage : MonoBehaviour
{
	/// <summary>
	/// Private without SerializeField, so the Inspector cannot assign it.
	/// </summary>
	private Actor princess;
	private Actor witch;
}
