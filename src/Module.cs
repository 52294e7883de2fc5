using UnityEngine;

/*
 * A part of an Entity. Lives on the entity's object or one of its children.
 */
public class Module : MonoBehaviour
{
	protected Entity _entity;

	public virtual void Register(){}

	public void BaseRegister()
	{
		if( entity != null )
		{
			Register();
		}
	}

	protected void Start()
	{
		CustomStart();
	}

	protected virtual void CustomStart(){}

	// The Entity on this object or its nearest parent, found on inactive objects too.
	public Entity entity
	{
		get
		{
			for( Transform t = transform; _entity == null && t != null; t = t.parent )
			{
				_entity = t.GetComponent<Entity>();
			}
			return _entity;
		}
	}

	public Vector3 position{ get{ return entity.position; } }
}
