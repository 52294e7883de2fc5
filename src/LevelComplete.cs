/*
 * Runs the level-complete screen. Show computes the mode's third stat and records and saves the
 * mission stats. It then restarts every child tween, picks the next-level or front-end button,
 * hides parts of the in-game HUD and the stat labels, and starts Show_Internal. That coroutine
 * reveals the kills, the third stat, the earned stars and the result stamp one by one, with sounds
 * between them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelComplete : MonoBehaviour 
{
	public List<UISprite> _stars = new List<UISprite>();
	public UILabel _missionText;
	public UILabel _killsTitle;
	public UILabel _killsStat;
	public UILabel _bulletsTitle;
	public UILabel _bulletsStat;
	public UILabel _bestScoreStamp;
	public GameObject _nextLevelBtn;
	public GameObject _feBtn;
    public GameObject _rateBtn;
	public GameObject _slideInObj;
	public AudioClip _sfx;
	public AudioClip _sfxShowText;
	public AudioClip _sfxShowStar;
	public AudioClip _sfxShowBestStamp;

	protected UIPanel _panel;
	protected Vector3 _slideInStartPos = Vector3.zero;

	protected int _remainingHealth;
	protected bool _isBest;

	protected void Awake()
	{
		_panel = gameObject.GetComponentInParent<UIPanel>();
		_slideInStartPos = _slideInObj.transform.localPosition;
	}
	
	public void Show( string key )
	{
		_bestScoreStamp.gameObject.SetActive(false);

		// Stays 0 in modes without health or fuel, where remaining ammo is shown instead.
		_remainingHealth = 0;
		if (Game.gameplay is Gameplay_Driving)
		{
			// Driving uses raw current health, rounded and at least 1. For example, 0.3 health
			// rounds to 0 and is recorded as 1.
			_remainingHealth = Mathf.Max(1, Mathf.RoundToInt(Game.gameplay._mainEntity.health._currentHealth));
			_bulletsTitle.text = LocalizationUtil.GetString("REMAINING_CAR_HEALTH");
			_bulletsStat.text = LocalizationUtil.GetStringWithParams("REMAINING_CAR_HEALTH_STAT", _remainingHealth.ToString());
		}
		else if (Game.gameplay	is Gameplay_Tank)
		{
			// Tank uses the percent of initial health. For example, 37 of 50 gives 74, and the
			// value never drops below 1.
			_remainingHealth = Mathf.Max(1, Mathf.RoundToInt((Game.gameplay._mainEntity.health._currentHealth / Game.gameplay._mainEntity.health._initialHealth)*100));
			_bulletsTitle.text = LocalizationUtil.GetString("REMAINING_CAR_HEALTH");
			_bulletsStat.text = LocalizationUtil.GetStringWithParams("REMAINING_CAR_HEALTH_STAT", _remainingHealth.ToString());
		}
		else if (Game.gameplay	is Gameplay_Chopper)
		{
			// Chopper records remaining fuel as a percent. For example, 0.42 becomes 42.
			_remainingHealth = Mathf.Max(1, Mathf.RoundToInt(Game.gameplay._mainEntity.chopper.currentFuelPct*100));
			_bulletsTitle.text = LocalizationUtil.GetString("REMAINING_CHOPPER_FUEL");
			_bulletsStat.text = LocalizationUtil.GetStringWithParams("REMAINING_CHOPPER_FUEL_STAT", _remainingHealth.ToString());
		}
		else
		{
			_bulletsTitle.text = LocalizationUtil.GetString("REMAINING_AMMO");
			_bulletsStat.text	= Game.stats.GetPendingInventory(InventoryType.AMMO).ToString();
		}

		// The returned flag later decides whether the stamp reads as a high score or as a plain
		// completion.
		_isBest = Game.stats.SetMissionStats(Game.gameplay._levelKey, 
											Game.stats.GetPendingInventory(InventoryType.KILLS),
											Game.stats.GetPendingInventory(InventoryType.AMMO),
											_remainingHealth);
		Game.stats.SaveStatsLocally(true);

		// The slide-in object goes back to the position cached in Awake before its tweens restart,
		// so each Show starts from the same place.
		_slideInObj.transform.localPosition = _slideInStartPos;

		UITweener[] tweens = gameObject.GetComponentsInChildren<UITweener>();
		foreach (UITweener tween in tweens)
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}

		Game.sounds.PlayClip(_sfx);

		Game.sounds.PlayMissionCompleteMusic();

		// SET NEXT LEVEL & TITLE
		int nextLevel = Game.state.GetState<GameState_ZombieChase>()._selectedLevelIdx + 1;
		// Another mission must follow. For example, index 4 of 5 missions gives 5, which is not
		// below 5, so the front-end button shows instead.
		if (nextLevel < Game.hud.fe._mapPanel.mapMissions.Count)
		{
			_nextLevelBtn.SetActive(true);
			_feBtn.SetActive(false);
		}
		else
		{
			_nextLevelBtn.SetActive(false);
			_feBtn.SetActive(true);
		}

        _rateBtn.SetActive(shouldShowRateButton);

		_missionText.text = LocalizationUtil.GetString(key.ToUpper() + "_COMPLETE_TEXT");

		Game.hud.inGameHUD._pauseButton.SetActive(false);
		Game.hud.inGameHUD._ammoHUD.gameObject.SetActive(false);
		Game.hud.infoBox.Show(false, string.Empty);

		_killsStat.text = Game.stats.GetPendingInventory(InventoryType.KILLS).ToString();

		// These are hidden here so Show_Internal can reveal them one by one.
		_bulletsTitle.gameObject.SetActive(false);
		_bulletsStat.gameObject.SetActive(false);
		_killsTitle.gameObject.SetActive(false);
		_killsStat.gameObject.SetActive(false);
		foreach (UISprite sprite in _stars)
		{
			sprite.gameObject.SetActive(false);
		}

		StartCoroutine(Show_Internal(key));
	}

	protected IEnumerator Show_Internal( string key )
	{
		// The delays are 1 second before the kills title, then 0.25, 0.35, 0.25 and 0.35 seconds
		// between the four stat items.
		yield return StartCoroutine(MathUtil.WaitForRealSeconds(1));
		_killsTitle.gameObject.SetActive(true);
		Game.sounds.PlayClip(_sfxShowText);
		yield return StartCoroutine(MathUtil.WaitForRealSeconds(0.25f));
		_killsStat.gameObject.SetActive(true);
		Game.sounds.PlayClip(_sfxShowText);
		yield return StartCoroutine(MathUtil.WaitForRealSeconds(0.35f));
		_bulletsTitle.gameObject.SetActive(true);
		Game.sounds.PlayClip(_sfxShowText);
		yield return StartCoroutine(MathUtil.WaitForRealSeconds(0.25f));
		_bulletsStat.gameObject.SetActive(true);
		Game.sounds.PlayClip(_sfxShowText);
		yield return StartCoroutine(MathUtil.WaitForRealSeconds(0.35f));

		// One star is the minimum. It is also used when no mission name matches the key
		// case-insensitively.
		int numStars = 1;
		MissionInfo missionInfo = Game.hud.fe._mapPanel._missions.Find(delegate(MissionInfo m) { return m.name.ToUpper() == key.ToUpper(); } );
		if (missionInfo != null)
		{
			float score = missionInfo.CalcScore(
				Game.stats.GetPendingInventory(InventoryType.AMMO),
				Game.stats.GetPendingInventory(InventoryType.KILLS),
				_remainingHealth);
			// Score times star count, floored. For example, 0.7 with 3 stars gives 2, and a score
			// of 0 still gives 1.
			numStars = Mathf.Max(1, Mathf.FloorToInt(score * _stars.Count));
		}

		for (int i = 0; i < numStars && i < _stars.Count; ++i)
		{
			_stars[i].gameObject.SetActive(true);
			Game.sounds.PlayClip(_sfxShowStar);
			yield return StartCoroutine(MathUtil.WaitForRealSeconds(0.25f));
		}

		if (_isBest == true)
		{
			_bestScoreStamp.text = LocalizationUtil.GetString("HIGH_SCORE_STAMP");
		}
		else
		{
			_bestScoreStamp.text = LocalizationUtil.GetString("LEVEL_COMPLETE_STAMP");
		}


		// The stamp text is set while the stamp is hidden, and the stamp appears 0.55 seconds
		// after the last star.
		yield return StartCoroutine(MathUtil.WaitForRealSeconds(0.55f));
		_bestScoreStamp.gameObject.SetActive(true);
		Game.sounds.PlayClip(_sfxShowBestStamp);
	}

	/// <summary>
	/// Passes the next mission to its MapMission.OnPlayClicked, which selects it and moves the
	/// front-end state on. It then shows the loading screen, marks the run as not a restart and
	/// hides this screen.
	/// </summary>
	public void PlayNextMission()
	{
		int nextLevel = Game.state.GetState<GameState_ZombieChase>()._selectedLevelIdx + 1;
		if (nextLevel < Game.hud.fe._mapPanel.mapMissions.Count)
		{
			Game.hud.fe._mapPanel.mapMissions[nextLevel].OnPlayClicked();
		}
		Game.hud.loadingScreen.gameObject.SetActive(true);

		Game.game.isRestart = false;

		gameObject.SetActive(false);
	}

    /// <summary>
    /// True from the second mission onward, index 1 and above.
    /// </summary>
    public bool shouldShowRateButton
    {
      get
      {
          return Game.state.GetState<GameState_ZombieChase>()._selectedLevelIdx > 0;
      }
    }

    /// <summary>
    /// Plays the click sound and opens a store page through Application.OpenURL.
    /// </summary>
    public void OnRatePressed()
    {
		Game.sounds.PlaySFX(SFX.BUTTON_CLICK);
        Application.OpenURL ("market://details?id=com.garnorel.maxzombies");
    }
}
