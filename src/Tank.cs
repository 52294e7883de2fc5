using UnityEngine;

/// <summary>
/// The tank hero: damaging entities that hit it take from its health (shown on the damage meter),
/// and its death fails the mission.
/// </summary>
public class Tank : Module
{
	public float _speed = 4f;

	protected bool _isStopped;

	public override void Register()
	{
		entity.tank = this;
		Game.entities.tanks.Add( entity );
	}

	protected override void CustomStart()
	{
		entity.locomotion.navMeshAgent.speed = _speed;
		entity.health.OnDie += OnDie;
		entity.health.UpdateProgressBar( Game.hud.inGameHUD._damageHud, true );
	}

	public void OnWin()
	{
		_isStopped = true;
		entity.locomotion.Stop();
	}

	protected void OnCollisionEnter( Collision collision )
	{
		Entity otherEnt = EntUtils.GetParentEntity( collision.gameObject );

		if( !_isStopped && otherEnt != null && otherEnt.healthDamager != null )
		{
			entity.health.ApplyDamage( otherEnt.healthDamager.GetDamageAmt( entity ) );
			entity.health.UpdateProgressBar( Game.hud.inGameHUD._damageHud, true );
		}
	}

	protected void OnDie()
	{
		_isStopped = true;
		entity.locomotion.Stop();
		Game.gameplay.OnMissionFailed();
	}
}
