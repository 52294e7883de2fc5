/*
 * Pause overlay. Show freezes time with a timeScale of 0, blocks gameplay input and hides the
 * pause button, and Hide restores all three. Quit and restart first open the confirm popup and
 * pass it the matching _Internal method to run on confirmation.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour 
{
	public void Show()
	{
		Game.sounds.PlaySFX(SFX.BUTTON_CLICK);
		gameObject.SetActive(true);
		Game.hud.inGameHUD._pauseButton.SetActive(false);
		Game.gameplay.isInputAllowed = false;
		Time.timeScale = 0;
	}

	public void Hide()
	{
		Game.sounds.PlaySFX(SFX.BUTTON_CLICK);
		gameObject.SetActive(false);
		Game.hud.inGameHUD._pauseButton.SetActive(true);
		Game.gameplay.isInputAllowed = true;
		Time.timeScale = 1;
	}

	public void QuitToFE()
	{
		Game.sounds.PlaySFX(SFX.BUTTON_CLICK);
		Game.hud._confirmPopup.Show(QuitToFE_Internal, "QUIT_TO_FE_INFO", "YES", "NO");
	}

	public void QuitToFE_Internal()
	{
		Game.sounds.PlaySFX(SFX.BUTTON_CLICK);
		Game.game.QuitToFE();
		gameObject.SetActive(false);
	}

	public void RestartLevel()
	{
		Game.hud._confirmPopup.Show(RestartLevel_Internal, "RESTART_LEVEL_INFO", "YES", "NO");
		Game.sounds.PlaySFX(SFX.BUTTON_CLICK);
	}

	public void RestartLevel_Internal()
	{
		Game.game.Restart();
		gameObject.SetActive(false);
	}


	public void AddBullets()
	{
		// Adds 10 to the pending ammo count.
		Game.stats.AddToPendingInventory(InventoryType.AMMO, 10);
	}
}
