/*
 * Lifts the entity straight up to _flyHeight over _takeOffTime in a coroutine, then each frame
 * flies it toward desiredPos kept at that height and burns fuel, which also drives the HUD damage
 * meter. Update does nothing until TakeOff's coroutine finishes, and it stops for good once fuel
 * is empty, so the mission fails from here a single time. Each shot spends one pending AMMO.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Flying main entity: takes off, flies toward desiredPos at its flying height while fuel lasts and
/// shoots tapped zombies from above.
/// </summary>
public class Chopper : Module
{
	public float _flyHeight = 6f;
	public float _takeOffTime = 2f;
	public float _speed = 8f;
	public float _fuelSeconds = 60f;

	protected bool _isFlying;
	/// <summary>
	/// A fraction from 1 to 0, not seconds: with _fuelSeconds 60, each second of flight takes 1/60,
	/// so a full tank lasts 60 s.
	/// </summary>
	protected float _fuel = 1f;
	protected Vector3 _desiredPos = MathUtil.INVALID_VECTOR3;

	public override void Register()
	{
		entity.chopper = this;
	}

	public void TakeOff()
	{
		StartCoroutine( DoTakeOff() );
	}

	protected IEnumerator DoTakeOff()
	{
		Vector3 start = entity.transform.position;
		Vector3 end = new Vector3( start.x, _flyHeight, start.z );

		for( float t = 0f; t < _takeOffTime; t += Time.deltaTime )
		{
			entity.transform.position = Vector3.Lerp( start, end, t / _takeOffTime );
			yield return null;
		}

		// The loop ends before t reaches _takeOffTime, so its last step lands short of the top;
		// this snaps it there.
		entity.transform.position = end;
		_isFlying = true;
	}

	protected void Update()
	{
		if( !_isFlying || _fuel <= 0f )
			return;

		if( MathUtil.IsValidVector3( _desiredPos ) )
		{
			Vector3 dest = new Vector3( _desiredPos.x, _flyHeight, _desiredPos.z );
			entity.transform.position = Vector3.MoveTowards( entity.transform.position, dest, _speed * Time.deltaTime );
		}

		_fuel = Mathf.MoveTowards( _fuel, 0f, Time.deltaTime / _fuelSeconds );
		Game.hud.inGameHUD._damageHud.value = _fuel;

		if( _fuel <= 0f )
		{
			Game.gameplay.OnMissionFailed();
		}
	}

	public void DoShooting( Entity target )
	{
		if( Game.stats.GetPendingInventory( InventoryType.AMMO ) <= 0 )
		{
			Game.sounds.PlaySFX( SFX.GUN_EMPTY );
			return;
		}

		Game.sounds.PlaySFX( SFX.GUNSHOT );
		Vector3 targetPos = target.zombie != null && target.zombie._head != null ? target.zombie._head.position : target.position + (Vector3.up * 0.5f);
		Game.gameplay._bulletPath.DrawPath( entity.position, targetPos );
		target.locomotion.Die( false );
		Game.stats.AddToPendingInventory( InventoryType.AMMO, -1 );
	}

	public bool isFlying { get { return _isFlying; } }
	public float currentFuelPct { get { return _fuel; } }
	public Vector3 desiredPos { get { return _desiredPos; } set { _desiredPos = value; } }
}
