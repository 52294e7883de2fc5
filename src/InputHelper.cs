using UnityEngine;

public static class InputHelper {
	// Called once a frame by Game; positions are read live, so nothing needs polling.
	public static void Update() {
	}

	// Screen position of touch i, or the mouse position when there is no such touch.
	public static Vector3 GetPosition(int i) {
		if(i < Input.touchCount) {
			return Input.GetTouch(i).position;
		}
		return Input.mousePosition;
	}
}
