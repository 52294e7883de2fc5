/*
 * Drives a hostage that wanders, flees nearby villains, follows an entity that taps it and, once
 * delivered, walks to an idle spot. The named coroutines DoWandering and FollowTarget take turns:
 * SetTargetEnt stops one and starts the other, and each loop ends once _targetEnt no longer suits
 * it. Tapping toggles following and keeps the leader's followers list in step, while Update drops
 * a leader beyond _lostSightRange. A spawn gate, when present, overwrites the tuning fields with
 * random values at Register.
 */
using UnityEngine;
using System.Collections;

/*
 * Can follow the user entity. 
 */
public class HostageAI : BaseAI
{
	protected Entity _targetEnt;
	protected DeliveryTrigger _deliveredToTrigger;
	protected Transform _idleTransform;

	public float _noticeRange = 4f;
	public float _lostSightRange = 20f;
	public float _wanderSpeed = 1f;
	public float _chaseSpeed = 3.3f;
	public float _acceleration = 2f;
	public float _chaseUpdateTime = 0.1f;



	public override void Register()
	{
		base.Register();

		if( entity.spawnGate != null )
		{
			entity.spawnGate.InitHostagSettings( this );
		}
	}

	public override void OnEnter()
	{
		base.OnEnter();
		locomotion.navMeshAgent.speed = _wanderSpeed;
		StartCoroutine( "DoWandering" );
	}

	public override void Update()
	{
		if( _targetEnt != null )
		{
			// Squared distance avoids a square root; beyond the range the hostage leaves its leader
			// and wanders again.
			if( MathUtil.DistanceSq_XZ( position, _targetEnt.position ) > ( _lostSightRange * _lostSightRange ) )
			{
				_targetEnt.followers.Remove( entity );
				// SetTargetEnt does nothing while the nav agent is disabled, so the next line
				// clears the leader directly as well.
				SetTargetEnt( null );
				_targetEnt = null;
				locomotion.navMeshAgent.speed = _wanderSpeed;
			}
			else
			{
				if( entity.hostage._followLine != null )
				{
					Vector3 followerPos = position;
					followerPos.y = 0.15f;
					// Index 1 is the hostage's end and index 0 the leader's; both are lifted to y
					// 0.15 so the line stays just above ground.
					entity.hostage._followLine.SetPosition( 1, followerPos );

					Vector3 leaderPos = _targetEnt.position;
					leaderPos.y = 0.15f;
					entity.hostage._followLine.SetPosition( 0, leaderPos );
				}
			}
		}
	}

	public void OnTapped( Entity tapEnt )
	{
		// A delivered hostage ignores taps for good, since _deliveredToTrigger is never cleared
		// here.
		if( _deliveredToTrigger != null )
		{
			return;
		}

		if( _targetEnt == tapEnt )
		{
			SetTargetEnt( null );
			tapEnt.followers.Remove( entity );
		}
		else
		{
			SetTargetEnt( tapEnt );
			// SetTargetEnt leaves _targetEnt unchanged while the nav agent is disabled, so this
			// check keeps the follower list from gaining an entity that is not actually following.
			if( _targetEnt == tapEnt )
			{
				tapEnt.followers.Add( entity );
				Game.gameplay.missions.OnFollowerAdded( entity );
			}
		}
	}

	public void SetTargetEnt( Entity ent )
	{
		if( locomotion.navMeshAgent.enabled )
		{		
			Entity prevEnt = _targetEnt;
			_targetEnt = ent;
			if( ent != null )
			{
				Game.sounds.PlaySFX( SFX.HOSTAGE_FOLLOW_START );

				locomotion.SetDest( _targetEnt.position, 0.09f );
				locomotion.navMeshAgent.speed = _chaseSpeed;
				// Both coroutines are started by name so that these string-based StopCoroutine
				// calls can find and stop them.
				StopCoroutine("DoWandering");
				StartCoroutine("FollowTarget");

				if( entity.hostage._followLine != null )
				{
					entity.hostage._followLine.enabled = true;
				}
			}
			else
			{
				if( prevEnt != null && prevEnt.hero != null && prevEnt.hero.isDead == false )
				{
					Game.sounds.PlaySFX( SFX.HOSTAGE_FOLLOW_END );
				}

				if( entity.hostage._followLine != null )
				{
					entity.hostage._followLine.enabled = false;
				}
				StopCoroutine("FollowTarget");
				StartCoroutine("DoWandering");
			}
		}
	}

	public override void OnArriveAtDest( Vector3 dest )
	{
		locomotion.Stop( true );
	}

	public void OnDelivered( DeliveryTrigger deliveryTrigger )
	{
		if( _deliveredToTrigger == null )
		{
			_deliveredToTrigger = deliveryTrigger;
			// Captured once at delivery; with several idle positions, the trigger hands them out
			// round-robin by its delivered count.
			_idleTransform = _deliveredToTrigger.GetIdleTransform();

			if( _targetEnt != null )
			{
				_targetEnt.followers.Remove( entity );
				SetTargetEnt( null );
			}
		}
	}


	protected IEnumerator FollowTarget()
	{
		locomotion.navMeshAgent.speed = _chaseSpeed;
		while( _targetEnt != null && locomotion.navMeshAgent.enabled )
		{
			// Aims two units behind the leader's facing; a hostage 1.2 units from that spot gives
			// 1.44, under 2.25, and requests no new path.
			Vector3 followDest = _targetEnt.position + _targetEnt.transform.forward * -2f;
			if( MathUtil.DistanceSq_XZ( position, followDest ) > 2.25f ) //1.5f * 1.5f is warper distance
			{
				locomotion.SetDest( followDest, 1.5f );
			}
			yield return new WaitForSeconds( _chaseUpdateTime );
		}
	}

	//Same as BaseAI wander, but checks for targets and doesn't wander continuously
	//with no delay.
	protected IEnumerator DoWandering()
	{
		locomotion.navMeshAgent.speed = _wanderSpeed;
		while( _targetEnt == null && locomotion.navMeshAgent.enabled ) 
		{
			//Talking to the player? Pace back and forth nearby.
			if( entity.dialog != null && entity.dialog.isComplete == false )
			{
				Vector3 newDest = entity.startPos + new Vector3( Random.Range( -2f, 2f ), 0, Random.Range( -2f, 2f ) );
				locomotion.SetDest( newDest, 0.09f );
				yield return new WaitForSeconds( Random.Range( 3f, 5f ) );
			}
			//Don't do normal wander routine if we've finished the level, instead go towards the idle position
			else if( _deliveredToTrigger != null )
			{
				locomotion.navMeshAgent.speed = _chaseSpeed;

				// Picks a spot within 0.4 units of the idle transform, then turns to match its
				// rotation and idles for one to five minutes before repeating.
				PickRandomDestAroundPos( 0, 0.4f, _idleTransform.position );
				yield return new WaitForSeconds( 1f );
				while( locomotion.IsNearDest( 0.25f ) == false )
				{
					yield return null;
				}
				while( _idleTransform.rotation != transform.rotation )
				{
					entity.transform.rotation = Quaternion.RotateTowards( entity.transform.rotation, _idleTransform.rotation, Time.deltaTime * 360f );
					yield return null;
				}
				yield return new WaitForSeconds( Random.Range( 60f, 300f ) );
			}	
			else
			{
				Entity villainEnt = Game.entities.GetClosestOfAiType( AiType.VILLAIN, position, _noticeRange );
				if(  villainEnt != null )
				{
					//Find the opposite direction from the Villain:
					Vector3 newDest = position + ( position - villainEnt.position ).normalized * _noticeRange * 1.1f;
					locomotion.SetDest( newDest, 0.09f );
					locomotion.navMeshAgent.speed = _chaseSpeed;
					yield return new WaitForSeconds( _chaseUpdateTime );
				}
				else
				{
					locomotion.navMeshAgent.speed = _wanderSpeed;
					if( entity.hostage._waitAtStart )
					{
						PickRandomDestAroundPos( 0, 2f, entity.startPos );
					}
					else
					{
						PickRandomDest( 2f, 6f );
					}
					yield return new WaitForSeconds( Random.Range( 1f, 3f ) );
				}
			}
		}
	}

	public Entity targetEnt{ get{ return _targetEnt; } }
	public DeliveryTrigger deliveredToTrigger{ get{ return _deliveredToTrigger; } }
}
