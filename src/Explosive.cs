/*
 * Kills every entity with a Locomotion within _radius on the XZ plane, shakes the camera, spawns a
 * shockwave sized to the radius, then destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * Blows up when shot: every moving entity within the radius dies.
 */
public class Explosive : InteractionBase
{
	public float _radius = 4f;
	public GameObject _shockwavePrefab;

	public override void Register()
	{
		base.Register();
		entity.explosive = this;
	}

	public override void Execute( Entity user )
	{
		foreach( Entity ent in new List<Entity>( Game.entities.entities ) )
		{
			// Squared XZ distance is checked against the squared radius: with radius 4, an entity
			// 3 off on both axes gives 18 > 16 and survives.
			if( ent.locomotion != null && MathUtil.DistanceSq_XZ( position, ent.position ) <= _radius * _radius )
			{
				ent.locomotion.Die( true );
			}
		}

		Game.cam.Shake( 0.4f, 0.75f );

		if( _shockwavePrefab != null )
		{
			GameObject shockwave = Instantiate( _shockwavePrefab, position, Quaternion.identity ) as GameObject;
			shockwave.GetComponent<Shockwave>().Init( _radius );
		}

		Destroy( entity.gameObject );
	}
}
