/*
 * Shows a localized failure message for a given key and hides the pause button and ammo counter;
 * repeated calls while the screen is visible are ignored.
 */
using UnityEngine;

public class UIGameOver : MonoBehaviour
{
    public UILabel _text;

    public void Show( string key )
    {
        if( gameObject.activeInHierarchy )
            return;

        gameObject.SetActive( true );

        UpdateText( key );

        Game.hud.inGameHUD._pauseButton.SetActive( false );
        Game.hud.inGameHUD._ammoHUD.gameObject.SetActive( false );
    }

    protected void UpdateText( string key )
    {
        string textKey = key + "_FAILED";

        _text.text = LocalizationUtil.GetString( textKey );

        // A result equal to the key means no translation exists, so a key "MISSION3" with no
        // MISSION3_FAILED entry falls back to DEFAULT_FAILED.
        if( _text.text == textKey )
        {
            _text.text = LocalizationUtil.GetString( "DEFAULT_FAILED" );
        }
    }
}
