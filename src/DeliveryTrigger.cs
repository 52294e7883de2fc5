using System;
using UnityEngine;
using System.Collections.Generic;

/*
 * Attach to a game object that has a collider and useGravity set to false.
 * OnTriggerEnter check to see if any of the entities that collided are followers of
 * the main entity. Delivers any followers that match the given filters.
 */
public class DeliveryTrigger : MonoBehaviour
{
	protected int _numDelivered = 0;
	public int _numToDeliver = -1;
	public List<Entity> _allowedEntities = new List<Entity>();
	public List<AudioClip> _sfxDelivered = new List<AudioClip>();
	public List<AudioClip> _sfxComplete = new List<AudioClip>();
	public List<Transform> _idlePositions = new List<Transform>();


	/// <summary>
	/// A negative count means deliver every allowed entity, so the goal is fixed from the list size
	/// before deliveries start shrinking it.
	/// </summary>
	protected void Awake()
	{
		if (_numToDeliver < 0)
		{
			_numToDeliver = _allowedEntities.Count;
		}
	}


	public void OnTriggerEnter(Collider otherCollider)
	{
		Entity otherEnt = EntUtils.GetParentEntity(otherCollider.gameObject);
		if (otherEnt != null && otherEnt.hero != null)
		{
			// Iterates a copy because OnDelivered removes the follower from the leader's followers
			// list during the loop.
			List<Entity> followers = new List<Entity>( otherEnt.followers );
			foreach (Entity follower in followers)
			{
				if (follower.hostage != null && follower != null && _allowedEntities.Contains(follower))
				{
					// Removing the entity means each one counts toward _numDelivered at most once,
					// even if it re-enters the trigger.
					_allowedEntities.Remove(follower);
					_numDelivered++;

					Game.sounds.PlayRandomClip( _sfxDelivered );
					if( follower.hostage != null )
					{
						follower.hostage.hostageAI.OnDelivered( this );
					}

					if( Game.gameplay.missions.currentMission._pendingGoals.Find( mg => mg._deliveryTrigger == this ) != null )
					{
						Game.hud.infoBox.Show( true, LocalizationUtil.GetStringWithParams(Game.gameplay.missions.currentMission._missionTag.ToUpper(), numRemaining ));
					}

					// Equality, not >=, so the completion sound and callback fire once; if
					// _numToDeliver exceeds the allowed list it never fires.
					if (_numToDeliver == _numDelivered)
					{
						Game.sounds.PlayRandomClip( _sfxComplete );
						Game.gameplay.missions.OnDeliveriesComplete(this);

					}
				}
			}
		}
	}

	public Transform GetIdleTransform()
	{
		if (_idlePositions.Count > 0)
		{
			// Idle spots are reused in rotation, e.g. with 3 positions the fourth delivery gets
			// index 3 % 3 = 0.
			int idx = _numDelivered % _idlePositions.Count;
			return _idlePositions[idx];
		}
		else
		{
			return transform;
		}
	}


	public int numRemaining{ get{ return _numToDeliver - _numDelivered; } }
}
