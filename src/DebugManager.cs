/*
 * Debug hook that resets stats and returns to the front end.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour {
	public void ResetGame() {
		Game.stats.Reset();
		Game.hud.ShowFE(true);
	}
}
