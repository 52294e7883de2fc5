/*
 * Keeps the player's inventory counts and per-mission results in a static PersistentStats shared
 * by every Stats instance, plus a per-session pending inventory that the HUD counters show. At
 * Start, Stats either loads this data from PlayerPrefs or, when _useServer is set, creates a
 * ServerStats that survives scene loads and whose id lookup later calls LoadStatsFromServer.
 * Inventory changes made through the Stats add and set methods raise OnStatsChanged so listeners
 * can redraw. Mission results are keyed by upper-cased mission name, both in memory and in
 * PlayerPrefs keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Serves as the OnStatsChanged event type and the confirm popup's callback type.
/// </summary>
public delegate void VoidDelegate();

/// <summary>
/// One mission's recorded result; -1 in every field marks a missing or reset entry.
/// </summary>
public class MissionStats
{
    public int remainingBullets;
    public int kills;
    public int remainingHealth;

    public MissionStats( int numKills, int bullets, int health )
    {
        this.remainingBullets = bullets;
        this.kills = numKills;
        this.remainingHealth = health;
    }

    /// <summary>
    /// These suffixes are appended to the upper-cased mission name to form PlayerPrefs keys, so
    /// mission "Alpha" stores its kills under "ALPHA_KILLS".
    /// </summary>
    public const string KEY_KILLS = "_KILLS";
    public const string KEY_BULLETS = "_BULLETS";
    public const string KEY_HEALTH = "_HEALTH";
}

public class PersistentStats
{
    /// <summary>
    /// The Stats.level setter writes this as a running maximum; it is separate from the HIGH_SCORE
    /// inventory entry.
    /// </summary>
    public int _highScore;
    protected Dictionary<InventoryType, int> _inventory = new Dictionary<InventoryType, int>();
    public Dictionary<InventoryType, int> inventory { get { return _inventory; } }

    protected Dictionary<string, MissionStats> _missionStats = new Dictionary<string, MissionStats>();
    public Dictionary<string, MissionStats> missionStats { get { return _missionStats; } }

    public PersistentStats()
    {
        // Seeds every InventoryType with 0 so each type exists as a key before any load or server
        // update.
        foreach( InventoryType invType in System.Enum.GetValues( typeof( InventoryType ) ) )
        {
            AddToInventory( invType, 0 );
        }
    }

    public void AddToInventory( InventoryType inv, int amt )
    {
        if( !_inventory.ContainsKey( inv ) )
        {
            _inventory.Add( inv, amt );
        }
        else
        {
            _inventory[inv] += amt;
        }
    }

    public void SetInventory( InventoryType inv, int amt )
    {
        if( !_inventory.ContainsKey( inv ) )
        {
            _inventory.Add( inv, amt );
        }
        else
        {
            _inventory[inv] = amt;
        }
    }

    public int GetInventory( InventoryType inv )
    {
        // A type with no entry reads as 0.
        if( !_inventory.ContainsKey( inv ) )
        {
            return 0;
        }

        return _inventory[inv];
    }

    public bool SetMissionStats( string name, int kills, int bullets, int health, bool onlyIfBetter = true )
    {
        bool success = false;

        // Names are upper-cased on every lookup, so "alpha" and "Alpha" share one entry. A name
        // with no entry is stored unconditionally and reports success.
        if( !_missionStats.ContainsKey( name.ToUpper() ) )
        {
            _missionStats.Add( name.ToUpper(), new MissionStats( kills, bullets, health ) );
            success = true;
        }
        else
        {
            MissionStats stats = _missionStats[name.ToUpper()];
            success = true;

            if( onlyIfBetter )
            {
                // Stars are the score times 5, floored, with a minimum of 1: a score of 0.55 gives
                // 2 stars and 0.1 gives 1. On a tie the new result replaces the old one.
                success = false;

                //See which one has the better star value
                int expStars = -1;
                int newStars = 0;
                MissionInfo info = Game.hud.fe._mapPanel.GetMissionInfo( name );
                // When the map has no info for this name, expStars stays -1 and newStars stays 0,
                // so the new result is accepted.
                if( info != null )
                {
                    float expScore = info.CalcScore( stats.remainingBullets, stats.kills, stats.remainingHealth );
                    expStars = Mathf.Max( 1, Mathf.FloorToInt( expScore * 5f ) );

                    float newScore = info.CalcScore( bullets, kills, health );
                    newStars = Mathf.Max( 1, Mathf.FloorToInt( newScore * 5f ) );
                }

                if( newStars >= expStars )
                {
                    success = true;
                }
            }

            // Updates the stored object in place, so any reference returned earlier by
            // GetMissionStats sees the new values.
            if( success )
            {
                stats.kills = kills;
                stats.remainingBullets = bullets;
                stats.remainingHealth = health;
            }
        }

        return success;
    }

    public MissionStats GetMissionStats( string name )
    {
        if( _missionStats.ContainsKey( name.ToUpper() ) )
        {
            return _missionStats[name.ToUpper()];
        }

        // An unknown mission gets a fresh -1 object that is not stored, so changing it does not
        // affect the recorded stats.
        return new MissionStats( -1, -1, -1 );
    }
}

public class Stats : MonoBehaviour
{
    /// <summary>
    /// Session counters shown by the HUD. Only the pending methods and AddToInventory fill them;
    /// they are not loaded from or saved to PlayerPrefs or the server here.
    /// </summary>
    protected Dictionary<InventoryType, int> _pendingInventory = new Dictionary<InventoryType, int>();

    /// <summary>
    /// Static so the data outlives this component being destroyed and recreated; Awake creates it
    /// only once.
    /// </summary>
    protected static PersistentStats _persistentStats = null;

    protected int _level;

    protected bool _initialized;

    public event VoidDelegate OnStatsChanged;

    public ServerStats _serverStats;

    public bool _useServer;

    public GameObject _ingameObj;

    protected void Awake()
    {
        if( _persistentStats == null )
        {
            _persistentStats = new PersistentStats();
        }
    }

    protected void Start()
    {
        // In server mode, adding the component runs its Awake, which starts the id lookup. Local
        // PlayerPrefs data is not loaded in that case.
        if( _useServer )
        {
            GameObject obj = new GameObject( "ServerStats" );
            DontDestroyOnLoad( obj );
            _serverStats = obj.AddComponent<ServerStats>();
        }
        else
        {
            LoadStatsLocally();
        }

        // Listeners get an initial refresh, even in server mode where the server data arrives
        // later.
        UpdateDisplayedStats();
    }

    //For counters that save visually in this session
    public void AddToPendingInventory( InventoryType inv, int amt )
    {
        if( !_pendingInventory.ContainsKey( inv ) )
        {
            _pendingInventory.Add( inv, amt );
        }
        else
        {
            _pendingInventory[inv] += amt;
        }

        UpdateDisplayedStats();
    }

    public void SetPendingInventory( InventoryType inv, int amt )
    {
        if( !_pendingInventory.ContainsKey( inv ) )
        {
            _pendingInventory.Add( inv, amt );
        }
        else
        {
            _pendingInventory[inv] = amt;
        }

        UpdateDisplayedStats();
    }

    public int GetPendingInventory( InventoryType inv )
    {
        if( _pendingInventory.ContainsKey( inv ) )
        {
            return _pendingInventory[inv];
        }

        return 0;
    }

    public void AddToInventory( InventoryType inv, int amt )
    {
        _persistentStats.AddToInventory( inv, amt );
        // Adds to both the persistent count and the session counter. SetInventory below changes
        // only the persistent count.
        AddToPendingInventory( inv, amt );
        UpdateDisplayedStats();
    }

    public void SetInventory( InventoryType inv, int amt )
    {
        _persistentStats.SetInventory( inv, amt );
        UpdateDisplayedStats();
    }

    public int GetInventory( InventoryType inv )
    {
        return _persistentStats.GetInventory( inv );
    }

    public MissionStats GetMissionStats( string name )
    {
        return _persistentStats.GetMissionStats( name );
    }

    public bool SetMissionStats( string name, int kills, int bullets, int health )
    {
        // Compares star ratings before replacing an existing entry, because onlyIfBetter keeps its
        // default of true.
        return _persistentStats.SetMissionStats( name, kills, bullets, health );
    }

    public int level
    {
        get { return _level; }
        set
        {
            _level = value;
            // The high score follows the highest level assigned through this setter and does not
            // drop when a lower level is set.
            _persistentStats._highScore = Mathf.Max( _persistentStats._highScore, _level );
        }
    }

    public int bestScore { get { return _persistentStats._highScore; } }

    public void SaveStatsToServer()
    {
        // Only COIN, AMMO and HIGH_SCORE are sent. The coroutine runs on this component, so it
        // stops if this object is destroyed or deactivated.
        if( ServerStats.hasUserId )
        {
            List<InventoryType> invTypes = new List<InventoryType>();
            invTypes.Add( InventoryType.COIN );
            invTypes.Add( InventoryType.AMMO );
            invTypes.Add( InventoryType.HIGH_SCORE );

            Dictionary<InventoryType, int> invs = new Dictionary<InventoryType, int>();
            foreach( InventoryType invType in invTypes )
            {
                invs.Add( invType, _persistentStats.GetInventory( invType ) );
            }

            StartCoroutine( Game.stats._serverStats.SaveInventoriesToServer( invs ) );
        }
    }

    public void LoadStatsFromServer()
    {
        if( ServerStats.hasUserId )
        {
            StartCoroutine( Game.stats._serverStats.UpdateInventoriesFromServer() );
        }

        // Marks initialization even when there is no user id and nothing is requested.
        _initialized = true;
    }

    public void SaveStatsLocally( bool saveMissionStats )
    {
        //Inventory
        foreach( KeyValuePair<InventoryType, int> kVP in _persistentStats.inventory )
        {
            // Each inventory type is stored under its enum name.
            PlayerPrefs.SetInt( kVP.Key.ToString(), kVP.Value );
        }

        //Mission Stats
        if( saveMissionStats )
        {
            foreach( KeyValuePair<string, MissionStats> kVP in _persistentStats.missionStats )
            {
                string key = kVP.Key.ToUpper();
                PlayerPrefs.SetInt( key + MissionStats.KEY_KILLS, kVP.Value.kills );
                PlayerPrefs.SetInt( key + MissionStats.KEY_BULLETS, kVP.Value.remainingBullets );
                PlayerPrefs.SetInt( key + MissionStats.KEY_HEALTH, kVP.Value.remainingHealth );
            }
        }
    }

    public void LoadStatsLocally()
    {
        foreach( InventoryType invType in System.Enum.GetValues( typeof( InventoryType ) ) )
        {
            // Only types that have a saved key overwrite the zero defaults.
            if( PlayerPrefs.HasKey( invType.ToString() ) )
            {
                _persistentStats.SetInventory( invType, PlayerPrefs.GetInt( invType.ToString() ) );
            }
        }

        foreach( MissionInfo info in Game.hud.fe._mapPanel._missions )
        {
            string key = info.name.ToUpper();
            // An entry needs both the kills and the bullets keys; a missing health key reads as 0.
            // Because onlyIfBetter is false, the saved values replace any in memory. This reads
            // the map panel's mission list, so the HUD has to exist before it runs.
            if( PlayerPrefs.HasKey( key + MissionStats.KEY_BULLETS ) && PlayerPrefs.HasKey( key + MissionStats.KEY_KILLS ) )
            {
                _persistentStats.SetMissionStats( key, PlayerPrefs.GetInt( key + MissionStats.KEY_KILLS ), PlayerPrefs.GetInt( key + MissionStats.KEY_BULLETS ), PlayerPrefs.GetInt( key + MissionStats.KEY_HEALTH ), false );
            }
        }
    }

    public void Reset()
    {
        foreach( InventoryType invType in System.Enum.GetValues( typeof( InventoryType ) ) )
        {
            _persistentStats.SetInventory( invType, 0 );
            PlayerPrefs.SetInt( invType.ToString(), 0 );
        }

        // The keys are copied first so the loop does not enumerate the dictionary it is updating.
        List<string> keys = new List<string>( _persistentStats.missionStats.Keys );
        foreach( string key in keys )
        {
            string upKey = key.ToUpper();
            // Mission entries are set to -1 rather than removed, and their PlayerPrefs keys stay
            // present, so a later LoadStatsLocally reads back -1 values.
            _persistentStats.SetMissionStats( upKey, -1, -1, -1, false );
            PlayerPrefs.SetInt( upKey + MissionStats.KEY_KILLS, -1 );
            PlayerPrefs.SetInt( upKey + MissionStats.KEY_BULLETS, -1 );
            PlayerPrefs.SetInt( upKey + MissionStats.KEY_HEALTH, -1 );
        }

        // In server mode, the zeroed COIN, AMMO and HIGH_SCORE are pushed if a user id exists.
        if( _useServer && _serverStats != null )
        {
            SaveStatsToServer();
        }
    }

    protected void UpdateDisplayedStats()
    {
        // Skips the call when nothing is subscribed.
        if( OnStatsChanged != null )
        {
            OnStatsChanged();
        }
    }
}
