/*
 * Reusable yes/no popup. Show stores a callback and fills localized labels; confirming hides the
 * popup and then runs the callback, while dismissing only hides it.
 */
using UnityEngine;

public class UIConfirmPopup : MonoBehaviour
{
    public VoidDelegate _onConfirmDelegate;

    public UILabel _infoLabel;
    public UILabel _yesButton;
    public UILabel _noButton;

    public void Show( VoidDelegate onConfirm, string info, string confirmText = "YES", string cancelText = "NO" )
    {
        gameObject.SetActive( true );

        // Each Show replaces the previous callback, which stays stored after the popup closes.
        _onConfirmDelegate = onConfirm;
        _infoLabel.text = LocalizationUtil.GetString( info );
        _yesButton.text = LocalizationUtil.GetString( confirmText );
        _noButton.text = LocalizationUtil.GetString( cancelText );
    }

    public void OnConfirm()
    {
        Game.sounds.PlaySFX( SFX.BUTTON_CLICK );
        gameObject.SetActive( false );

        if( _onConfirmDelegate != null )
        {
            _onConfirmDelegate();
        }
    }

    public void OnDismiss()
    {
        Game.sounds.PlaySFX( SFX.BUTTON_CLICK );

        gameObject.SetActive( false );
    }
}
