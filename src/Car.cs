/*
 * Implements the controls, physics, sounds, effects and damage of a drivable car. At start it adds
 * two AudioSources to the shared sound object, hides the skid markers and effects, and subscribes
 * OnDie to the entity's health. Each physics step cuts sideways velocity, lays or releases skid
 * marks, then pushes the car forward or away from what it touches, and turns the front tires and
 * steering wheel by the yaw rate. OnCollisionStay fills a contact list that the next FixedUpdate
 * reads and then clears. Update sets engine pitch from the speed that FixedUpdate stores.
 */
using UnityEngine;
using System.Collections.Generic;

public class Car : Module
{
	public enum eTire
	{
		FRONT_L,
		FRONT_R,
		BACK_L,
		BACK_R,
	}
	
	public float _rotateForce = 19f;
	public float _accelRate = 500f;
	public float _maxSpeed = 19f;
	public float _lateralFrictionScale = 0.95f; // lower for more skid, less turning ability
	public AudioClip _engineLoopClip;
	public AudioClip _engineShutdown;
	public Vector2 _engineLoopPitchRange = new Vector2(1f, 3f);
	public List<AudioClip> _tireScreechClips = new List<AudioClip>();
	public float _tireScreechTriggerAmt = 0.5f;
	public float _tireScreechVolume = 0.5f;
	public List<AudioClip> _crashSfx = new List<AudioClip>();
	public List<AudioClip> _killSfx = new List<AudioClip>();
	public Transform _steeringWheelCenter;
	/// <summary>
	/// FixedUpdate writes entries 0 and 1 (FRONT_L, FRONT_R), so the list needs at least two tires
	/// in eTire order.
	/// </summary>
	public List<Transform> _tires = new List<Transform>();
	/// <summary>
	/// Indexed by eTire. FixedUpdate reads entries 2 and 3, and a marker's active state records
	/// whether a skid already trails that tire.
	/// </summary>
	public List<Transform> _skidPos = new List<Transform>();
	public GameObject _skidPrefab;
	public Vector3 _tireRotation = new Vector3(0f, 0f, 20f);
	public Vector2 _damageRange = new Vector2(0f, 0.15f);
	public GameObject _wreckFx;
	public GameObject _crashFx;
	public GameObject _exhaustFx; // after 50% health, show this perpetually

	protected float _speed;
	protected List<GameObject> _activeSkids = new List<GameObject>();
	protected Vector3 _lastPos = Vector3.zero;
	protected AudioSource _engineLoopSource;
	protected AudioSource _tireScreechSource;
	protected float _tireScreechTimeout;
	/// <summary>
	/// Unity sends collision messages after the physics step that follows FixedUpdate, so this list
	/// holds the previous step's contacts when FixedUpdate reads it.
	/// </summary>
	protected List<Collision> _activeCollisions = new List<Collision>();
	protected bool _isDead;
	protected Vector3 _steeringWheelLocalEulers = Vector3.zero;

	public override void Register()
	{
		entity.car = this;
	}

	protected override void CustomStart()
	{
		// These sources live on another object and are not destroyed with the car, which is why
		// OnDestroy removes them.
		_engineLoopSource = Game.sounds.gameObject.AddComponent<AudioSource>();
		_engineLoopSource.clip = _engineLoopClip;
		_engineLoopSource.loop = true;
		_engineLoopSource.Play();
		
		_tireScreechSource = Game.sounds.gameObject.AddComponent<AudioSource>();
		
		// Hidden markers tell FixedUpdate that no tire has a skid yet.
		foreach( Transform skidPos in _skidPos )
		{
			skidPos.gameObject.SetActive( false );
		}
		
		if( entity.health != null )
		{
			entity.health.OnDie += OnDie;
			entity.health.UpdateProgressBar(Game.hud.inGameHUD._damageHud, true);
		}
		
		if( _crashFx != null )
		{
			_crashFx.SetActive( false );
		}

		if( _wreckFx != null )
		{
			_wreckFx.SetActive( false );
		}

		if( _exhaustFx != null )
		{
			_exhaustFx.SetActive( false );
		}

		if( _steeringWheelCenter != null )
		{
			_steeringWheelLocalEulers = _steeringWheelCenter.localEulerAngles;
		}

		_lastPos = entity.position;
	}
	
	public void Rotate( float dir )
	{
		if( _isDead )
			return;

		entity.rigidbody.AddTorque( Vector3.up * dir * _rotateForce * Time.deltaTime, ForceMode.Acceleration );
	}

	protected void FixedUpdate()
	{
		// Scaling only the local x keeps forward speed, so a 2 m/s slide falls to 1.9 after one
		// step at 0.95.
		Vector3 relativeVel = entity.transform.InverseTransformDirection( entity.rigidbody.velocity );
		relativeVel.x *= _lateralFrictionScale;
		
		entity.rigidbody.velocity = entity.transform.TransformDirection( relativeVel );
		
		// tire screeches
		if( Mathf.Abs(relativeVel.x) > _tireScreechTriggerAmt )
		{
			// screech
			if( _tireScreechTimeout <= 0f )
			{
				AudioClip tireScreechClip = _tireScreechClips[ Random.Range(0, _tireScreechClips.Count) ];
				_tireScreechSource.PlayOneShot( tireScreechClip );
				// Update counts this down, so a new screech waits until the current clip has
				// finished.
				_tireScreechTimeout = tireScreechClip.length;
				_tireScreechSource.pitch = Random.Range(0.6f, 1.4f);
				_tireScreechSource.volume = _tireScreechVolume;
			}
			
			// skids
			for( int i=(int)eTire.BACK_L; i<=(int)eTire.BACK_R; i++ )
			{
				// Only the back tires get skids, and each gets one skid while its marker stays
				// active.
				if( _skidPos[i] != null && !_skidPos[i].gameObject.activeInHierarchy )
				{
					Transform skidPos = _skidPos[i];
					
					skidPos.gameObject.SetActive( true );
					
					GameObject tireSkid = Instantiate( _skidPrefab, skidPos.position, skidPos.rotation ) as GameObject;
					tireSkid.transform.parent = skidPos;
				
					_activeSkids.Add( tireSkid );
				}
			}
		}
		// kill tire skids
		else
		{
			// Each skid is unparented so it stays in the world, its marker is hidden so a new skid
			// can attach, and it is handed a DestroyInSecs with a 3 second delay.
			foreach( GameObject activeSkid in _activeSkids )
			{
				Transform markerBone = activeSkid.transform.parent;
				activeSkid.transform.parent = null;
				markerBone.gameObject.SetActive( false );
				DestroyInSecs destroyInSec = activeSkid.AddComponent<DestroyInSecs>();
				destroyInSec.delay = 3f;
			}
			
			_activeSkids.Clear();
		}
		
		// Local z speed, which is negative when reversing, so reversing never blocks acceleration.
		_speed = relativeVel.z;

		// only apply accel force if not hitting any object
		if( _speed < _maxSpeed && !_isDead )
		{
			if( _activeCollisions.Count == 0 )
			{
				// Scaling by mass makes the push independent of mass: at 500 and a 0.02 s step,
				// velocity rises by 0.2 m/s per step.
				entity.rigidbody.AddForce( entity.transform.forward * _accelRate * Time.deltaTime * entity.rigidbody.mass );
			}
			else
			{
				// While touching anything, each contact's first normal pushes the car away with an
				// impulse of 10 instead of driving forward.
				foreach( Collision c in _activeCollisions )
				{
					if( c.contacts.Length > 0 )
					{
						entity.rigidbody.AddForceAtPosition( c.contacts[0].normal * 10f, c.contacts[0].point, ForceMode.Impulse );
					}
				}
			}
		}
		
		float angVel = entity.rigidbody.angularVelocity.y;
		// Only the front tires turn with the yaw rate.
		_tires[(int)eTire.FRONT_L].localEulerAngles = _tireRotation * angVel;
		_tires[(int)eTire.FRONT_R].localEulerAngles = _tireRotation * angVel;
		
		if( _steeringWheelCenter != null )
		{
			// The same 0.5 rad/s yaw rolls the wheel 7.5 degrees from its starting angles.
			_steeringWheelCenter.localEulerAngles = _steeringWheelLocalEulers - (Vector3.forward * angVel * 15f);
		}

		// Clearing here means only contacts reported after this step are read next time.
		_activeCollisions.Clear();
	}
	
	protected void Update()
	{
		_engineLoopSource.pitch = MathUtil.LerpBetween( _engineLoopPitchRange.x, _engineLoopPitchRange.y, 0f, _maxSpeed, _speed );
		// Mutes the engine whenever time is slowed to half or less, for example at a timeScale of
		// 0.
		_engineLoopSource.volume = Time.timeScale > 0.5f ? 1f : 0f;
		
		if( _tireScreechTimeout > 0f )
		{
			_tireScreechTimeout = Mathf.MoveTowards( _tireScreechTimeout, 0f, Time.deltaTime );
		}
	}

	protected void OnDestroy()
	{
		if( _engineLoopSource != null )
		{
			Destroy( _engineLoopSource );
			_engineLoopSource = null;
		}
		
		if( _tireScreechSource != null )
		{
			Destroy( _tireScreechSource );
			_tireScreechSource = null;
		}
	}

	protected void OnCollisionStay( Collision collision )
	{
		_activeCollisions.Add( collision );
	}
	protected void OnCollisionEnter( Collision collision )
	{
		Entity otherEnt = EntUtils.GetParentEntity( collision.gameObject );
		
		if( otherEnt != null )
		{
			if( otherEnt.healthDamager != null )
			{
				// Entities that deal damage hurt the car by their own amount, without crash sounds
				// or effects.
				entity.health.ApplyDamage( otherEnt.healthDamager.GetDamageAmt(entity) );
				entity.health.UpdateProgressBar(Game.hud.inGameHUD._damageHud, true);
			}
			else if( otherEnt.locomotion != null )
			{
				// Anything that can move and deals no damage is killed by the car instead of
				// hurting it.
				otherEnt.locomotion.Die(true);

				Game.sounds.PlayRandomClip(_killSfx, 2f);
			}
		}
		else
		{
			Game.sounds.PlayRandomClip(_crashSfx);

			float speed = collision.relativeVelocity.magnitude;
			// Damage grows with impact speed, passing the 0 to _maxSpeed range and _damageRange to
			// MathUtil.LerpBetween.
			float damage = MathUtil.LerpBetween(_damageRange.x, _damageRange.y, 0f, _maxSpeed, speed);
			entity.health.ApplyDamage(damage);
			entity.health.UpdateProgressBar(Game.hud.inGameHUD._damageHud, true);
			
			// check for exhaust fx
			if( entity.health._currentHealth < (entity.health._initialHealth * 0.5f) && _exhaustFx != null )
			{
				_exhaustFx.SetActive( true );

				ParticleSystem[] particles = _exhaustFx.GetComponentsInChildren<ParticleSystem>();
				foreach( ParticleSystem particle in particles )
				{
					particle.Stop();
					particle.Clear();
					particle.Play();
				}
			}
			
			// spawn crash fx
			if( _crashFx != null )
			{
				_crashFx.SetActive( true );
				// Detaching lets the effect stay at the impact point while the car moves on.
				_crashFx.transform.parent = null;
				_crashFx.transform.position = collision.contacts[0].point;
				
				ParticleSystem[] crashParticle = _crashFx.GetComponentsInChildren<ParticleSystem>();
				foreach( ParticleSystem particle in crashParticle )
				{
					particle.Stop();
					particle.Clear();
					particle.Play();
				}
			}
		}
	}

	protected void OnDie()
	{
		// Only the player's car sets _isDead, which stops Rotate and FixedUpdate's acceleration,
		// fails the mission and plays the wreck effects.
		if( Game.gameplay._mainEntity == entity )
		{
			_isDead = true;
			Game.gameplay.OnMissionFailed();
		
			if( _wreckFx != null )
			{
				_wreckFx.SetActive( true );
				
				ParticleSystem[] wreckParticles = _wreckFx.GetComponentsInChildren<ParticleSystem>();
				foreach( ParticleSystem particle in wreckParticles )
				{
					particle.Stop();
					particle.Clear();
					particle.Play();
				}
			}

			if( _engineShutdown != null )
			{
				Game.sounds.PlayClip( _engineShutdown );
			}
		}
	}
}
