/*
 * Serves as the abstract base for each level's gameplay script: on Awake it registers itself as
 * Game.gameplay, resets the level's pending kills, keys and ammo, and runs the virtual Init. On
 * Start it plays an intro coroutine that freezes time until the intro is dismissed. Subclasses
 * supply the abstract lifecycle hooks and override the empty input handlers. The shared win,
 * hero-death and mission-fail paths check each other through the _isWinning and _isFailing flags,
 * so a win is ignored once a failure has begun and a death is ignored once a win has begun. It
 * also provides a spawn root built on first use and a test of positions against designer-set hero
 * bounds.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Basic gameplay primative that all gameplay scripts are based on
/// </summary>
public abstract class Gameplay : MonoBehaviour {
    public string _levelKey = "DEFAULT_LEVEL";
    public CameraController _camController;
    public Entity _mainEntity;
    public List<Transform> _forMissionComplete = new List<Transform>();
    public BulletPath _bulletPath;
    public GameObject _defaultLayoutObj;
    /// <summary>
    /// Regions the hero is kept to, drawn as red wire cubes in the editor when selected; an empty
    /// list places no limit, see IsInsideHeroBounds.
    /// </summary>
    public List<Bounds> _heroBounds = new List<Bounds>();
    
    public Dialog _introDialog;
    
    protected List<SpawnGate> _spawnGates = new List<SpawnGate>();    
    protected bool _isInputAllowed = true;
    protected Vector3 _fingerPos = Vector3.zero;
    protected GameObject _spawnRoot;
    protected GameState_ZombieChase _gamestate;
    protected MissionManager _missions;
    protected ParticleCache _tapEffect;
    protected bool _isTouchDown;
    /// <summary>
    /// Once set, these flags are never cleared here. OnWin returns early once _isFailing is set,
    /// OnHeroDied returns early once _isWinning is set, and OnMissionFailed returns early on
    /// either.
    /// </summary>
    protected bool _isWinning;
    protected bool _isFailing;
    
    /// <summary>
    /// Init alert to gizmos
    /// </summary>
    protected void OnDrawGizmosSelected() {
        foreach (Bounds bounds in _heroBounds) {
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(bounds.center, bounds.size);            
        }
    }
    
    /// <summary>
    /// Do awake
    /// </summary>
    protected void Awake() {
        // Registered before Init so that subclass Init code reading Game.gameplay, as the Infinte
        // variant's does, sees this instance.
        Game.gameplay = this;
        
        Game.stats.SetPendingInventory(InventoryType.KILLS, 0);
        Game.stats.SetPendingInventory(InventoryType.KEY, 0);
        // Ammo starts from the bullets left over on the matching mission, see GetStartingBullets.
        Game.stats.SetPendingInventory(InventoryType.AMMO, GetStartingBullets());

        _isWinning = false;
        _isFailing = false;

        // Init runs before _missions and _spawnGates are filled, so an override cannot use
        // missions or spawnGates yet.
        Init();
        
        _missions = GetComponentInChildren<MissionManager>();
        if(_missions == null) {
            _missions = gameObject.AddComponent<MissionManager>();
        }

        // Passing true includes inactive SpawnGate children.
        _spawnGates = new List<SpawnGate>(gameObject.GetComponentsInChildren<SpawnGate>(true));
    }

    /// <summary>
    /// Reads the map panel's mission one index below the selected level and returns its saved
    /// remaining bullets, clamped at zero. For example, a selected index of 3 reads entry 2, and a
    /// selected index of 0 gives -1 and returns 0.
    /// </summary>
    protected int GetStartingBullets() {
        int idx = Game.state._zombieChase._selectedLevelIdx - 1;

        if(idx < 0) {
            return 0;
        }

        return Mathf.Max(Game.stats.GetMissionStats(Game.hud.fe._mapPanel._missions[idx].name).remainingBullets, 0);
    }
    
    /// <summary>
    /// Do start
    /// </summary>
    protected void Start() {
        Game.hud.alertBox.ForceHide();
        StartCoroutine(DoIntro());
    }

    /// <summary>
    /// _isShowingIntro is true while the intro waits, and _isIntroCancelRequested is the public
    /// flag that ends that wait.
    /// </summary>
    public bool _isShowingIntro;
    public bool _isIntroCancelRequested;

    /// <summary>
    /// Waits two frames. Then, unless the level is a restart, it blocks input, waits for the
    /// loading screen, sets Time.timeScale to 0 and shows the level intro until
    /// _isIntroCancelRequested is set elsewhere. Frame yields keep resuming at time scale 0, so the
    /// loop still polls. Afterwards it shows the key HUD only if a locked gate exists, restores
    /// input and time, and calls OnIntroComplete.
    /// </summary>
    protected virtual IEnumerator DoIntro() {
        yield return null;
        yield return null;
        
        if(!Game.game.isRestart) {
            _isShowingIntro = true;
            _isInputAllowed = false;
            _isIntroCancelRequested = false;
    
            while(!Game.hud.loadingScreen.isDoneLoading) {
                yield return null;
            }
    
            Time.timeScale = 0.0f;
    
            Game.hud.levelIntro.Show(_levelKey);
    
            while(!_isIntroCancelRequested) {
                yield return null;
            }
        }

        yield return null;

        Game.hud.inGameHUD._keyHUD.gameObject.SetActive(hasLockedGates);

        _isShowingIntro = false;
        _isInputAllowed = true;
        Time.timeScale = 1.0f;
        OnIntroComplete();
    }

    protected virtual void OnIntroComplete() {
    }

    /// <summary>
    /// True when any active InteractionWithIcon under this object lists KEY among its keys; the
    /// hierarchy is searched again on every read.
    /// </summary>
    protected bool hasLockedGates {
        get {
            InteractionWithIcon[] gates = gameObject.GetComponentsInChildren<InteractionWithIcon>();
            foreach(InteractionWithIcon gate in gates) {
                if(gate._keys.Contains(InventoryType.KEY)) {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Utility to allocate the spawn root
    /// </summary>
    public GameObject spawnRoot {
        // Created on first read and parented under this object, so later reads return the same
        // root.
        get {
            if(_spawnRoot == null) {
                _spawnRoot = new GameObject("SpawnRoot");
                _spawnRoot.transform.parent = transform;
            }

            return _spawnRoot;
        }
    }
    
    public MissionManager missions {
        get { return _missions; }
    }
    
    /// <summary>
    /// VIRTUALS
    /// </summary>
    /// <param name="isDown"></param>
    public virtual void HandlePress(bool isDown) {}
    public virtual void HandleLeftPress(bool isDown) {}
    public virtual void HandleRightPress(bool isDown) {}
    public virtual void HandleFirePress(bool isDown) {}

    public virtual void HandleClick() {}
    public virtual void HandleDoubleClick() {}
    public virtual void HandleDrag(Vector2 delta) {}
    
    public ParticleCache tapEffect {
        get { return _tapEffect; }
        set { _tapEffect = value; }
    }
    
    public bool isInputAllowed {
        get { return _isInputAllowed; }
        set { _isInputAllowed = value; }
    }
    
    public List<SpawnGate> spawnGates {
        get { return _spawnGates; }
    }

    /// <summary>
    /// Caches the zombie-chase state and moves each mission-complete object under the
    /// level-complete HUD.
    /// </summary>
    public virtual void Init() {
        _gamestate = Game.state.GetState<GameState_ZombieChase>();
        
        foreach (Transform t in _forMissionComplete) {
            t.parent = Game.hud.levelComplete.transform;
        }
    }
    
    /// <summary>
    /// The saved level counter advances only when the selected level index equals it. For example,
    /// a stored 3 with level 3 selected becomes 4, while replaying level 2 leaves it at 3. Stats
    /// are saved before time is frozen and the level-complete screen is shown.
    /// </summary>
    public void OnWin() {
        if(_isFailing) {
            return;
        }
        
        _isWinning = true;
        
        GameState_ZombieChase zombieChaseState = Game.state.GetState<GameState_ZombieChase>();
        if(zombieChaseState != null && zombieChaseState._selectedLevelIdx == Game.stats.GetInventory(InventoryType.LEVEL)) {
            Game.stats.AddToInventory(InventoryType.LEVEL, 1);
        }
        
        Game.stats.SaveStatsLocally(true);
              
        if(_mainEntity.tank != null) {
            _mainEntity.tank.OnWin();
        }
        
        Time.timeScale = 0.0f;
        Game.hud.levelComplete.SetActive(true);
        Game.hud.levelComplete.GetComponent<LevelComplete>().Show(_levelKey);
    }

    /// <summary>
    /// Non-killer villain zombies within 20 units of the hero switch to the EatUser AI, and
    /// hostages following the hero are cut loose. The death sequence starts only if the game-over
    /// panel is not already active.
    /// </summary>
    public virtual void OnHeroDied(Hero hero) {
        if(_isWinning) {
            return;
        }

        _isFailing = true;
        List<Entity> entities = Game.entities.GetAisOfTypeNear(AiType.VILLAIN, hero.position, 20.0f);
        
        foreach (Entity e in entities) {
            if(e.zombie != null && !e.zombie.isKiller) {
                e.ai.SetAI<EatUser>();
            }
        }

        // if there's hostages, we need to detach them from the entity so they don't follow it around in the sky
        foreach(Entity follower in hero.entity.followers) {
            if(follower.hostage != null) {
                follower.hostage.hostageAI.SetTargetEnt(null);
            }
        }
        
        if(!Game.hud.gameOver.gameObject.activeInHierarchy) {
            StartCoroutine(DoDeathSequence());
        }
    }

    public virtual void OnMissionFailed() {
        if(_isWinning || _isFailing) {
            return;
        }

        _isFailing = true;
        StartCoroutine(DoMissionFailSequence());
    }
    
    /// <summary>
    /// WaitForSeconds counts scaled time, so this half-second delay passes only while
    /// Time.timeScale is above zero.
    /// </summary>
    protected IEnumerator DoDeathSequence() {
        Game.cam.Shake(0.3f, 0.75f);
        Game.hud.infoBox.Show(false, string.Empty);
        Game.stats.SaveStatsLocally(false);
        Game.sounds.PlaySFX(SFX.USER_DIE, 1.0f);
        yield return new WaitForSeconds(0.5f);
        Game.hud.gameOver.Show(_levelKey);

        Game.sounds.PlayGameOverMusic();
    }

    protected IEnumerator DoMissionFailSequence() {
        Game.cam.Shake(0.3f, 0.75f);
        Game.hud.infoBox.Show(false, string.Empty);
        // Waits through MathUtil.WaitForRealSeconds here rather than the scaled WaitForSeconds
        // used by the death sequence.
        yield return StartCoroutine(MathUtil.WaitForRealSeconds(0.5f));
        Game.hud.gameOver.Show(_levelKey);

        Game.sounds.PlayGameOverMusic();
    }

    public abstract void End();        
    public abstract void OnUserReachedGate(Gate gate, Entity userEnt);
    public abstract void OnEnter();
    public abstract void OnUpdate();
    public abstract void OnExit();

    /// <summary>
    /// Returns true when no bounds are set or when any bounds box contains pos; otherwise it
    /// returns false.
    /// </summary>
    public bool IsInsideHeroBounds(Vector3 pos) {
        if(_heroBounds.Count == 0) {
            return true;
        }

        foreach(Bounds bounds in _heroBounds) {
            if(bounds.Contains(pos)) {
                return true;
            }
        }

        return false;
    }
}
