/*
 * Drives a fade overlay and its caption. Each fade method clears any recorded click, activates the
 * object, restarts one tween and returns it so the caller can wait on it. A click is recorded only
 * while canClick is true. HandledClick clears both flags, so canClick must be set again before the
 * next click counts.
 */
using UnityEngine;

public class Fader : MonoBehaviour 
{
	protected bool _canClick = false;
	public bool canClick { get { return _canClick; } set { _canClick = value; } }

	protected bool _isClicked;
	public bool wasClicked { get { return _isClicked; } }

	public UITweener _fadeInTween;
	public UITweener _fadeOutTween;
	public UITweener _fadeInOutTween;

	public UILabel _label;
	public UITweener _labelTweenIn;
	public UITweener _labelTweenOut;


	public UITweener FadeIn()
	{
		_isClicked = false;
		gameObject.SetActive(true);
		_fadeInTween.ResetToBeginning();
		_fadeInTween.PlayForward();
		return _fadeInTween;
	}

	public UITweener FadeOut()
	{
		_isClicked = false;
		gameObject.SetActive(true);
		_fadeOutTween.ResetToBeginning();
		_fadeOutTween.PlayForward();
		return _fadeOutTween;
	}

	public UITweener FadeInOut()
	{
		_isClicked = false;
		gameObject.SetActive(true);
		_fadeInOutTween.ResetToBeginning();
		_fadeInOutTween.PlayForward();
		return _fadeInOutTween;
	}

	public UITweener LabelFadeIn( string text )
	{
		// The text is set before the tween restarts, so the new caption fades in rather than the
		// old one.
		_label.text = text;
		_labelTweenIn.ResetToBeginning();
		_labelTweenIn.PlayForward();
		return _labelTweenIn;
	}

	public UITweener LabelFadeOut()
	{
		_labelTweenOut.ResetToBeginning();
		_labelTweenOut.PlayForward();
		return _labelTweenOut;
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}


	public void OnClick()
	{
		if (_canClick == true)
		{
			_isClicked = true;
		}
	}

	public void HandledClick()
	{
		_isClicked = false;
		_canClick = false;
	}	
}
