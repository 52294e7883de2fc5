using UnityEngine;
using System.Collections;

/*
 * Walk to the player, playing the eating sound along the way.
 * If they reach the player, they out stuff in place.
 */
public class EatUser : BaseAI 
{
	protected bool _hasTarget = false;
	protected Vector3 _targetPos = Vector3.zero;


	public override void OnEnter()
	{
		entity.locomotion.SetActionState( ActionState.NONE, true );
		entity.locomotion.Stop( true );
		// Invoke by name, so renaming TargetHead breaks this silently.
		Invoke( "TargetHead", Random.Range( 0.5f, 1f ) );
	}

	public override void OnArriveAtDest( Vector3 dest )
	{
		entity.locomotion.Stop( true );
		entity.locomotion.SetSpeed( 0f );

		//It is possible we reach this status even when not near the player. Perfect our setting
		//by doing a simple check for nearness.
		if( Game.gameplay != null && Game.gameplay._mainEntity != null && Game.gameplay._mainEntity.hero != null && MathUtil.DistanceSq_XZ( Game.gameplay._mainEntity.hero._head.position, position ) <= 1 )
		{
			//Disable the collider so they no longer repel the entity they are playing with.
			entity.GetComponent<Collider>().enabled = false;
			// Collider, agent and physics are all turned off so the eater stays pinned in place
			// while the coroutines run.
			entity.locomotion.navMeshAgent.enabled = false;
			entity.rigidbody.isKinematic = true;
			entity.locomotion.SetActionState( ActionState.EAT, true );
			StartCoroutine( LookAtHead() );
			StartCoroutine( PlayEatSound() );
		}
	}



	public void TargetHead()
	{
		_targetPos = Game.gameplay._mainEntity.hero._head.position;
		// Flattened to the ground so the destination is not the head's height.
		_targetPos.y = 0f;

		_hasTarget = locomotion.SetDest( _targetPos, 0.8f, 5f, -1f, true );
	}



	protected IEnumerator LookAtHead()
	{
		while( Game.gameplay != null && Game.gameplay._mainEntity != null )
		{
			Vector3 newDir = Vector3.RotateTowards( entity.transform.forward, Game.gameplay._mainEntity.hero._head.position - position + Vector3.up * 0.3f, 2f * Mathf.PI * Time.deltaTime, 0f );
			entity.transform.LookAt( position + newDir );
			yield return null;
		}
	}

	protected IEnumerator PlayEatSound()
	{
		float clipLength = Game.sounds.PlaySFX( SFX.ZOMBIE_EAT, Random.Range( 0.1f, 0.25f ) );
		yield return new WaitForSeconds( clipLength + Random.Range( 0.2f, 1f ) );
		// Restarts itself, so the sound loops for as long as this component runs its coroutines.
		StartCoroutine( PlayEatSound() );
	}
}
