using UnityEngine;

/// <summary>
/// Drives a helicopter level. A press either shoots a zombie under the finger or starts a looping
/// tap marker on the ground, and while the finger is held the chopper's desired position follows it
/// each frame. OnEnter builds the tap marker once and makes the chopper take off, and
/// OnIntroComplete switches the HUD to its flying layout.
/// </summary>
public class Gameplay_Chopper : Gameplay {
    protected bool _isLeftPressed = false;
    protected bool _isRightPressed = false;
    public InputMode _inputMode = InputMode.UserDefault;
    public float _dragTurnScale = 0.2f;
        
    public override void Init () {
        base.Init();
        
        _camController._followEnt = _mainEntity;
        
        Game.sounds.PlayGameMusic();

		foreach(Transform t in _forMissionComplete) {
			t.parent = Game.hud.levelComplete.transform;
		}
    }
    
    public override void End() {
        foreach(Transform t in _forMissionComplete) {
            Destroy(t.gameObject);
        }
    }
    
    public override void OnUserReachedGate(Gate gate, Entity userEnt) {}
    
    protected override void OnIntroComplete() {
        base.OnIntroComplete();
        Game.hud.inGameHUD.SetForFlying();
    }
    
    public override void OnEnter() {
        // The marker comes from the prefab held by the GameState_Running state and is built only
        // if none exists yet. A ParticleCache is added when the prefab lacks one, and the marker
        // stays disabled until a press enables it.
        GameObject prefab = Game.state.GetState<GameState_Running>()._tapEffectPrefab;
        if(_tapEffect == null && prefab != null) {
            GameObject obj = (GameObject)GameObject.Instantiate(prefab);
            _tapEffect = obj.GetComponent<ParticleCache>();
            if(_tapEffect == null) {
                _tapEffect = obj.AddComponent<ParticleCache>();
            }
            _tapEffect.Disable();
        }
        

        if (_mainEntity != null && _mainEntity.chopper != null) {
            _mainEntity.chopper.TakeOff();
        }
    }
    
    public override void OnExit() {}

    public override void OnUpdate() {
        // Only while flying: a held finger's screen position is mapped to a flight position and
        // becomes the target, and once the finger is released the target is set to
        // MathUtil.INVALID_VECTOR3.
        if(_mainEntity != null && _mainEntity.chopper != null && _mainEntity.chopper.isFlying) {
            if(_isTouchDown) {
                Vector3 pos = MathUtil.ScreenToFlightPos(_fingerPos);
                _mainEntity.chopper.desiredPos = pos;
            } else {
                _mainEntity.chopper.desiredPos = MathUtil.INVALID_VECTOR3;
            }
        }

        if(_isTouchDown) {
            Vector3 pos = MathUtil.ScreenToGroundPos(_fingerPos);

            if(Game.gameplay != null && Game.gameplay.tapEffect != null) {
                // The marker sits 0.03 units above the ground point under the finger.
                Game.gameplay.tapEffect.transform.position = pos + Vector3.up * 0.03f;
            }
        }
    }
    
    public override void HandleDrag(Vector2 delta) {
        // A drag only refreshes the finger position and moves the marker; the chopper target is
        // updated in OnUpdate.
        _fingerPos = InputHelper.GetPosition(0);

        Vector3 pos = MathUtil.ScreenToGroundPos(_fingerPos);

        if(Game.gameplay != null && Game.gameplay.tapEffect != null) {
            Game.gameplay.tapEffect.transform.position = pos + Vector3.up * 0.03f;
        }
    }
    
    public override void HandlePress(bool isDown) {
        _isTouchDown = isDown;

        if(isDown) {
            _fingerPos = InputHelper.GetPosition(0);

            bool handledTap = false;

            // check to see if the player managed to click the zombie, and if so, pew pew
            Ray ray = Game.cam.GetComponent<Camera>().ScreenPointToRay(_fingerPos);
            RaycastHit hit = new RaycastHit();
            // Bit mask for the single Zombie layer, so the cast ignores every other layer.
            int mask = 1 << LayerMask.NameToLayer("Zombie");
            
            // Casts a sphere of radius 0.55 along the ray for up to 500 units, so a tap slightly
            // beside a zombie still hits it.
            if(Physics.SphereCast(ray, 0.55f, out hit, 500.0f, mask)) {
                Entity ent = EntUtils.GetParentEntity(hit.collider.gameObject);
                
                if(ent != null) {
                    // gunfire!!!!
                    Game.gameplay._mainEntity.chopper.DoShooting(ent);
                    handledTap = true;
                }
            } 

            // Only a tap that found no entity shows the ground marker.
            if(!handledTap) {
                Vector3 pos = MathUtil.ScreenToGroundPos(_fingerPos);

                if(Game.gameplay != null && Game.gameplay.tapEffect != null) {
                    Game.gameplay.tapEffect.Enable(pos, true);
                    Game.gameplay.tapEffect.SetLooping(true);
                }
            }
        } else {
            if(Game.gameplay != null && Game.gameplay.tapEffect != null) {
                // On release the marker stops looping instead of being disabled.
                Game.gameplay.tapEffect.SetLooping(false);
            }
        }
    }

    public bool isLeftPressed {
        get { return _isLeftPressed; }
        set { _isLeftPressed = value; }
    }
    
    public bool isRightPressed {
        get { return _isRightPressed; }
        set { _isRightPressed = value; }
    }
}
