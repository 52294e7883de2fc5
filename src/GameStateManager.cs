using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one GameState component per GameStateID on this object and keeps exactly one of them
/// enabled as the current state.
/// </summary>
public class GameStateManager : MonoBehaviour {
    
    // current game state instance
    protected GameState _currentState;
    protected GameState _prevState;

    // other gamestates
    public GameState_ZombieChase _zombieChase;
        
    protected Dictionary<GameStateID, GameState> _gameStates = new Dictionary<GameStateID, GameState>();
    protected Dictionary<System.Type, GameState> _gameStatesByType = new Dictionary<System.Type, GameState>();
    
    // do awake init
    protected void Awake () {
        // Each enum name must match a GameState class name. If it doesn't, Type.GetType returns
        // null and the by-type Add throws. A duplicate id or type also throws.
        GameState[] gameStates = gameObject.GetComponents<GameState>();        
        foreach (GameState state in gameStates) {
            _gameStates.Add(state.id, state);
            _gameStatesByType.Add(System.Type.GetType(state.id.ToString()), state);
            
            if (state.id == GameStateID.GameState_ZombieChase) {
                _zombieChase = state as GameState_ZombieChase;
            }
        }        
    }
	
    /// <summary>
    /// do start init
    /// </summary>
	protected void Start () {
        SetState(GameStateID.GameState_Init);
    }
	
    /// <summary>
    /// Set the state by its ID
    /// </summary>
    /// <param name="id"></param>
    public void SetState(GameStateID id) {
        // The old state gets OnExit and is disabled before the new one is enabled. Setting the
        // current id again exits and re-enters that same state. An unregistered id throws
        // KeyNotFoundException.
        _prevState = _currentState;
        if (_prevState != null) {
            _prevState.OnExit();
            _prevState.enabled = false;
        }

        _currentState = _gameStates[id];
        _currentState.enabled = true;
        _currentState.OnEnter();
    }
    
    /// <summary>
    /// Get a state by a generic type
    /// </summary>
    /// <returns></returns>
    public T GetState<T>() {
        System.Type t = typeof(T);
        // Lookup is by the exact type T, so asking for a base class or an unregistered type throws
        // KeyNotFoundException.
        return (T) Convert.ChangeType(_gameStatesByType[t], t);
    }
    
    /// <summary>
    /// Get an action or window press
    /// </summary>
    /// <param name="isDown"></param>
    protected void OnPress(bool isDown) {
        if (_currentState != null) {
            _currentState.HandlePress(isDown);
        }
    }

    /// <summary>
    /// Utility to destroy and re-create the game states - used when 
    /// sanity of stats/state gets messed up in-editor
    /// </summary>
    [ContextMenu("InitStates")]
    protected void InitStates() {
        // destroy old game states
        GameState[] gameStates = gameObject.GetComponents<GameState>();        
        foreach (GameState state in gameStates) {
            // DestroyImmediate is used because this runs from the editor context menu, where
            // deferred Destroy isn't available in edit mode.
            GameObject.DestroyImmediate(state);    
        }
            
        // create new game states
        foreach (GameStateID id in Enum.GetValues(typeof(GameStateID))) {
            // Relies on the same rule that enum names equal class names. A mismatch makes
            // AddComponent fail.
            Type type = System.Type.GetType(id.ToString());
            GameState state = gameObject.AddComponent(type) as GameState;
            state.id = id;
            // New states start disabled; only SetState enables one.
            state.enabled = false;
        }
    }

    private void OnClick() {
        if(_currentState != null) {
            _currentState.HandleClick();
        }
    }

    private void OnDoubleClick() {
        if(_currentState != null) {
            _currentState.HandleDoubleClick();
        }
    }

    public GameState currentState { get { return _currentState; } }

    private void OnDrag(Vector2 delta) {
        if(_currentState != null) {
            _currentState.HandleDrag(delta);
        }
    }
}
