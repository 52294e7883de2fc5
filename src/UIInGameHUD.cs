/*
 * Switches the in-game HUD between play modes. Each SetFor method assigns the same full set of
 * widgets, so a switch does not inherit visibility from the previous mode. Each of these methods
 * turns off the key counter, the mission meter, the fire button and the HUD's red flash.
 */
using UnityEngine;

public class UIInGameHUD : MonoBehaviour
{
    public UIInventory _ammoHUD;
    public UIInventory _keyHUD;
    public UIProgressBar _damageHud;
    public UILabel _clockLabel;
    public UIProgressBar _missionFillMeter;

    public UITurnButton _leftTurnBtn;
    public UITurnButton _rightTurnBtn;
    public UIFireButton _fireButton;

    public GameObject _pauseButton;
    public UIPanel _interactionPanel;

    public GameObject _inGameStats;

    /// <summary>
    /// Running shows only the ammo counter, the interaction panel and the pause button.
    /// </summary>
    public void SetForRunning()
    {
        _ammoHUD.gameObject.SetActive( true );
        _keyHUD.gameObject.SetActive( false );
        _damageHud.gameObject.SetActive( false );
        _clockLabel.gameObject.SetActive( false );
        _missionFillMeter.gameObject.SetActive( false );
        _leftTurnBtn.gameObject.SetActive( false );
        _rightTurnBtn.gameObject.SetActive( false );
        _fireButton.gameObject.SetActive( false );
        _interactionPanel.gameObject.SetActive( true );
        _pauseButton.SetActive( true );

        Game.hud.redFlash.SetActive( false );
    }

    /// <summary>
    /// Here the damage bar serves as a car health bar. Its child label is set again on each switch
    /// because flying reuses the same bar for fuel.
    /// </summary>
    public void SetForDriving()
    {
        _ammoHUD.gameObject.SetActive( false );
        _keyHUD.gameObject.SetActive( false );
        _damageHud.gameObject.SetActive( true );
        _damageHud.GetComponentInChildren<UILabel>().text = LocalizationUtil.GetString( "REMAINING_CAR_HEALTH" );
        _clockLabel.gameObject.SetActive( false );
        _missionFillMeter.gameObject.SetActive( false );
        _leftTurnBtn.gameObject.SetActive( true );
        _rightTurnBtn.gameObject.SetActive( true );
        _fireButton.gameObject.SetActive( false );

        // The turn buttons briefly show their icons and then fade them out; only alpha changes, so
        // the buttons stay active.
        _leftTurnBtn.DoShowThenFadeOut();
        _rightTurnBtn.DoShowThenFadeOut();

        _interactionPanel.gameObject.SetActive( true );
        _pauseButton.SetActive( true );

        Game.hud.redFlash.SetActive( false );
    }

    /// <summary>
    /// Tank mode shows the relabeled damage bar but no turn buttons.
    /// </summary>
    public void SetForDrivingTank()
    {
        _ammoHUD.gameObject.SetActive( false );
        _keyHUD.gameObject.SetActive( false );
        _damageHud.gameObject.SetActive( true );
        _damageHud.GetComponentInChildren<UILabel>().text = LocalizationUtil.GetString( "REMAINING_CAR_HEALTH" );
        _clockLabel.gameObject.SetActive( false );
        _missionFillMeter.gameObject.SetActive( false );
        _leftTurnBtn.gameObject.SetActive( false );
        _rightTurnBtn.gameObject.SetActive( false );
        _fireButton.gameObject.SetActive( false );
        _interactionPanel.gameObject.SetActive( true );
        _pauseButton.SetActive( true );

        Game.hud.redFlash.SetActive( false );
    }

    /// <summary>
    /// Survival adds the clock label next to the ammo counter.
    /// </summary>
    public void SetForSurvival()
    {
        _ammoHUD.gameObject.SetActive( true );
        _keyHUD.gameObject.SetActive( false );
        _damageHud.gameObject.SetActive( false );
        _clockLabel.gameObject.SetActive( true );
        _missionFillMeter.gameObject.SetActive( false );
        _leftTurnBtn.gameObject.SetActive( false );
        _rightTurnBtn.gameObject.SetActive( false );
        _fireButton.gameObject.SetActive( false );
        _interactionPanel.gameObject.SetActive( true );
        _pauseButton.SetActive( true );

        Game.hud.redFlash.SetActive( false );
    }

    /// <summary>
    /// Flying shows ammo and reuses the damage bar as a fuel gauge.
    /// </summary>
    public void SetForFlying()
    {
        _ammoHUD.gameObject.SetActive( true );
        _keyHUD.gameObject.SetActive( false );
        _damageHud.gameObject.SetActive( true );
        _damageHud.GetComponentInChildren<UILabel>().text = LocalizationUtil.GetString( "FUEL" );
        _clockLabel.gameObject.SetActive( false );
        _missionFillMeter.gameObject.SetActive( false );
        _leftTurnBtn.gameObject.SetActive( false );
        _rightTurnBtn.gameObject.SetActive( false );
        _fireButton.gameObject.SetActive( false );
        _interactionPanel.gameObject.SetActive( true );
        _pauseButton.SetActive( true );

        Game.hud.redFlash.SetActive( false );
    }

    /// <summary>
    /// The front end hides everything, including the interaction panel and pause button that every
    /// play mode shows.
    /// </summary>
    public void SetForFE()
    {
        _ammoHUD.gameObject.SetActive( false );
        _keyHUD.gameObject.SetActive( false );
        _damageHud.gameObject.SetActive( false );
        _clockLabel.gameObject.SetActive( false );
        _missionFillMeter.gameObject.SetActive( false );
        _leftTurnBtn.gameObject.SetActive( false );
        _rightTurnBtn.gameObject.SetActive( false );
        _fireButton.gameObject.SetActive( false );
        _interactionPanel.gameObject.SetActive( false );
        _pauseButton.SetActive( false );

        Game.hud.redFlash.SetActive( false );
    }
}
