using UnityEngine;

/// <summary>
/// Steers a car level from left and right press flags. OnUpdate clears both flags when a touch
/// device reports no touches, and fetches the car if Init found none. LateUpdate turns the car by
/// -1 for left alone or +1 for right alone, while both or neither leaves it unturned.
/// </summary>
public class Gameplay_Driving : Gameplay {
    protected Car _car;
    protected bool _isLeftPressed = false;
    protected bool _isRightPressed = false;
    
    public override void Init () {
        base.Init();
        
        _camController._followEnt = _mainEntity;
        _car = _mainEntity.car;

        Game.sounds.PlayGameMusic();

		foreach(Transform t in _forMissionComplete) {
			t.parent = Game.hud.levelComplete.transform;
		}
    }
    
    protected override void OnIntroComplete() {
        base.OnIntroComplete();
        Game.hud.inGameHUD.SetForDriving();
    }
    
    public override void End() {
        foreach(Transform t in _forMissionComplete) {
            Destroy(t.gameObject);
        }
    }
    
    public override void OnUserReachedGate(Gate gate, Entity userEnt) {}
    public override void OnEnter() {}
    public override void OnExit() {}
    
    public override void OnUpdate() {
        
        if (Input.touchSupported && Input.touchCount == 0) {
            _isLeftPressed = false;
            _isRightPressed = false;
        }
        
        // Picks up the car once the main entity has one and skips the rest of this frame.
        if (_car == null) {
            _car = _mainEntity.car;
            
            return;
        }
    }
    
    protected void LateUpdate () {
        if (_car == null) {
            return;
        }
        // Rotation is applied in LateUpdate, after OnUpdate has cleared any flags for this frame.
        if (_isLeftPressed && !_isRightPressed) {
            _car.Rotate(-1);
        } else if (!_isLeftPressed && _isRightPressed) {
            _car.Rotate(1); 
        }
    }
    
    public override void HandleLeftPress(bool isDown) {
        _isLeftPressed = isDown;
    }
    
    public override void HandleRightPress(bool isDown) {
        _isRightPressed = isDown;
    }
}
