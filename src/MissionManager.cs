/*
 * Tracks missions by index. Each event method removes the current mission's matching goals, and
 * only when that removal empties the list does the index advance, either showing the next
 * mission's text or, past the last mission, calling the gameplay's win. The text uses the mission
 * tag upper-cased as a localization key, formatted with the deliveries still remaining. It first
 * appears once the intro has ended.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class MissionGoal
{
	public enum eType { ALL_VILLAINS_DEAD, DELIVERIES, TIME, FOLLOWER }

	public eType _type;
	public DeliveryTrigger _deliveryTrigger;
}

[Serializable]
public class Mission
{
	public string _missionTag;
	public List<MissionGoal> _pendingGoals = new List<MissionGoal>();
}

/*
 * The level's missions, run in order. Each completes when its last goal does; the last one wins the level.
 */
public class MissionManager : MonoBehaviour
{
	public List<Mission> _missions = new List<Mission>();

	protected int _idx;

	protected void Start()
	{
		StartCoroutine( ShowWhenPlaying() );
	}

	protected IEnumerator ShowWhenPlaying()
	{
		// Gameplay.DoIntro raises _isShowingIntro two frames after its Start; a restart never does.
		for( int i = 0; i < 3; i++ )
		{
			yield return null;
		}

		while( Game.gameplay._isShowingIntro )
		{
			yield return null;
		}

		ShowMissionText();
	}

	protected void ShowMissionText()
	{
		Mission mission = currentMission;
		if( mission != null )
		{
			MissionGoal delivery = mission._pendingGoals.Find( g => g._type == MissionGoal.eType.DELIVERIES );
			// The remaining count fills {0} of the text; missions without a delivery goal pass 0.
			int remaining = delivery != null ? delivery._deliveryTrigger.numRemaining : 0;
			Game.hud.infoBox.Show( true, LocalizationUtil.GetStringWithParams( mission._missionTag.ToUpper(), remaining ) );
		}
	}

	protected void CompleteGoals( Predicate<MissionGoal> match )
	{
		Mission mission = currentMission;
		// An event that matches no pending goal of the current mission returns here, so it never
		// counts toward a later mission.
		if( mission == null || mission._pendingGoals.RemoveAll( match ) == 0 || mission._pendingGoals.Count > 0 )
		{
			return;
		}

		_idx++;
		if( currentMission != null )
		{
			ShowMissionText();
		}
		else
		{
			Game.gameplay.OnWin();
		}
	}

	public void OnAllVillainsDead()
	{
		CompleteGoals( g => g._type == MissionGoal.eType.ALL_VILLAINS_DEAD );
	}

	public void OnDeliveriesComplete( DeliveryTrigger trigger )
	{
		CompleteGoals( g => g._type == MissionGoal.eType.DELIVERIES && g._deliveryTrigger == trigger );
	}

	public void OnTimeComplete( Gameplay_Survival survival )
	{
		CompleteGoals( g => g._type == MissionGoal.eType.TIME );
	}

	public void OnFollowerAdded( Entity follower )
	{
		CompleteGoals( g => g._type == MissionGoal.eType.FOLLOWER );
	}

	public Mission currentMission
	{
		// Null once _idx passes the last mission, which ends all further goal handling.
		get { return _idx < _missions.Count ? _missions[_idx] : null; }
	}
}
