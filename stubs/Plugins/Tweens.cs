// Stand-in for NGUI's tweens and event delegates: tweens interpolate over time, then disable themselves and call onFinished.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();
	Callback call;
	public EventDelegate(Callback call) { this.call = call; }
	public void Execute() { call(); }
	public static EventDelegate Add(List<EventDelegate> list, Callback call) { EventDelegate e = new EventDelegate(call); list.Add(e); return e; }
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float factor;

	public float tweenFactor { set { factor = Mathf.Clamp01(value); Sample(factor); } }
	protected abstract void Sample(float f);
	public void ResetToBeginning() { tweenFactor = 0f; }
	public void PlayForward() { enabled = true; }

	void Update()
	{
		float dt = Time.unscaledDeltaTime;
		// Always linear in unscaled time; NGUI's tweener also offers delay, easing curves and loop
		// styles.
		tweenFactor = duration > 0f ? factor + dt / duration : 1f;
		if (factor < 1f) return;
		enabled = false;
		foreach (EventDelegate e in onFinished.ToArray()) e.Execute();
	}

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T t = go.GetComponent<T>();
		if (t == null) t = go.AddComponent<T>();
		// Zero or negative durations finish on the next Update; NGUI's Begin jumps to the end and
		// disables the tween immediately.
		t.duration = duration; t.factor = 0f; t.enabled = true;
		return t;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition t = Begin<TweenPosition>(go, duration);
		t.from = go.transform.localPosition; t.to = pos;
		return t;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	public float value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.alpha : GetComponent<UIPanel>().alpha; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.alpha = value; else GetComponent<UIPanel>().alpha = value; }
	}
	protected override void Sample(float f) { value = Mathf.Lerp(from, to, f); }
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha t = Begin<TweenAlpha>(go, duration);
		t.from = t.value; t.to = alpha;
		return t;
	}
}
