/*
 * Spawns prefab instances at random open spots within _radius and hands tuning ranges to the AIs
 * they carry. Activate starts it and destroys the gate when it has no prefabs. Each batch fills up
 * to _maxActiveChildren live children without passing _maxChildren in total. When OnChildDestroyed
 * reports a loss, TryToSpawn waits a random respawn delay and retries every frame until a child
 * appears, and _tryingToSpawn keeps only one such loop running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpawnGate : MonoBehaviour
{
	public bool _delayActivateSpawnWhenVisible;
	protected int _numSpawned = 0;
	protected Bounds _bounds;

	public int _maxChildren = 1;
	public int _maxActiveChildren = 1;

	public float _radius = 3f;

	public float _spawnChance = 1f;

	public List<GameObject> _prefabs = new List<GameObject>();

	public bool _activateOnStart = true;

	/// <summary>
	/// Each Vector2 here is a min-max pair: x is the lower and y the upper bound passed to
	/// Random.Range.
	/// </summary>
	public Vector2 _respawnDelay = new Vector2( 0.1f, 10f );

	public Vector2 _noticeRange = new Vector2( 9f, 12f ); //For enemies, find the player when in range
	public Vector2 _lostSightRange = new Vector2( 18f, 22f ); //For enemies, the player gets away when out of range.

	public Vector2 _wanderSpeed = new Vector2( 0.8f, 1.2f );
	public Vector2 _chaseSpeed = new Vector2( 2f, 3.3f );
	public Vector2 _acceleration = new Vector2( 1f, 2f );
	public Vector2 _chaseUpdateTime = new Vector2( 0.09f, 0.12f ); //Enemies (and hostages) re-calculate a new path at this rate.

	public bool _automaticallyUpdateTargets = true;

	protected bool _tryingToSpawn = false;
	protected List<GameObject> _children = new List<GameObject>();

	protected void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere( transform.position, 0.5f );
		Gizmos.DrawWireSphere( transform.position, _radius );
	}

	protected void OnDrawGizmosSelected()
	{
		if( !gameObject.activeInHierarchy )
		{
			Gizmos.color = Color.grey;
			Gizmos.DrawSphere( transform.position, 0.5f );
			Gizmos.DrawWireSphere( transform.position, _radius );
		}
	}

	protected void Start()
	{
		if( _activateOnStart )
		{
			Activate();
		}
	}

	public void Activate()
	{
		if( _prefabs.Count == 0 )
		{
			Object.Destroy (gameObject);
			return;
		}

		_bounds = new Bounds( transform.position, new Vector3( _radius, 1f, _radius ) );
		if( _delayActivateSpawnWhenVisible )
		{
			StartCoroutine( TryToSpawn() );
		}
		else
		{
			SpawnChildren();
		}
	}

	protected int SpawnChildren()
	{
		int numSpawnedThisTime = 0;
		int num = _maxActiveChildren - _children.Count;
		// With 3 active allowed, 1 alive, 10 total allowed and 9 already spawned, 3 - 1 = 2 is cut
		// to 10 - 9 = 1.
		num = Mathf.Min( num, _maxChildren - _numSpawned );

		for( int i = 0; i < num; i++ )
		{
			if( Random.Range( 0f, 1f ) <= _spawnChance )
			{
				Vector2 v = Random.insideUnitCircle * _radius;
				Vector3 pos = transform.position + new Vector3( v.x, 0, v.y );

				int count = 0;
				bool safeSpot = false;
				while( count < 20 && !safeSpot )
				{
					// Layer mask 1 tests only the Default layer, with a sphere of radius 0.49
					// centred half a unit up.
					safeSpot = !Physics.CheckSphere( pos + Vector3.up * 0.5f, 0.49f, 1 );
					if( !safeSpot )
					{
						v = Random.insideUnitCircle * _radius;
						pos = transform.position + new Vector3( v.x, 0, v.y );
						count++;
					}
				}

				if( !safeSpot )
				{
					// After 20 blocked tries, it falls back to the gate's centre, even if that
					// spot is blocked too.
					pos = transform.position;
				}

				// While nothing has spawned yet and spawning is not delayed, a spot on camera is
				// allowed; otherwise that slot is skipped, and the loop moves on without retrying
				// it.
				if( (_delayActivateSpawnWhenVisible || _numSpawned > 0) && Game.IsPosOnCamera( pos ) )
				{
					continue;
				}

				GameObject child = Instantiate( _prefabs[ Random.Range( 0, _prefabs.Count ) ], pos, Quaternion.identity ) as GameObject;
				if( Game.gameplay != null && Game.gameplay.spawnRoot != null )
				{
					child.transform.parent = Game.gameplay.spawnRoot.transform;
				}
				_children.Add( child );
				_numSpawned++;
				numSpawnedThisTime++;

				Entity childEnt = child.GetComponent<Entity>();
				if( childEnt != null )
				{
					childEnt.spawnGate = this;
				}
			}
		}
		return numSpawnedThisTime;
	}

	public void OnChildDestroyed( GameObject child )
	{
		_children.Remove( child );

		// Respawning stops once _maxChildren have been made in total, and an inactive gate starts
		// no coroutine.
		if( _numSpawned < _maxChildren && gameObject.activeInHierarchy )
		{
			StartCoroutine( TryToSpawn() );
		}
	}

	protected IEnumerator TryToSpawn()
	{
		if( _tryingToSpawn )
		{
			yield break;
		}
		_tryingToSpawn = true;

		yield return new WaitForSeconds( Random.Range( _respawnDelay.x, _respawnDelay.y ) );

		int numSpawnedThisTime = 0;
		// SpawnChildren returns 0 when every slot was on camera or lost the _spawnChance roll, so
		// this retries each frame until at least one child is made.
		while( numSpawnedThisTime < 1 )
		{
			numSpawnedThisTime = SpawnChildren();
			yield return null;
		}

		_tryingToSpawn = false;
	}

	public void InitVillainSettings( VillainAI villain )
	{
		villain._noticeRange = Random.Range( _noticeRange.x, _noticeRange.y );
		villain._lostSightRange = Random.Range( _lostSightRange.x, _lostSightRange.y );
		villain._wanderSpeed = Random.Range( _wanderSpeed.x, _wanderSpeed.y );
		villain._chaseSpeed = Random.Range( _chaseSpeed.x, _chaseSpeed.y );
		villain._acceleration = Random.Range( _acceleration.x, _acceleration.y );
		villain._chaseUpdateTime = Random.Range( _chaseUpdateTime.x, _chaseUpdateTime.y );
	}

	public void InitHostagSettings( HostageAI hostage )
	{
		hostage._noticeRange = Random.Range( _noticeRange.x, _noticeRange.y );
		hostage._lostSightRange = Random.Range( _lostSightRange.x, _lostSightRange.y );
		hostage._wanderSpeed = Random.Range( _wanderSpeed.x, _wanderSpeed.y );
		hostage._chaseSpeed = Random.Range( _chaseSpeed.x, _chaseSpeed.y );
		hostage._acceleration = Random.Range( _acceleration.x, _acceleration.y );
		hostage._chaseUpdateTime = Random.Range( _chaseUpdateTime.x, _chaseUpdateTime.y );
	}

	/// <summary>
	/// Counts against the lifetime _maxChildren cap, not against the live children.
	/// </summary>
	public int numUnspawned{ get{ return _maxChildren - _numSpawned; } }

	public List<GameObject> children { get { return _children; } }
}
