using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * One stretch of the endless level: obstacles and idle zombies at random free spots of its area,
 * woken when the layout becomes the current one, with its Gate at the far end.
 */
public class ZombieLayout : MonoBehaviour
{
	public List<GameObject> _obstaclePrefabs = new List<GameObject>();
	public List<GameObject> _zombiePrefabs = new List<GameObject>();
	public Vector3 _areaSize = new Vector3( 10f, 0f, 16f );
	public int _numObstacles = 3;
	public int _baseZombies = 2;
	public int _zombiesPerLevel = 1;

	protected List<GameObject> _placed = new List<GameObject>();
	protected List<Entity> _zombies = new List<Entity>();

	public void GenerateObstaclesAndZombies( int level )
	{
		for( int i = 0; i < _numObstacles; i++ )
		{
			Place( _obstaclePrefabs );
		}

		for( int i = 0; i < _baseZombies + (level * _zombiesPerLevel); i++ )
		{
			GameObject obj = Place( _zombiePrefabs );
			if( obj != null )
			{
				// Idle until BecomeActive: the AI does not start while its manager is disabled.
				Entity zombie = obj.GetComponent<Entity>();
				zombie.ai.enabled = false;
				_zombies.Add( zombie );
			}
		}
	}

	protected GameObject Place( List<GameObject> prefabs )
	{
		if( prefabs.Count == 0 )
			return null;

		int mask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Zombie"));
		Vector3 pos = transform.position;

		// Up to 20 tries for a spot clear of obstacles and zombies; the last try is kept anyway.
		for( int i = 0; i < 20; i++ )
		{
			pos = transform.position + new Vector3( Random.Range( -0.5f, 0.5f ) * _areaSize.x, 0f, Random.Range( -0.5f, 0.5f ) * _areaSize.z );
			if( !Physics.CheckSphere( pos + Vector3.up, 0.8f, mask ) )
				break;
		}

		GameObject obj = (GameObject)Instantiate( prefabs[Random.Range( 0, prefabs.Count )], pos, Quaternion.Euler( 0f, Random.Range( 0f, 360f ), 0f ) );
		obj.transform.parent = transform;
		_placed.Add( obj );
		return obj;
	}

	public void BecomeActive()
	{
		StartCoroutine( DoBecomeActive() );
	}

	protected IEnumerator DoBecomeActive()
	{
		List<Entity> zombies = activeZombies;
		foreach( Entity zombie in zombies )
		{
			zombie.ai.enabled = true;
		}

		// The AI managers start their VillainAI on the next frame; without a spawn gate it must be told to look for targets.
		yield return null;

		foreach( Entity zombie in zombies )
		{
			VillainAI villain = zombie != null ? zombie.ai.currentAI as VillainAI : null;
			if( villain != null )
			{
				villain.StartUpdateTarget();
			}
		}

		// During a transition the hero's agent is off until the layouts have swapped.
		Entity hero = Game.gameplay._mainEntity;
		while( !hero.locomotion.navMeshAgent.enabled )
		{
			yield return null;
		}

		hero.locomotion.SetDest( GetComponentInChildren<Gate>( true ).transform.position, 0.09f, -1, -1, true );
	}

	public void DestroyObstaclesAndZombies()
	{
		foreach( GameObject obj in _placed )
		{
			if( obj != null )
			{
				Destroy( obj );
			}
		}

		_placed.Clear();
		_zombies.Clear();
	}

	public List<Entity> activeZombies
	{
		get
		{
			_zombies.RemoveAll( z => z == null || z.locomotion.isDead );
			return new List<Entity>( _zombies );
		}
	}
}
