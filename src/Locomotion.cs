using UnityEngine;

/*
 * Moves the entity with the NavMeshAgent on its object and keeps its action (animation) state.
 */
public class Locomotion : Module
{
	protected NavMeshAgent _navMeshAgent;
	protected Animator _animator;
	protected Vector3 _dest = MathUtil.INVALID_VECTOR3;
	protected float _arriveDist;
	protected bool _isDestLocked;
	protected bool _isDead;
	protected ActionState _actionState = ActionState.NONE;

	public VillainAI villainAI{ get; set; }

	public override void Register()
	{
		entity.locomotion = this;
		_navMeshAgent = entity.GetComponent<NavMeshAgent>();
		_animator = entity.GetComponentInChildren<Animator>();
	}

	protected void Update()
	{
		if( !MathUtil.IsValidVector3( _dest ) )
		{
			return;
		}

		// A disabled agent drops its path.
		if( !_navMeshAgent.enabled )
		{
			_dest = MathUtil.INVALID_VECTOR3;
			_isDestLocked = false;
		}
		else if( MathUtil.DistanceSq_XZ( position, _dest ) <= _arriveDist * _arriveDist )
		{
			Vector3 dest = _dest;
			Stop();
			if( entity.ai != null && entity.ai.currentAI != null )
			{
				entity.ai.currentAI.OnArriveAtDest( dest );
			}
		}
	}

	// Returns whether a path was found. A locked destination holds until it is reached.
	public bool SetDest( Vector3 dest, float arriveDist = 0.3f, float speed = -1f, float acceleration = -1f, bool lockDest = false )
	{
		if( _isDead || !_navMeshAgent.enabled || ( _isDestLocked && !lockDest ) )
		{
			return false;
		}

		if( speed >= 0f )
		{
			_navMeshAgent.speed = speed;
		}
		if( acceleration >= 0f )
		{
			_navMeshAgent.acceleration = acceleration;
		}

		_navMeshAgent.Resume();
		if( !_navMeshAgent.SetDestination( dest ) )
		{
			return false;
		}

		_dest = dest;
		_arriveDist = arriveDist;
		_isDestLocked = lockDest;
		return true;
	}

	public void Stop( bool clearPath = false )
	{
		_dest = MathUtil.INVALID_VECTOR3;
		_isDestLocked = false;
		if( _navMeshAgent.enabled )
		{
			_navMeshAgent.Stop();
		}
	}

	// The animation's speed; the agent's own speed is set through SetDest.
	public void SetSpeed( float speed )
	{
		if( _animator != null )
		{
			_animator.SetFloat( "Speed", speed );
		}
	}

	// True when within dist of the destination, or when there is none left (reached or stopped).
	public bool IsNearDest( float dist )
	{
		return !MathUtil.IsValidVector3( _dest ) || MathUtil.DistanceSq_XZ( position, _dest ) <= dist * dist;
	}

	public void RotateTowards( Vector3 direction, float speed )
	{
		direction.y = 0f;
		Vector3 newDir = Vector3.RotateTowards( entity.transform.forward, direction, speed * Mathf.PI * Time.deltaTime, 0f );
		entity.transform.LookAt( entity.transform.position + newDir );
	}

	public void SetActionState( ActionState state, bool force = false )
	{
		if( state != _actionState || force )
		{
			_actionState = state;
			if( _animator != null )
			{
				_animator.SetInteger( "ActionState", (int)state );
				_animator.SetTrigger( "ActionSwitch" );
			}
		}
	}

	public ActionState GetActionState()
	{
		return _actionState;
	}

	// isRunOver: true when run over or blown up, false when shot or caught.
	public void Die( bool isRunOver )
	{
		if( _isDead )
		{
			return;
		}
		_isDead = true;

		Stop( true );
		if( entity.ai != null )
		{
			entity.ai.StopAI();
		}
		_navMeshAgent.enabled = false;
		SetActionState( ActionState.DIE, true );

		if( entity.zombie != null )
		{
			Game.stats.AddToPendingInventory( InventoryType.KILLS, 1 );
			entity.GetComponent<Collider>().enabled = false;
			Destroy( entity.gameObject, 1f );
		}

		if( entity.hero != null )
		{
			entity.hero.isDead = true;
			Game.gameplay.OnHeroDied( entity.hero );
		}

		if( entity.hostage != null )
		{
			Game.gameplay.OnMissionFailed();
		}
	}

	public NavMeshAgent navMeshAgent{ get{ return _navMeshAgent; } }
	public bool isDestLocked{ get{ return _isDestLocked; } }
	public bool isDead{ get{ return _isDead; } }
}
