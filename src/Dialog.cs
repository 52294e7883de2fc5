/*
 * Shows a conversation's lines one at a time in the HUD's dialog box: StartDialog rewinds and
 * shows the first, and each ShowNextDialog call advances until, past the last line, it ends the
 * conversation.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class DialogNode
{
	public bool _isHero;
	public string _textId;
}

/*
 * A conversation shown line by line in the HUD's dialog box. Lines that are not the hero's show
 * over this object.
 */
public class Dialog : Module
{
	public List<DialogNode> _nodes = new List<DialogNode>();
	public Color _color = Color.clear;

	public event VoidDelegate OnDialogCompleteCallback;

	protected int _nodeIdx;
	protected Entity _partner;

	public override void Register()
	{
		entity.dialog = this;
	}

	public void StartDialog( Entity partner )
	{
		_partner = partner;
		// Starting at -1 lets the increment land on node 0; with no nodes the dialog completes at
		// once.
		_nodeIdx = -1;
		Game.hud.dialogBox.ownerDialog = this;
		ShowNextDialog();
	}

	public void ShowNextDialog()
	{
		_nodeIdx++;
		if( _nodeIdx < _nodes.Count )
		{
			Game.hud.dialogBox.Show( _nodes[ _nodeIdx ], transform, _color );
			return;
		}

		// Past the last node; StartDialog must have run first, since _partner is used here.
		isComplete = true;
		_partner.activeDialogPartner = null;
		Game.gameplay.isInputAllowed = true;
		Game.hud.inGameHUD._pauseButton.SetActive( true );

		if( OnDialogCompleteCallback != null )
		{
			OnDialogCompleteCallback();
		}
	}

	public bool isComplete{ get; protected set; }
}
