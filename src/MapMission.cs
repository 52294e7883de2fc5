/*
 * MissionInfo holds a mission's targets and turns results into a score. MapMission is one card on
 * the map. Init stores the info and index, loads the card image from Resources and calls
 * UpdateStatus. UpdateStatus sets the title, lock icon, colour and stars from the unlocked-level
 * count in stats.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MissionInfo
{
	public string name = string.Empty;
	public int desiredBullets;
	public int desiredKills;
	public int desiredHealth;

	public float CalcScore( int remainingBullets, int kills, int health )
	{
		// The score starts at 1 and multiplies in one factor per target above 0, each from
		// MathUtil.LerpBetween over 0 to that target. A mission whose targets are all 0 scores 1.
		float score = 1;
		if (desiredBullets > 0)
		{
			score *= MathUtil.LerpBetween(0, 1, 0, desiredBullets, remainingBullets);
		}

		if (desiredKills > 0)
		{
			score *= MathUtil.LerpBetween(0, 1, 0, desiredKills, kills);
		}

		if (desiredHealth > 0)
		{
			score *= MathUtil.LerpBetween(0, 1, 0, desiredHealth, health);
		}
		return score;
	}
}

public class MapMission : MonoBehaviour 
{
	public UILabel _titleLabel;
	public UILabel _infoLabel;
	public UITexture _screenTexture;
	public UISprite _lockIcon;
	public UISprite _titleBG;
	public GameObject _completion;
	public List<UISprite> _stars = new List<UISprite>();

	public Color _unlockedColor = Color.yellow;
	public Color _lockedColor = Color.grey;

	protected int _idx;
	protected MissionInfo _missionInfo;

	public void Init( MissionInfo missionInfo, int idx )
	{
		_missionInfo		= missionInfo;
		_idx				= idx;
		_screenTexture.mainTexture = Resources.Load("Screens/SCREEN_" + missionInfo.name.ToUpper()) as Texture2D;
		
		UpdateStatus();
	}

	public void OnPlayClicked()
	{
		if (isLocked == false)
		{
			Game.sounds.PlaySFX(SFX.BUTTON_CLICK);
			// The index and name are recorded in the chase state before MoveOn, so the selection
			// is in place when the front-end state moves on.
			Game.state._zombieChase._selectedLevelIdx = _idx;
			Game.state._zombieChase._selectedLevelName = _missionInfo.name;
			Game.state.GetState<GameState_FE>().MoveOn();
		}
		else
		{
			Game.sounds.PlaySFX(SFX.ZOMBIE_GRUNT);
		}
	}

	public void UpdateStatus()
	{
		_titleLabel.text = isLocked ? LocalizationUtil.GetString("LOCKED") : LocalizationUtil.GetString("LEVEL_TITLE_" + _missionInfo.name.ToUpper());
		_lockIcon.gameObject.SetActive(isLocked);
		_titleBG.color = isLocked ? _lockedColor : _unlockedColor;
		_completion.SetActive(isComplete);

		if (isComplete == true)
		{
			float score = _missionInfo.CalcScore(Game.stats.GetMissionStats(_missionInfo.name).remainingBullets, 
												Game.stats.GetMissionStats(_missionInfo.name).kills,
												Game.stats.GetMissionStats(_missionInfo.name).remainingHealth);
			// Same star rule as the level-complete screen: the score times the star count,
			// floored, with a minimum of 1.
			int numStars = Mathf.Max(1, Mathf.FloorToInt(score * _stars.Count));

			for (int i = 0; i < _stars.Count; ++i)
			{
				_stars[i].gameObject.SetActive( (i < numStars) );
			}
		}
	}

	/// <summary>
	/// For example, with LEVEL at 2, cards 0 and 1 are complete, card 2 is open but not complete,
	/// and cards 3 onward are locked.
	/// </summary>
	public bool isLocked { get { return _idx > Game.stats.GetInventory(InventoryType.LEVEL); } }
	public bool isComplete { get { return _idx < Game.stats.GetInventory(InventoryType.LEVEL); } }
}
