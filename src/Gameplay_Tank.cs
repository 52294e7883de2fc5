using UnityEngine;

/// <summary>
/// On-foot controls with the tank as the hero: taps drive it and shoot.
/// </summary>
public class Gameplay_Tank : Gameplay_City {
    protected override void OnIntroComplete() {
        base.OnIntroComplete();
        Game.hud.inGameHUD.SetForDrivingTank();
    }
}
