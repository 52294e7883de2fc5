/*
 * Holds the single Game instance and exposes its managers through static accessors, so those
 * accessors only work after this Awake has run. Awake also sets the frame rate and random seed,
 * starts localization and the Facebook SDK, and adds the EntityManager on this same object. It
 * then keeps the managers alive across scene loads. Restart and QuitToFE destroy the current
 * gameplay object and switch state.
 */
using UnityEngine;
using System;
using Facebook.Unity;

public class Game : MonoBehaviour {
	protected static Game _game = null;
	
	public static Game game { get { return _game; } }
	public static GameStateManager state { get { return game._gameStateManager; } }
	public static EntityManager entities { get { return game._entityManger; } }
	/// <summary>
	/// Returns null instead of failing when no gameplay exists, which IsPosOnCamera relies on; the
	/// setter needs gameplay.
	/// </summary>
	public static CameraController cam { get { return gameplay != null ? gameplay._camController : null; } set { gameplay._camController = value; } }
	public static HUD hud { get { return game._hud; } set { game._hud = value; DontDestroyOnLoad(game._hud.gameObject); } }
	public static Stats stats { get { return game._stats; } }
	public static SoundManager sounds { get { return game._sounds; } }
	public static Gameplay gameplay { get { return game._gameplay; } set { game._gameplay = value; } }
	
	protected EntityManager _entityManger;
	public HUD _hud;
	protected string _lastLoadedLevel = string.Empty;
	protected bool _isRestart;
	public GameStateManager _gameStateManager;
	public Stats _stats;
	public SoundManager _sounds;
	public Gameplay _gameplay;
	
	public bool isRestart { get { return _isRestart; } set { _isRestart = value; } }
	
	protected void Awake() {
		Application.targetFrameRate = 60;
		
		UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;
		
		_game = this;
		LocalizationUtil.Init();
		
		if(FB.IsInitialized) {
			FB.ActivateApp();
		} else {
			// When the SDK is not yet initialized, ActivateApp runs from the Init callback once
			// Init completes.
			FB.Init(() => { FB.ActivateApp(); });
		}
			
		_entityManger = gameObject.AddComponent<EntityManager>();
		UICamera.fallThrough = _gameStateManager.gameObject;
		DontDestroyOnLoad(_gameStateManager.gameObject);
		DontDestroyOnLoad(_stats.gameObject);
		DontDestroyOnLoad(_sounds.gameObject);
		// The EntityManager lives on this object, so this also keeps the Game object itself across
		// loads.
		DontDestroyOnLoad(_entityManger.gameObject);
	}
	
	protected void Update()
	{
		InputHelper.Update();
	}
	
	public void Restart() {
		Destroy(gameplay.gameObject);
		hud.gameOver.gameObject.SetActive(false);
		state.SetState(GameStateID.GameState_ZombieChase);
		isRestart = true;
	}
	
	public void QuitToFE() {
		hud.ShowFE(true);
		Destroy(gameplay.gameObject);
		state._zombieChase._selectedLevelIdx = stats.GetInventory(InventoryType.LEVEL);
		state.SetState(GameStateID.GameState_FE);
		sounds.PlayFEMusic();
		isRestart = false;
		// Pause and level complete stop time; the front end runs on it again.
		Time.timeScale = 1.0f;
	}
	
	public static bool IsPosOnCamera(Vector3 pos, float tolerance = 0f) {
		if(game == null || cam == null) {
			return false;
		}
		
		return cam.IsOnScreen(pos, tolerance);
	}
}
