/*
 * Slides a message box in and out with two position tweens and holds text in _pendingText while a
 * tween runs. Show is the entry point and starts the show or hide tween. When a hide completes
 * with _isWaitingtoShow set, the queued text is shown next. ShowThenHide wraps Show in a timed
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InfoBox : MonoBehaviour 
{
	public UILabel _label;
	public TweenPosition _showTween;
	public TweenPosition _hideTween;
    public List<AudioClip> _sfxNewMessage = new List<AudioClip>();

	protected bool _isShowing = true;
	public bool isShowing { get { return _isShowing; } }

	protected bool _isWaitingtoShow = false;
	public bool isWaitingToShow { get { return _isWaitingtoShow; } set { _isWaitingtoShow = value; } }

	protected string _pendingText = string.Empty;
	protected Coroutine _showThenHideCoroutine;

	public void ForceHide()
	{
		_isShowing = false;
		gameObject.SetActive(false);
	}

	public void UpdateString( string text )
	{
		if (string.IsNullOrEmpty(text) == true)
		{
			// Empty or null text pauses the editor through Debug.Break, and the label is still set
			// afterwards.
			Debug.Break();
		}

		_label.text = text;
	}

	public void Show( bool show, string text = "" )
	{
		if (gameObject.activeInHierarchy == false)
		{
			gameObject.SetActive(true);
		}

		if (string.IsNullOrEmpty(text) == false || show == false)
		{
			_pendingText = text;
		}

		if (Game.gameplay == null)
		{
			return;
		}

		// While the intro plays, hide requests and new messages only deactivate the box. A show
		// with no text falls through to the rest of the method.
		if (Game.gameplay._isShowingIntro == true)
		{
			if (show == false || string.IsNullOrEmpty(text) == false)
			{
				gameObject.SetActive(false);
				return;
			}
		}

		// While a hide tween is running, the request is only stored. HideTweenComplete then shows
		// the queued text if show was true.
		if (_hideTween.enabled == true)
		{
			_isWaitingtoShow = show;
			_pendingText = text;
			return;
		}
		
		if (show == false && _isShowing == true)
		{
			DoHideTween();
		}
		else if (show == true && _isShowing == false)
		{
			DoShowTween();
		}
		else if (show == true && _isShowing == true && string.IsNullOrEmpty(_pendingText) == false)
		{
			if (_pendingText != _label.text)
			{
				_isWaitingtoShow = show;
				_pendingText = text;
				DoHideTween();
			}
		}
		
		_isShowing = show;
	}

	public void DoHideTween()
	{
		_hideTween.from = transform.localPosition;
		_hideTween.ResetToBeginning();
		_hideTween.PlayForward();
	}

	public void DoShowTween()
	{
		// The tween is skipped when the label already shows the pending text, so repeated
		// Show(true) calls don't replay it.
		if (_label.text != _pendingText && string.IsNullOrEmpty(_pendingText) == false)
		{
            Game.sounds.PlayRandomClip(_sfxNewMessage, 1f);
			_label.text = _pendingText;
			_pendingText = string.Empty;

			_showTween.ResetToBeginning();
			_showTween.PlayForward();
		}
	}

	/// <summary>
	/// HideTweenComplete copies the pending text to the label first, which would make DoShowTween
	/// skip. This variant therefore only checks that some text is pending.
	/// </summary>
	public void DoShowTween_Forced()
	{
		if (string.IsNullOrEmpty(_pendingText) == false)
		{
            Game.sounds.PlayRandomClip(_sfxNewMessage, 1f);
			_label.text = _pendingText;
			_pendingText = string.Empty;
			
			_showTween.ResetToBeginning();
			_showTween.PlayForward();
		}
	}

	public void ShowTweenComplete()
	{
		_isWaitingtoShow = false;
		_isShowing = true;
		if (_pendingText == _label.text)
		{
			_pendingText = string.Empty;
		}
	}

	public void HideTweenComplete()
	{
		_label.text = _pendingText;
		_isShowing = false;

		if (_isWaitingtoShow == true)
		{
			_isWaitingtoShow = false;
			DoShowTween_Forced();
		}
	}

	public void ShowThenHide( string text, float lifetime )
	{
		if (gameObject.activeInHierarchy == false)
		{
			gameObject.SetActive(true);
		}

		// The earlier timer is stopped, so only the newest message's lifetime hides the box.
		if (_showThenHideCoroutine != null)
		{
			StopCoroutine(_showThenHideCoroutine);
		}
		_showThenHideCoroutine = StartCoroutine(ShowThenHide_Internal(text, lifetime));
	}

	protected IEnumerator ShowThenHide_Internal( string text, float lifetime )
	{
		Show(true, text);
		yield return new WaitForSeconds(lifetime);
		Show(false, string.Empty);

		_showThenHideCoroutine = null;
	}
}
