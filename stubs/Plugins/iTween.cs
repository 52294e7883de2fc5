// Stand-in for iTween's MoveTo: moves the object along its points over time, then removes itself.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInOutCirc }
	List<Vector3> points = new List<Vector3>();
	float time = 1f, delay, elapsed;
	EaseType ease;
	bool local, realTime, started;
	string onUpdate;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		foreach (iTween old in target.GetComponents<iTween>()) { old.enabled = false; Destroy(old); }
		iTween t = target.AddComponent<iTween>();
		if (args.ContainsKey("path")) t.points.AddRange((Vector3[])args["path"]);
		if (args.ContainsKey("position")) t.points.Add((Vector3)args["position"]);
		if (args.ContainsKey("time")) t.time = System.Convert.ToSingle(args["time"]);
		if (args.ContainsKey("delay")) t.delay = System.Convert.ToSingle(args["delay"]);
		// With no easetype this stays linear, unlike iTween, whose default ease is easeOutExpo.
		if (args.ContainsKey("easetype")) t.ease = (EaseType)args["easetype"];
		if (args.ContainsKey("islocal")) t.local = (bool)args["islocal"];
		if (args.ContainsKey("ignoretimescale")) t.realTime = (bool)args["ignoretimescale"];
		t.onUpdate = args["onupdate"] as string;
	}

	void Update()
	{
		float dt = realTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if ((delay -= dt) > 0f) return;
		if (!started) { started = true; points.Insert(0, local ? transform.localPosition : transform.position); }
		elapsed += dt;
		float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		float e = ease == EaseType.linear ? p
			: p < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * p * p)) / 2f : (1f + Mathf.Sqrt(1f - (2f - 2f * p) * (2f - 2f * p))) / 2f;
		float s = e * (points.Count - 1);
		int i = Mathf.Min((int)s, points.Count - 2);
		// Moves along straight segments between the points; iTween curves a path through them as a
		// spline.
		Vector3 v = Vector3.Lerp(points[i], points[i + 1], s - i);
		if (local) transform.localPosition = v; else transform.position = v;
		if (onUpdate != null) SendMessage(onUpdate, SendMessageOptions.DontRequireReceiver);
		if (p >= 1f) { enabled = false; Destroy(this); }
	}
}
