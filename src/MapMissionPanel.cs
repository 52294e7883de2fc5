/*
 * Builds the horizontal row of mission cards from _missions and keeps the view scrolled to the
 * newest unlocked card. Start loads local stats. Init then clones the first card for each further
 * mission, initialises every card and centres the view. OnEnable refreshes the cards and recentres
 * on later activations. The selection methods clamp the unlocked level to the last card index.
 */
using UnityEngine;
using System.Collections.Generic;



public class MapMissionPanel : MonoBehaviour 
{
	public MapMission _firstMapMission;
	public GameObject _leftBumper;
	public UIPanel _uiPanel;
	public List<MissionInfo> _missions = new List<MissionInfo>();
	public float _missionPanelHeight = 550;
	public float _missionPanelWidth = 220;
	public float _edgeSpacing = 20f;

	protected List<MapMission> _mapMissions = new List<MapMission>();
	protected int _numMissionsOnScreen = 3;
	protected MapMission _currentMapMission;
	
	private bool _isInitialized = false;

	public void Init()
	{
		// The visible width in UI units, from the root's active height and the screen aspect. For
		// example, a height of 720 on a 1920 by 1080 screen gives 1280, and the clip width becomes
		// 1240 after two 20-unit edge gaps.
		float width = Game.hud.uiRoot.activeHeight * Screen.width / Screen.height;
		_uiPanel.SetRect(0f, 0f, width - _edgeSpacing*2f, _uiPanel.height);
		_numMissionsOnScreen = Mathf.FloorToInt(width / _missionPanelWidth);

		for (int i = 0; i < _missions.Count; ++i)
		{
			// Card 0 is the card already in the scene. Later cards are clones placed
			// _missionPanelWidth apart, 220 units by default, and nudged back 0.1 on z.
			MapMission mapMission = _firstMapMission;
			if (i > 0)
			{
				GameObject obj = (GameObject)Instantiate(_firstMapMission.gameObject);
				obj.transform.parent = _firstMapMission.transform.parent;
				obj.transform.localScale = _firstMapMission.transform.localScale;
				obj.transform.localPosition = Vector3.right * _missionPanelWidth * i + Vector3.back*0.1f;

				mapMission = obj.GetComponent<MapMission>();
			}
			mapMission.Init(_missions[i], i);
			_mapMissions.Add(mapMission);
		}

		CenterOnHighestUnlockedMission();

		if (_leftBumper != null)
			_leftBumper.transform.parent = _firstMapMission.transform;

		_isInitialized = true;
	}

	protected void Start()
	{
		// Stats load first because each card's Init reads the unlocked level.
		Game.stats.LoadStatsLocally();
		Init();
		SelectNextMapMission();
	}

	protected void OnEnable()
	{
		// Skips the first enable, which comes before Start has built the cards.
		if (_isInitialized == true)
		{
			foreach (MapMission m in _mapMissions)
			{
				m.UpdateStatus();
			}
			CenterOnHighestUnlockedMission();
		}
	}

	public void CenterOnHighestUnlockedMission()
	{
		UIScrollView scrollview = GetComponentInChildren<UIScrollView>();
		if (scrollview != null)
		{
			int level = Game.stats.GetInventory(InventoryType.LEVEL);
			// The scroll view moves left by this amount while the clip offset moves right by the
			// same amount, so the clipping stays on the content. For example, level 3 gives 660.
			// RestrictWithinBounds then pulls the view back if that overshoots the end of the row.
			float pos = level * _missionPanelWidth;
			Vector3 localPos = scrollview.transform.localPosition;
			localPos.x = -pos;
			scrollview.transform.localPosition = localPos;
			UIPanel panel = scrollview.GetComponent<UIPanel>();
			Vector2 clipOffset = panel.clipOffset;
			clipOffset.x = pos;
			panel.clipOffset = clipOffset;
			scrollview.RestrictWithinBounds(true);
		}
	}

	public void SelectNextMapMission()
	{
		int idx = GetHighestAvailableMission();
		SelectMapMission(_mapMissions[idx]);
	}

	public void PlayNextMapMission()
	{

	}

	public void SelectMapMission( MapMission mapMission )
	{
		_currentMapMission = mapMission;
	}
	
	public int GetHighestAvailableMission()
	{
		// Clamped to the last card. For example, LEVEL 10 with 8 cards gives index 7.
		return Mathf.Min(Game.stats.GetInventory(InventoryType.LEVEL), _mapMissions.Count-1);
	}

	public MapMission GetMapMission( int level )
	{
		if (_mapMissions.Count == 0)
			return null;

		level = Mathf.Min(level, _mapMissions.Count-1);
		return _mapMissions[level];
	}

	public MissionInfo GetMissionInfo( string name )
	{
		return _missions.Find(delegate(MissionInfo m) { return m.name.ToUpper() == name.ToUpper(); } );
	}
	
	public MapMission GetNextMapMission()
	{
		return GetMapMission(GetHighestAvailableMission());
	}

	public List<MapMission> mapMissions { get { return _mapMissions; } }
}
