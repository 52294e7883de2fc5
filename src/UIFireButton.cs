/*
 * Forwards fire button presses and releases to the current game state.
 */
using UnityEngine;

public class UIFireButton : MonoBehaviour
{
    public void OnPress( bool isDown )
    {
        Game.state.currentState.HandleFirePress( isDown );
    }
}
