using UnityEngine;

/// <summary>
/// A state of the game, one component per GameStateID on the GameStateManager's object. Only the
/// current state is enabled.
/// </summary>
public abstract class GameState : MonoBehaviour {
    public GameStateID id;

    public virtual void OnEnter() {}
    public virtual void OnExit() {}
    public virtual void HandlePress(bool isDown) {}
    public virtual void HandleClick() {}
    public virtual void HandleDoubleClick() {}
    public virtual void HandleDrag(Vector2 delta) {}
    public virtual void HandleFirePress(bool isDown) {}
    public virtual void HandleLeftPress(bool isDown) {}
    public virtual void HandleRightPress(bool isDown) {}
}

public class GameState_Init : GameState {
    // Runs once: every Start has run by the first Update, so the map panel is initialized.
    protected void Update() {
        Game.hud.ShowFE(true);
        Game.state.SetState(GameStateID.GameState_FE);
    }
}

public class GameState_FE : GameState {
    public void MoveOn() {
        Game.state.SetState(GameStateID.GameState_ZombieChase);
    }
}

/// <summary>
/// Loads the selected level and runs its Gameplay, forwarding input to it.
/// </summary>
public class GameState_ZombieChase : GameState {
    public int _selectedLevelIdx;
    public string _selectedLevelName;

    // The gameplay present before the load (it lives until the old level is unloaded).
    protected Gameplay _prevGameplay;
    protected bool _isLoaded;

    public override void OnEnter() {
        _prevGameplay = Game.gameplay;
        _isLoaded = false;
        Game.hud.ShowFE(false);
        Game.hud.loadingScreen.gameObject.SetActive(true);
        Application.LoadLevel(_selectedLevelName);
    }

    protected void Update() {
        if (!_isLoaded && Game.gameplay != null && Game.gameplay != _prevGameplay) {
            _isLoaded = true;
            Game.hud.loadingScreen.isDoneLoading = true;
            Game.hud.loadingScreen.gameObject.SetActive(false);
            Game.gameplay.OnEnter();
        }
        
        if (_isLoaded && Game.gameplay != null) {
            Game.gameplay.OnUpdate();
        }
    }

    public override void OnExit() {
        if (Game.gameplay != null) {
            Game.gameplay.OnExit();
            Game.gameplay.End();
        }
    }

    public override void HandlePress(bool isDown) { if (Game.gameplay != null) Game.gameplay.HandlePress(isDown); }
    public override void HandleClick() { if (Game.gameplay != null) Game.gameplay.HandleClick(); }
    public override void HandleDoubleClick() { if (Game.gameplay != null) Game.gameplay.HandleDoubleClick(); }
    public override void HandleDrag(Vector2 delta) { if (Game.gameplay != null) Game.gameplay.HandleDrag(delta); }
    public override void HandleFirePress(bool isDown) { if (Game.gameplay != null) Game.gameplay.HandleFirePress(isDown); }
    public override void HandleLeftPress(bool isDown) { if (Game.gameplay != null) Game.gameplay.HandleLeftPress(isDown); }
    public override void HandleRightPress(bool isDown) { if (Game.gameplay != null) Game.gameplay.HandleRightPress(isDown); }
}

public class GameState_Running : GameState {
    public GameObject _tapEffectPrefab;
}
