using UnityEngine;
using System.Collections;

/*
 * Used for a simple entity, just wanders around the level and has
 * very simple interactions with other entities.
 */
public class BaseAI : Module 
{
	protected Coroutine _wanderCoroutine;
	protected int _aiLoadIdx = -1;

	public float _waveRange = 5f;

	public override void Register()
	{
		base.Register();
	}

	public virtual void OnEnter()
	{
		entity.locomotion.SetActionState( ActionState.NONE, true );

		//Small delay to give everything a chance to settle in. Needed for e.g. the driving game.
		_wanderCoroutine = StartCoroutine( DoWander( 0.5f, 1f ) ); 
	}

	public virtual void OnExit(){}

	public virtual void Update(){}

	public virtual void OnArriveAtDest( Vector3 dest )
	{
		if( _wanderCoroutine != null )
		{
			StopCoroutine( _wanderCoroutine );
		}

		if( Game.gameplay is Gameplay_Driving )
		{
			_wanderCoroutine = StartCoroutine( DoWander( 0.25f, 0.7f ) );
		}
		else
		{
			_wanderCoroutine = StartCoroutine( DoWander( 1.5f, 5f ) ); 
		}
	}

	public void StartWandering()
	{
		entity.ai.SetAI<BaseAI>();
	}

	//Simple wander function, calculates a random destination every few seconds.
	protected IEnumerator DoWander( float delayMin = 0f, float delayMax = 3f )
	{
		//It is easy for entities to run into each other when navigating, stop for a tick to clear the 
		//pathStatus and allow us to get accurate feedback (such as PathStatus.FAILED) on where we are
		//allowed to go.
		entity.locomotion.Stop( true );
		yield return new WaitForSeconds( Random.Range( delayMin, delayMax ) );

		PickRandomDest( 1f, 10f );
		// SetDest may compute the path asynchronously, so the status is only valid once
		// pathPending clears.
		while( _entity.locomotion.navMeshAgent.pathPending )
		{
			yield return null;
		}
		if( _entity.locomotion.navMeshAgent.pathStatus != NavMeshPathStatus.PathComplete )
		{
			//We can't reach our current dest for some reason, just pick anything within range.
			PickRandomDest( 1f, 10f, false );
		}
	}

	/*
	 * Pick a destination within range, returns the chosen dest. Tries a limited
	 * number of random dests until it finds a valid one.
	 * 
	 * trySpawnGate: Try to pick a random spawn area if one is available.
	 */
	protected Vector3 PickRandomDest( float minRange, float maxRange, bool trySpawnGate = true )
	{
		bool found = false;
		Vector3 dest = position;
		int count = 10;

		//Try to use the spawnGate, but ensure we pick a possible position
		if( trySpawnGate && _entity.spawnGate != null )
		{
			// Up to 11 tries, since count runs from 10 down to 0 inclusive.
			while( found == false && count >= 0 )
			{
				dest = entity.spawnGate.transform.position + MathUtil.RotatedVector( Vector3.forward * Random.Range( 0f, entity.spawnGate._radius ), Random.Range( 0f, 360f ), Vector3.up );
				found = entity.locomotion.SetDest( dest, 0.09f );
				if( found )
				{
					return dest;
				}
				count--;
			}
		}

		count = 10;
		if( entity.locomotion.navMeshAgent != null && entity.locomotion.navMeshAgent.enabled )
		{
			while( found == false && count >= 0 )
			{
				// Falls back to points around the current position; if none succeed the last tried
				// point is still returned.
				dest = position + MathUtil.RotatedVector( Vector3.forward * Random.Range( minRange, maxRange ), Random.Range( 0f, 360f ), Vector3.up );
				found = entity.locomotion.SetDest( dest, 0.09f );
				count--;
			}
		}

		return dest;
	}

	protected Vector3 PickRandomDestAroundPos( float minRange, float maxRange, Vector3 origin )
	{
		bool found = false;
		Vector3 dest = origin;
		int count = 10;

		if( entity.locomotion.navMeshAgent != null && entity.locomotion.navMeshAgent.enabled )
		{
			while( found == false && count >= 0 )
			{
				dest = origin + MathUtil.RotatedVector( Vector3.forward * Random.Range( minRange, maxRange ), Random.Range( 0f, 360f ), Vector3.up );
				found = entity.locomotion.SetDest( dest, 0.09f );
				count--;
			}
		}

		return dest;
	}

	public Locomotion locomotion{ get{ return entity.locomotion; } }
}
