/*
 * Shows one localized dialog line in a box that follows a world object on the HUD. Show picks the
 * owner and colour, restarts the intro tween and places the box at once, and Update re-places it
 * every frame. OnDismiss hides the box and asks ownerDialog for the next line, so ownerDialog must
 * be set before a dismissal.
 */
using UnityEngine;

/// <summary>
/// Shows text above another gameobject as a dialog box does
/// </summary>
public class DialogBox : MonoBehaviour 
{
	public UISprite _background;
	public UILabel _label;
	public UITweener _tweenIn;
	protected Transform _owner;
	/// <summary>
	/// Added to the owner's world position before the HUD conversion, so by default the box sits
	/// 1.2 units above the owner.
	/// </summary>
	public Vector3 _offset = Vector3.up * 1.2f;
	public Color _heroColor = Color.cyan;
	public Color _otherColor = Color.yellow;

	protected Dialog _ownerDialog;
	public Dialog ownerDialog { get { return _ownerDialog; } set { _ownerDialog = value; } }


	protected void Awake()
	{
		Hide();
	}

	public void Show(DialogNode node, Transform ownerTransform, Color color)
	{
		if (node._isHero)
		{
			_owner = Game.entities.currentlySelected.transform;
			_background.color = _heroColor;
		}
		else
		{
			_owner = ownerTransform;
			// Color.clear means no colour was given, so the default colour for non-hero speakers
			// is used.
			_background.color = (color == Color.clear) ? _otherColor : color;
		}
		
		gameObject.SetActive(true);
		
		_tweenIn.ResetToBeginning();
		_tweenIn.PlayForward();
		
		_label.text = LocalizationUtil.GetString(node._textId);
		
		MoveToOwner();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnDismiss()
	{
		Hide();
		_ownerDialog.ShowNextDialog();
	}


	protected void Update()
	{
		MoveToOwner();
	}

	protected void MoveToOwner()
	{
		if (_owner != null)
		{
			transform.position = MathUtil.WorldToHudPos(_owner.position + _offset);
		}
	}
}
