using UnityEngine;

/*
 * Damage this entity does to what it hits.
 */
public class HealthDamager : Module
{
	public float _damage = 0.1f;

	public override void Register()
	{
		entity.healthDamager = this;
	}

	public float GetDamageAmt( Entity target )
	{
		return _damage;
	}
}
