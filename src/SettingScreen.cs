/*
 * Settings panel that swaps itself with the front-end map panel and hides the button that opened
 * it. It offers a confirmed profile reset and a level unlock, and both close the panel afterwards.
 */
using UnityEngine;

public class SettingScreen : MonoBehaviour
{
    public GameObject _settingButton;

    public void Show()
    {
        Game.sounds.PlaySFX( SFX.BUTTON_CLICK );

        gameObject.SetActive( true );
        Game.hud.fe._mapPanel.gameObject.SetActive( false );
        _settingButton.gameObject.SetActive( false );
    }

    public void Hide()
    {
        Game.sounds.PlaySFX( SFX.BUTTON_CLICK );

        gameObject.SetActive( false );
        Game.hud.fe._mapPanel.gameObject.SetActive( true );
        _settingButton.gameObject.SetActive( true );
    }

    public void ResetProfile()
    {
        Game.sounds.PlaySFX( SFX.BUTTON_CLICK );
        // The reset runs only through the popup's confirm path; dismissing the popup skips
        // ResetProfile_Internal.
        Game.hud._confirmPopup.Show( ResetProfile_Internal, "RESET_PROFILE_INFO", "YES", "NO" );
    }

    public void ResetProfile_Internal()
    {
        Game.stats.Reset();
        Hide();
    }

    public void UnlockAllLevels()
    {
        // Sets the LEVEL count to the number of missions on the map.
        Game.stats.SetInventory( InventoryType.LEVEL, Game.hud.fe._mapPanel._missions.Count );

        Game.sounds.PlaySFX( SFX.BUTTON_CLICK );
        Hide();
    }
}
