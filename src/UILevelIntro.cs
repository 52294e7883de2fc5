/*
 * Plays a level intro card with a localized title and text. On dismissal it tweens the card out,
 * hides it, flags the gameplay to cancel its intro, restores the info box, and brings back the
 * pause button when no intro dialog remains.
 */
using UnityEngine;
using System.Collections;

public class UILevelIntro : MonoBehaviour
{
    public UILabel _title;
    public UILabel _text;
    public UITweener _tweenIn;
    public UITweener _tweenOut;

    protected Coroutine _dismissCoroutine;

    public void Show( string key )
    {
        gameObject.SetActive( true );

        _tweenIn.ResetToBeginning();
        _tweenIn.PlayForward();

        UpdateText( key );

        Game.hud.infoBox.ForceHide();
        Game.hud.inGameHUD._pauseButton.SetActive( false );
    }

    public void Dismiss()
    {
        // The stored coroutine handle means repeated Dismiss calls start only one fade-out until
        // that one finishes.
        if( _dismissCoroutine == null )
        {
            _dismissCoroutine = StartCoroutine( Dismiss_Internal() );
        }
    }

    public IEnumerator Dismiss_Internal()
    {
        _tweenOut.ResetToBeginning();
        _tweenOut.PlayForward();

        // Waits for the tween-out duration plus 0.05 s before hiding, for example 0.55 s for a 0.5
        // s tween.
        yield return StartCoroutine( MathUtil.WaitForRealSeconds( _tweenOut.duration + 0.05f ) );

        gameObject.SetActive( false );

        if( Game.gameplay != null )
        {
            Game.gameplay._isIntroCancelRequested = true;
        }
        Game.hud.infoBox.Show( true, string.Empty );

        if( Game.gameplay != null && Game.gameplay._introDialog == null )
        {
            Game.hud.inGameHUD._pauseButton.SetActive( true );
        }

        _dismissCoroutine = null;
    }

    protected void UpdateText( string key )
    {
        string titleKey = "LEVEL_TITLE_" + key;
        _title.text = LocalizationUtil.GetString( titleKey );

        string textKey = "LEVEL_INFO_" + key;
        _text.text = LocalizationUtil.GetString( textKey );

        // Only the info text falls back to DEFAULT_FAILED when untranslated; the title has no
        // fallback.
        if( _text.text == textKey )
        {
            _text.text = LocalizationUtil.GetString( "DEFAULT_FAILED" );
        }
    }
}
