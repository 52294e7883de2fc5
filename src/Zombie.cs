using UnityEngine;

/*
 * Kills a living hero without a Health module, or a hostage, that comes within reach.
 */
public class Zombie : Module
{
	public Transform _head;
	public float _reach = 1f;

	public override void Register()
	{
		entity.zombie = this;
	}

	protected void Update()
	{
		if( entity.locomotion.isDead )
		{
			return;
		}

		foreach( Entity ent in Game.entities.entities )
		{
			if( ent.locomotion != null && !ent.locomotion.isDead && ( ( ent.hero != null && ent.health == null ) || ent.hostage != null )
				&& MathUtil.DistanceSq_XZ( position, ent.position ) <= _reach * _reach )
			{
				isKiller = true;
				ent.locomotion.Die( false );
				return;
			}
		}
	}

	public bool isKiller{ get; protected set; }
}
