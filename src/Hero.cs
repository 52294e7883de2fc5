using UnityEngine;

/*
 * The entity the player controls. It becomes the selected entity when it registers.
 */
public class Hero : Module
{
	public Transform _head;

	public override void Register()
	{
		entity.hero = this;
		Game.entities.currentlySelected = entity;
	}

	public bool isDead{ get; set; }
}
