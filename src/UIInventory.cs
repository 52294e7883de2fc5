/*
 * Shows one inventory type's session count from the Stats pending inventory in a localized label,
 * refreshing on OnStatsChanged and whenever the object is enabled.
 */
using UnityEngine;

public class UIInventory : MonoBehaviour
{
    public const string DEFAULT_LOC_KEY = "INV_AMT";

    public InventoryType _invType;
    public UILabel _label;
    public string _localizationKey = DEFAULT_LOC_KEY;

    public void Start()
    {
        Game.stats.OnStatsChanged += UpdateStats;
    }

    public void OnEnable()
    {
        // OnEnable can run before Start has subscribed and before Game has set up stats, so it
        // refreshes only when both exist.
        if( Game.game != null && Game.stats != null )
        {
            UpdateStats();
        }
    }

    public void UpdateStats()
    {
        if( !string.IsNullOrEmpty( _localizationKey ) )
        {
            _label.text = LocalizationUtil.GetStringWithParams( _localizationKey, Game.stats.GetPendingInventory( _invType ) );
        }
        else
        {
            _label.text = LocalizationUtil.GetStringWithParams( DEFAULT_LOC_KEY, Game.stats.GetPendingInventory( _invType ) );
        }
    }
}
