/*
 * Holds health clamped at zero, raises OnDie on the first drop to zero, and shows what remains on
 * a bar.
 */
using UnityEngine;

public class Health : Module
{
	public float _initialHealth = 1f;
	public float _currentHealth;

	public event VoidDelegate OnDie;

	public override void Register()
	{
		entity.health = this;
		_currentHealth = _initialHealth;
	}

	// OnDie is raised once, when the health first reaches 0.
	public void ApplyDamage( float amount )
	{
		if( _currentHealth > 0f )
		{
			_currentHealth = Mathf.Max( _currentHealth - amount, 0f );
			if( _currentHealth <= 0f && OnDie != null )
			{
				OnDie();
			}
		}
	}

	public void UpdateProgressBar( UIProgressBar bar, bool immediate )
	{
		// With 0.5 left of an initial 2, the bar reads 0.25.
		bar.value = _currentHealth / _initialHealth;
	}
}
