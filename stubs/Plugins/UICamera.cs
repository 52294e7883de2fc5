// Stand-in for NGUI's UICamera and NGUITools: the host reports touches and they reach the object as NGUI's messages.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static GameObject fallThrough;
	static GameObject pressed, lastPressed;
	static float lastPressTime;
	static bool isDouble;
	const SendMessageOptions Opt = SendMessageOptions.DontRequireReceiver;

	public static void Press(GameObject target, bool isDown)
	{
		GameObject go = target != null ? target : fallThrough;
		go.SendMessage("OnPress", isDown, Opt);
		if (isDown)
		{
			isDouble = go == lastPressed && Time.unscaledTime - lastPressTime <= 0.25f;
			pressed = lastPressed = go;
			lastPressTime = Time.unscaledTime;
			return;
		}
		// Dragging never cancels the click here; NGUI drops OnClick once a press moves past its
		// drag threshold.
		if (go != pressed) return;
		pressed = null;
		go.SendMessage("OnClick", Opt);
		if (isDouble) { go.SendMessage("OnDoubleClick", Opt); lastPressed = null; }
	}

	public static void Drag(GameObject target, Vector2 delta)
	{
		(target != null ? target : fallThrough).SendMessage("OnDrag", delta, Opt);
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
}
