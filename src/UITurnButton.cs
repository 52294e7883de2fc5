/*
 * A screen-sized touch area that sends left or right presses to the current game state, with a
 * short icon hint that fades in and then out.
 */
using UnityEngine;
using System.Collections;

public class UITurnButton : MonoBehaviour
{
    public enum eDir
    {
        LEFT,
        RIGHT
    }
    public eDir _dir;

    public GameObject _iconObj;

    public BoxCollider _boxCollider;

    public float _fadeDelay = 1.5f;
    public float _fadeLength = 1f;

    protected void Awake()
    {
        _boxCollider.center = Vector3.zero;

        UIRoot root = gameObject.GetComponentInParent<UIRoot>();
        // Converts screen pixels to UI units. With activeHeight 720 on a 1920x1080 screen, the
        // ratio is 2/3 and the collider becomes 1280 by 720, centred on the button.
        float ratio = (float)root.activeHeight / (float)Screen.height;
        float theWidth = Mathf.Ceil( Screen.width * ratio );

        _boxCollider.size = new Vector3( theWidth, root.activeHeight, 0f );
    }

    public void OnPress( bool isDown )
    {
        if( _dir == eDir.LEFT )
        {
            Game.state.currentState.HandleLeftPress( isDown );
        }
        else
        {
            Game.state.currentState.HandleRightPress( isDown );
        }
    }

    public void DoShowThenFadeOut()
    {
        _iconObj.SetActive( true );

        StartCoroutine( DoShowThenFadeOut_Internal() );
    }

    protected IEnumerator DoShowThenFadeOut_Internal()
    {
        foreach( UISprite sprite in _iconObj.GetComponentsInChildren<UISprite>() )
        {
            sprite.alpha = 0;

            // Icons fade in over 35% of the delay (0.525 s with the defaults), hold until the
            // delay ends, then fade out over _fadeLength.
            TweenAlpha.Begin( sprite.gameObject, _fadeDelay * 0.35f, 1 );
        }

        yield return new WaitForSeconds( _fadeDelay );

        foreach( UISprite sprite in _iconObj.GetComponentsInChildren<UISprite>() )
        {
            sprite.alpha = 1;

            TweenAlpha.Begin( sprite.gameObject, _fadeLength, 0 );
        }
    }
}
