/*
 * Slides the panel between its scene position and that position plus _hideOffset, using a
 * TweenPosition that Awake adds if none exists. Start snaps the panel to the hidden spot, which is
 * 150 units up by default.
 */
using UnityEngine;

public class InfoPanel : MonoBehaviour 
{
	protected TweenPosition _tweenPos;
	public UILabel _label;
	protected Vector3 _defaultPos = Vector3.zero;
	public Vector3 _hideOffset = new Vector3(0, 150, 0);
	public float _tweenTime = 0.5f;


	protected void Awake()
	{
		_tweenPos = GetComponent<TweenPosition>();
		if (_tweenPos == null)
		{
			_tweenPos = gameObject.AddComponent<TweenPosition>();
		}

		_defaultPos = transform.localPosition;
	}

	protected void Start()
	{
		transform.localPosition = _defaultPos + _hideOffset;
		Hide();
	}

	public void Show(string text, float lifetime = -1)
	{
		if (string.IsNullOrEmpty(text) == false && _label != null)
		{
			_label.text = text;
		}
		TweenPosition.Begin(gameObject, _tweenTime, _defaultPos);

		// A lifetime of zero or less, including the default of -1, leaves the panel shown.
		if (lifetime > 0)
		{
			Invoke("Hide", lifetime);
		}
	}

	public void Hide()
	{
		TweenPosition.Begin(gameObject, _tweenTime, _defaultPos + _hideOffset);
	}
}
