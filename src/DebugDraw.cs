/*
 * Forwards to Debug.DrawLine; the line shows in the Scene view.
 */
using UnityEngine;

public static class DebugDraw {
	public static void DrawLine(Vector3 from, Vector3 to, Color color, float duration) {
		Debug.DrawLine(from, to, color, duration);
	}
}
