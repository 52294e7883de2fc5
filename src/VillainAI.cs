/*
 * Gives an enemy its targeting and chase behavior. The target search runs as a coroutine that does
 * work only on frames where Game.entities.aiLoadFrame equals this AI's load index, and waits on
 * all other frames. UpdateTarget picks the nearest reachable user or hostage within notice range,
 * while UpdateTargetTank picks the main entity by distance alone. FollowTarget moves the navmesh
 * destination toward the target, or toward one of its followers if closer, until _targetEnt is
 * cleared, then starts wandering. Targets are dropped past _lostSightRange or, in UpdateTarget,
 * when the agent's path is invalid or partial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VillainAI : BaseAI
{
	public float _noticeRange = 10f;
	public float _lostSightRange = 20f;
	public float _wanderSpeed = 1f;
	public float _chaseSpeed = 3.3f;

	public float _acceleration = 2f;
	public float _chaseUpdateTime = 0.1f; // how often to update actor destination
	public float _lostPathDelayTime = 1f;

	protected Entity _targetEnt;
	protected Coroutine _followCoroutine;
	protected Coroutine _updateTargetCoroutine;
	protected NavMeshPath _pendingPath = new NavMeshPath();

	public override void Register()
	{
		base.Register();

		if( entity.spawnGate != null )
		{
			entity.spawnGate.InitVillainSettings( this );
		}

		// The load index picks which frames this AI's target search runs on.
		_aiLoadIdx = Game.entities.GetAiLoadIndex( this );
	}

	public override void OnEnter()
	{
		base.OnEnter();

		locomotion.navMeshAgent.speed = _wanderSpeed;
		locomotion.villainAI = this;
		
		// Without a spawn gate with the flag set, targeting starts only through an outside call to
		// StartUpdateTarget.
		if( automaticallyUpdateTarget )
		{
			StartUpdateTarget();
		}
	}

	public void StartUpdateTarget()
	{
		// Stopping the previous coroutine keeps only one search running.
		if( _updateTargetCoroutine != null )
			StopCoroutine(_updateTargetCoroutine);
		
		if( Game.gameplay is Gameplay_Tank )
		{
			_updateTargetCoroutine = StartCoroutine(UpdateTargetTank());
		}
		else
		{
			_updateTargetCoroutine = StartCoroutine(UpdateTarget());
		}
	}
	
	public void StopUpdateTargetAndFollowing()
	{
		if( _updateTargetCoroutine != null )
		{
			StopCoroutine(_updateTargetCoroutine);
			_updateTargetCoroutine = null;
		}
		
		if( _followCoroutine != null )
		{
			StopCoroutine(_followCoroutine);
			_followCoroutine = null;
		}
		
		_targetEnt = null;
	}

	// separate coroutine for gameplay_tank
	protected IEnumerator UpdateTargetTank()
	{
		while( enabled )
		{
			while( Game.gameplay == null )
			{
				yield return null;
			}

			// Waits until this AI's frame comes up, then handles one pass.
			while( _aiLoadIdx != Game.entities.aiLoadFrame )
			{
				yield return null;
			}

			bool isNewTarget = false;
			
			if( _targetEnt == null )
			{
				// Distances are compared squared: a notice range of 10 gives 100, so a target 9
				// units away (81) is noticed.
				if( Game.gameplay != null && Game.gameplay._mainEntity != null && MathUtil.DistanceSq_XZ(position, Game.gameplay._mainEntity.position) <= (_noticeRange * _noticeRange) )
				{
					_targetEnt = Game.gameplay._mainEntity;
					isNewTarget = true;
				}
			}
			else if( MathUtil.DistanceSq_XZ(position, _targetEnt.position) > (_lostSightRange * _lostSightRange) )
			{
				_targetEnt = null;
			}
			
			if( _targetEnt != null && isNewTarget )
			{
				Game.sounds.PlaySFX( SFX.ZOMBIE_GRUNT );
				locomotion.SetDest( _targetEnt.position );
				locomotion.navMeshAgent.speed = _chaseSpeed;
				
				if( _followCoroutine == null )
				{
					_followCoroutine = StartCoroutine(FollowTarget());
				}
			}
			
			yield return null;
		}
	}
	
	protected IEnumerator UpdateTarget()
	{
		while( enabled )
		{
			while( _aiLoadIdx != Game.entities.aiLoadFrame )
			{
				yield return null;
			}

			bool isNewTarget = false;

			if( _targetEnt == null && locomotion.navMeshAgent.enabled )
			{
				_targetEnt = Game.entities.GetClosestOfAiType( AiType.USER, position, _noticeRange );

				if( _targetEnt != null )
				{
					// A target counts only if a complete navmesh path reaches it; _pendingPath is
					// reused as a buffer.
					if( !NavMesh.CalculatePath(position, _targetEnt.transform.position, locomotion.navMeshAgent.areaMask, _pendingPath) || _pendingPath.status != NavMeshPathStatus.PathComplete )
						_targetEnt = null;
				}

				Entity hostageEnt = Game.entities.GetClosestOfAiType( AiType.HOSTAGE, position, _noticeRange );
				
				if( hostageEnt != null )
				{
					if( !NavMesh.CalculatePath(position, hostageEnt.transform.position, locomotion.navMeshAgent.areaMask, _pendingPath) || _pendingPath.status != NavMeshPathStatus.PathComplete )
						hostageEnt = null;
				}
				
				// A hostage replaces the user only if its dialog is absent or finished and it is
				// strictly closer.
				if( hostageEnt != null )
				{
					if( hostageEnt.dialog == null || hostageEnt.dialog.isComplete )
					{
						if( _targetEnt == null )
						{
							_targetEnt = hostageEnt;
						}
						else if( MathUtil.DistanceSq_XZ(hostageEnt.position, position) < MathUtil.DistanceSq_XZ(_targetEnt.position, position) )
						{
							_targetEnt = hostageEnt;
						}
					}
				}

				if( _targetEnt != null )
				{
					isNewTarget = true;
					
					// Only a living hero triggers the grunt and the chase right away; a hostage
					// target starts FollowTarget on the next pass through the branch below.
					if( _targetEnt.hero != null && !_targetEnt.hero.isDead )
					{
						Game.sounds.PlaySFX( SFX.ZOMBIE_GRUNT );
						locomotion.SetDest( _targetEnt.position );
						locomotion.navMeshAgent.speed = _chaseSpeed;
						
						if( _followCoroutine == null )
						{
							_followCoroutine = StartCoroutine(FollowTarget());
						}
					}
				}
			}
			
			// A target found in this pass skips these drop checks until the next pass.
			if( _targetEnt != null && !isNewTarget )
			{
				// force drop if cannot reach target pos
				if( !locomotion.navMeshAgent.pathPending )
				{
					// Partial paths count as unreachable, so the target is dropped and the speed
					// returns to wandering.
					if( locomotion.navMeshAgent.pathStatus == NavMeshPathStatus.PathInvalid || locomotion.navMeshAgent.pathStatus == NavMeshPathStatus.PathPartial )
					{
						_targetEnt = null;
						locomotion.navMeshAgent.speed = _wanderSpeed;
						
						yield return null;
						continue;
					}
				}
				
				if( MathUtil.DistanceSq_XZ(position, _targetEnt.position) > (_lostSightRange * _lostSightRange) )
				{
					_targetEnt = null;
					locomotion.navMeshAgent.speed = _wanderSpeed;
				}
				else if( _followCoroutine == null )
				{
					_followCoroutine = StartCoroutine(FollowTarget());
				}
			}
			
			yield return null;
		}
	}

	protected IEnumerator FollowTarget()
	{
		while( _targetEnt != null && locomotion.navMeshAgent.enabled )
		{
			// Chasing stops any wandering.
			if( _wanderCoroutine != null )
			{
				StopCoroutine( _wanderCoroutine );
				_wanderCoroutine = null;
			}
			
			Entity thisTarget = _targetEnt;
			float bestDistSqToTarget = float.MaxValue;

			// For a hero, the nearest of the hero and its non-null followers becomes the
			// destination, and a dead hero ends the chase.
			if( _targetEnt != null && _targetEnt.hero != null )
			{
				if( _targetEnt.hero.isDead )
				{
					_targetEnt = null;
					break;
				}

				bestDistSqToTarget = MathUtil.DistanceSq_XZ(_targetEnt.position, position);

				foreach( Entity follower in _targetEnt.followers )
				{
					if( follower != null )
					{
						float thisDistSq = MathUtil.DistanceSq_XZ(follower.position, position);

						if( thisDistSq < bestDistSqToTarget )
						{
							bestDistSqToTarget = thisDistSq;
							thisTarget = follower;
						}
					}
				}
			}

			if( thisTarget == null )
			{
				break;
			}
			
			locomotion.SetDest( thisTarget.position );

			DebugDraw.DrawLine(thisTarget.position, position, Color.green, _chaseUpdateTime);

			if( _chaseUpdateTime > 0f )
			{
				yield return new WaitForSeconds(_chaseUpdateTime);
			}
			else
			{
				yield return null;
			}
		}

		// Runs whenever the loop ends, including after a break, so FollowTarget can be started
		// again and wandering resumes.
		_followCoroutine = null;
		_wanderCoroutine = StartCoroutine(DoWander(2f, 4.5f));
	}

	/// <summary>
	/// Sums XZ segment lengths from the current position through every corner: corners at (3,0,4)
	/// and (3,0,10) from the origin give 5 + 6 = 11. Returns false while the path is still pending
	/// and leaves pathLength unchanged.
	/// </summary>
	protected bool GetPathLength(ref float pathLength)
	{
		if( !locomotion.navMeshAgent.pathPending )
		{
			pathLength = 0f;
			Vector3 prevPoint = position;
			
			foreach( Vector3 corner in locomotion.navMeshAgent.path.corners )
			{
				pathLength += MathUtil.Distance_XZ(prevPoint, corner);
				prevPoint = corner;
			}
			
			return true;
		}
		
		return false;
	}
	
	public bool automaticallyUpdateTarget
	{
		get
		{
			return entity.spawnGate != null && entity.spawnGate._automaticallyUpdateTargets;
		}
	}
	
	public Entity targetEnt
	{
		get
		{
			return _targetEnt;
		}
	}
}
