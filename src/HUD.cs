/*
 * Holds the persistent HUD panels. Awake keeps the object across scene loads, starts every overlay
 * hidden and indexes the UIAnchor transforms by side. ShowFE switches between the front-end and
 * in-game views. GetAnchor looks up an anchor and returns null for a side that has none.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD : MonoBehaviour
{
	public Camera hudCamera = null;
				
	public FE fe = null;
	public ContextButtton contextButton = null;
	public UIGameOver gameOver = null;
	public UILevelIntro levelIntro = null;
	public GameObject redFlash = null;

	public Fader fader = null;
	public GameObject levelComplete = null;
	public LoadingScreen loadingScreen = null;
	public InfoBox infoBox = null;
	public InfoBox alertBox = null;
	public DialogBox dialogBox = null;
	public UIInGameHUD inGameHUD = null;
	public UIConfirmPopup _confirmPopup = null;

	public UIRoot uiRoot = null;

	/// <summary>
	/// Filled once in Awake. When two anchors share a side, the first one found is kept.
	/// </summary>
	protected Dictionary<UIAnchor.Side, Transform> _anchors = new Dictionary<UIAnchor.Side, Transform>();

	
	
	protected void Awake()
	{
		DontDestroyOnLoad(gameObject);
		gameOver.gameObject.SetActive(false);
		levelIntro.gameObject.SetActive(false);
		redFlash.SetActive(false);
		levelComplete.SetActive(false);
		_confirmPopup.gameObject.SetActive(false);
		infoBox.ForceHide();
		alertBox.ForceHide();

		UIAnchor[] uiAnchors = GetComponentsInChildren<UIAnchor>();
		foreach (UIAnchor anchor in uiAnchors)
		{
			if (_anchors.ContainsKey(anchor.side) == false)
			{
				_anchors.Add(anchor.side, anchor.transform);
			}
		}
	}

	public void ShowFE( bool show )
	{
		NGUITools.SetActive(fe.gameObject, show);
		gameOver.gameObject.SetActive(false);
		levelIntro.gameObject.SetActive(false);
		redFlash.SetActive(false);
		// This object is set opposite to the front end, so the in-game stats object is active only
		// while the front end is hidden.
		Game.stats._ingameObj.SetActive(!show);
		levelComplete.SetActive(false);
		_confirmPopup.gameObject.SetActive(false);
		// The highest available mission is preselected on every switch, in either direction.
		fe._mapPanel.SelectNextMapMission();
		infoBox.ForceHide();
		alertBox.ForceHide();
		inGameHUD.SetForFE();
	}

	public Transform GetAnchor( UIAnchor.Side side )
	{
		if (_anchors.ContainsKey(side) == true)
			return _anchors[side];
		return null;
	}
}
