using UnityEngine;

/// <summary>
/// Runs a ground level in which the UserAI of the user-controlled entity receives presses and
/// drags, with an optional intro dialog that blocks input when it is scheduled. Presses go first to
/// a visible dialog box, then to a visible fader, and only then to the AI.
/// </summary>
public class Gameplay_City : Gameplay {                
    protected UserAI _userAI = null;
    
    /// <summary>
    /// Subclasses clear this before calling base.Init to keep the dialog from being scheduled here.
    /// </summary>
    protected bool _doIntroDialog = true;
    
    public override void Init () {
        base.Init();
        
        _camController._followEnt = _mainEntity;
		
        Game.sounds.PlayGameMusic();
        
        Game.hud.inGameHUD.SetForRunning();
        
        if (_doIntroDialog && _introDialog != null) {
            // Invoke finds the method by its name string after 0.2 seconds, so renaming
            // StartIntroDialog would break this call.
            Invoke("StartIntroDialog", 0.2f);
            _isInputAllowed = false;
        }
    }
    
    public void StartIntroDialog() {
        _introDialog.StartDialog(_mainEntity);
    }
    
    public override void End() {
        foreach(Transform t in _forMissionComplete) {
            Destroy(t.gameObject);
        }
    }
    
    public override void OnUserReachedGate(Gate gate, Entity userEnt) {}
    
    public override void OnEnter() {
        if(Game.gameplay._mainEntity != null &&
           Game.gameplay._mainEntity.ai != null && 
           Game.gameplay._mainEntity.ai._aiType == AiType.USER) {
            
            // Only an entity whose AI type is USER provides a UserAI; otherwise _userAI stays null
            // and press and drag input is not passed on.
            _userAI = Game.gameplay._mainEntity.ai.GetAI<UserAI>();
        }
        
        GameObject prefab = Game.state.GetState<GameState_Running>()._tapEffectPrefab;
        if(_tapEffect == null && prefab != null) {
            GameObject obj = (GameObject)GameObject.Instantiate(prefab);
            _tapEffect = obj.GetComponent<ParticleCache>();
            if(_tapEffect == null) {
                _tapEffect = obj.AddComponent<ParticleCache>();
            }
            _tapEffect.Disable();
        }
    }
    
    public override void OnExit() {}

    public override void OnUpdate() {
        // While a finger is held, a zero drag goes to the AI every frame, so the AI keeps
        // receiving input without finger movement.
        if(_isInputAllowed && _isTouchDown && _userAI != null) {
            _userAI.HandleDrag(Vector2.zero);
        }
    }
    
    public override void HandleDrag(Vector2 delta) {
        _fingerPos = InputHelper.GetPosition(0);

        if(_isInputAllowed && _userAI != null) {
            _userAI.HandleDrag(delta);
        }
    }
    
    public override void HandlePress(bool isDown) {
        if (_isInputAllowed) {            
            // The dialog box and the fader react only to the press-down; the matching release is
            // dropped.
            if(Game.hud.dialogBox.gameObject.activeInHierarchy) {
                if(isDown) {
                    Game.hud.dialogBox.OnDismiss();
                }
            } else if(Game.hud.fader.gameObject.activeInHierarchy) {
                if(isDown) {
                    Game.hud.fader.OnClick();
                }
            } else if(_userAI != null) {
                _userAI.HandlePress(isDown);
            }
        }
        
        // Recorded even while input is blocked, so OnUpdate sees the real finger state once input
        // returns.
        _isTouchDown = isDown;
    }
}
