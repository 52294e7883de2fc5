/*
 * Animates a loading indicator by showing one of _toggleObjs at a time and advancing every
 * _animDelay seconds. Each enable resets isDoneLoading and puts the in-game HUD in front-end mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadingScreen : MonoBehaviour 
{
	public List<GameObject> _toggleObjs = new List<GameObject>();
	public float _animDelay = 0.25f;
	protected bool _isDoneLoading = false;
	public bool isDoneLoading { get { return _isDoneLoading; } set { _isDoneLoading = value; } }

	protected void OnEnable()
	{
		isDoneLoading = false;
		Game.hud.inGameHUD.SetForFE();
		StartCoroutine(DoUpdate());
	}

	protected void OnDisable()
	{
		StopCoroutine(DoUpdate());
	}

	protected IEnumerator DoUpdate()
	{
		int idx = 0;
		while (enabled == true && gameObject.activeInHierarchy == true)
		{
			for (int i = 0; i < _toggleObjs.Count; ++i)
			{
				_toggleObjs[i].SetActive(i == idx);
			}
			
			// Wraps around. With three objects, the order is 0, 1, 2, 0.
			idx = (idx + 1) % _toggleObjs.Count;
			
			yield return StartCoroutine(MathUtil.WaitForRealSeconds(_animDelay));
		}
	}
}
