/*
 * Collects the tweens on this object and its active children once in Awake. Play activates the
 * object and restarts them all from the start, and Stop only deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayTweens : MonoBehaviour 
{
	protected GameObject _obj;
	protected List<UITweener> _tweens = new List<UITweener>();

	protected void Awake()
	{
		_obj = gameObject;

		UITweener[] tweens = _obj.GetComponentsInChildren<UITweener>();
		foreach (UITweener tween in tweens)
		{
			_tweens.Add(tween);
		}
	}

	public void Play()
	{
		_obj.SetActive(true);
		foreach (UITweener tween in _tweens)
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	public void Stop()
	{
		_obj.SetActive(false);
	}
}
