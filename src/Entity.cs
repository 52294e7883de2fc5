using UnityEngine;
using System.Collections.Generic;

/*
 * A thing in the level made of modules. The modules fill the slots below when they register.
 */
public class Entity : MonoBehaviour
{
	public AiManager ai{ get; set; }
	public Locomotion locomotion{ get; set; }
	public Hero hero{ get; set; }
	public Zombie zombie{ get; set; }
	public Hostage hostage{ get; set; }
	public Explosive explosive{ get; set; }
	public Chopper chopper{ get; set; }
	public Tank tank{ get; set; }
	public Car car{ get; set; }
	public Health health{ get; set; }
	public HealthDamager healthDamager{ get; set; }
	public Dialog dialog{ get; set; }

	public SpawnGate spawnGate{ get; set; }
	public Dialog activeDialogPartner{ get; set; }
	public List<Entity> followers{ get; protected set; }
	public List<InteractionBase> interactions{ get; protected set; }
	public Vector3 startPos{ get; protected set; }

	protected void Awake()
	{
		followers = new List<Entity>();
		interactions = new List<InteractionBase>();
		startPos = transform.position;

		// Modules of a nested entity are left to that entity.
		foreach( Module module in GetComponentsInChildren<Module>( true ) )
		{
			if( module.entity == this )
			{
				module.Register();
			}
		}

		// After the modules, so the manager sees the AI type.
		Game.entities.AddEntity( this );
	}

	protected void OnDestroy()
	{
		if( Game.game != null )
		{
			Game.entities.RemoveEntity( this );
		}

		if( spawnGate != null )
		{
			spawnGate.OnChildDestroyed( gameObject );
		}
	}

	public Vector3 position{ get{ return transform.position; } }
	public Rigidbody rigidbody{ get{ return GetComponent<Rigidbody>(); } }
}
