using UnityEngine;

/*
 * Trigger at the far end of a layout: the hero entering it reports once until ResetGate.
 */
public class Gate : MonoBehaviour
{
	protected bool _isReached;

	protected void OnTriggerEnter( Collider other )
	{
		Entity ent = EntUtils.GetParentEntity( other.gameObject );

		if( !_isReached && ent != null && ent.hero != null )
		{
			_isReached = true;
			Game.gameplay.OnUserReachedGate( this, ent );
		}
	}

	public void ResetGate()
	{
		_isReached = false;
	}
}
