using UnityEngine;
using System.Collections.Generic;

/*
 * Something the hero can do with an entity by tapping it.
 */
public class InteractionBase : Module
{
	public override void Register()
	{
		entity.interactions.Add( this );
	}

	public virtual bool CanInteract()
	{
		return true;
	}

	public virtual void Execute( Entity user ){}
}

/*
 * Needs one of each key in the pending inventory, takes them, hands out its items and switches
 * its blocker (e.g. a locked gate) off. A pick-up has no keys.
 */
public class InteractionWithIcon : InteractionBase
{
	public List<InventoryType> _keys = new List<InventoryType>();
	public List<InventoryType> _items = new List<InventoryType>();
	public int _itemAmount = 1;
	public GameObject _blocker;
	public bool _once = true;

	protected bool _isUsed;

	public override bool CanInteract()
	{
		if( _once && _isUsed )
		{
			return false;
		}

		foreach( InventoryType key in _keys )
		{
			if( Game.stats.GetPendingInventory( key ) < 1 )
			{
				return false;
			}
		}
		return true;
	}

	public override void Execute( Entity user )
	{
		_isUsed = true;

		foreach( InventoryType key in _keys )
		{
			Game.stats.AddToPendingInventory( key, -1 );
		}

		foreach( InventoryType item in _items )
		{
			Game.stats.AddToPendingInventory( item, _itemAmount );
		}

		if( _blocker != null )
		{
			_blocker.SetActive( false );
		}

		if( _once )
		{
			foreach( InteractionIcon icon in entity.GetComponentsInChildren<InteractionIcon>() )
			{
				icon.gameObject.SetActive( false );
			}
		}
	}
}

/*
 * The tappable icon of an interaction (its collider is on the InteractionIcon layer).
 */
public class InteractionIcon : MonoBehaviour
{
	public InteractionBase _interaction;

	public void OnTapped()
	{
		if( _interaction == null )
		{
			_interaction = GetComponentInParent<InteractionBase>();
		}

		if( _interaction.CanInteract() )
		{
			_interaction.Execute( Game.gameplay._mainEntity );
		}
	}
}
