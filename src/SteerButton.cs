/*
 * Turns a left or right steer button's press and release into the matching flag on the current
 * gameplay, only when that gameplay is Gameplay_Chopper; other gameplay types ignore the input.
 */
using UnityEngine;

public class SteerButton : MonoBehaviour
{
    public enum Dir
    {
        Left,
        Right
    }
    public Dir _dir;

    protected void OnPress( bool isDown )
    {
        if( Game.gameplay != null && Game.gameplay is Gameplay_Chopper )
        {
            Gameplay_Chopper theGameplay = Game.gameplay as Gameplay_Chopper;

            if( _dir == Dir.Left )
            {
                theGameplay.isLeftPressed = isDown;
            }
            else
            {
                theGameplay.isRightPressed = isDown;
            }
        }
    }

}
