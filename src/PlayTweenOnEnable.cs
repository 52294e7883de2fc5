/*
 * Restarts every listed tween from its beginning whenever this object is enabled, or when Play is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayTweenOnEnable : MonoBehaviour 
{
	public List<UITweener> _tweens = new List<UITweener>();
	
	protected void OnEnable()
	{
		Play();
	}

	public void Play()
	{
		foreach (UITweener tween in _tweens)
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}
}
