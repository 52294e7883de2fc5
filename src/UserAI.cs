/*
 * Turns touch input into commands for the player's entity. On a press, HandlePress sphere-casts
 * from the camera; a hit interaction icon or entity gets a dialog, a shot, a hostage command or
 * its interactions, and otherwise the entity walks to the touched ground point. While the finger
 * stays down, Update and HandleDrag keep moving the destination to the finger. _isTouchDown,
 * _didJustTouch and _didTapEntity pass state between these calls. DoShooting runs as a coroutine
 * and holds the SHOOT_PISTOL action state while it turns, fires and waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserAI : BaseAI
{
	public const string INTERACTION_LAYER = "Interactive";

	protected bool _isTouchDown;
	/// <summary>
	/// Set by a press and cleared by the next Update, so that frame does not repeat the move
	/// HandlePress made.
	/// </summary>
	protected bool _didJustTouch;
	/// <summary>
	/// Stays true while a press is being handled by a tapped object, so movement from holding or
	/// dragging is skipped.
	/// </summary>
	protected bool _didTapEntity;
	protected bool _isBusy;
	protected Vector3 _fingerPos = Vector3.zero;
	protected Vector3 _queuedDest = MathUtil.INVALID_VECTOR3;

	public override void OnEnter()
	{
		entity.locomotion.SetActionState(ActionState.NONE);
	}

	public override void OnExit()
	{
		
	}

	public override void Update()
	{
		if( entity.hero == null || !canHandleInput )
			return;

		// Holding the finger down keeps moving the destination every frame, but only while idle
		// and not during the frame of the press.
		if( _isTouchDown && !_didTapEntity && !_didJustTouch && entity.locomotion.GetActionState() == ActionState.NONE && !entity.locomotion.isDestLocked )
		{
			Vector3 tapPos = MathUtil.ScreenToGroundPos( _fingerPos );
			locomotion.SetDest( tapPos );

			if( Game.gameplay != null && Game.gameplay.tapEffect != null )
			{
				Game.gameplay.tapEffect.transform.position = tapPos + (Vector3.up * 0.03f);
			}
		}
			
		_didJustTouch = false;
	}
	
	public override void OnArriveAtDest( Vector3 dest )
	{
		locomotion.Stop();
	}

	public virtual void HandleDrag( Vector2 delta )
	{
		// Stored before the early returns so Update sees the newest finger position even when the
		// drag is ignored.
		_fingerPos = InputHelper.GetPosition(0);

		if( delta == Vector2.zero )
			return;

		if( entity.hero == null || !canHandleInput )
		{
			return;
		}

		if( _didTapEntity )
		{
			return;
		}

		if( entity.locomotion.GetActionState() != ActionState.NONE )
		{
			return;
		}

		Vector3 tapPos = MathUtil.ScreenToGroundPos( _fingerPos );
		locomotion.SetDest( tapPos );
		Game.gameplay.tapEffect.transform.position = tapPos + (Vector3.up * 0.03f);
	}

	public virtual void HandlePress( bool isDown )
	{
		if( entity.hero == null || !canHandleInput )
		{
			// Clearing the touch state here stops Update from moving the entity while input is
			// blocked.
			_isTouchDown = false;
			Game.gameplay.tapEffect.SetLooping( false );
			return;
		}
		
		_isTouchDown = isDown;
		_fingerPos = InputHelper.GetPosition(0);

		Vector3 tapPos = MathUtil.ScreenToGroundPos( _fingerPos );

		if( isDown )
		{
			Ray ray = Game.cam.GetComponent<Camera>().ScreenPointToRay(_fingerPos);

			// first: raycast to see if tapping an entity
			RaycastHit hit = new RaycastHit();
			// A mask with one bit for each of the four named layers.
			int interactionLayer = (1 << LayerMask.NameToLayer("Zombie")) | (1 << LayerMask.NameToLayer("Hostage")) | (1 << LayerMask.NameToLayer(INTERACTION_LAYER)) | (1 << LayerMask.NameToLayer("InteractionIcon"));

			// A 0.55 radius lets taps that land near a small target still hit it.
			if( Physics.SphereCast(ray, 0.55f, out hit, 500f, interactionLayer) )
			{
				// while we're here, check if the specific collider is a icon
				// so that if icons overlap within radius, we can actually hit the correct icon
				InteractionIcon iconTapped = hit.collider.gameObject.GetComponentInParent<InteractionIcon>();
				
				if( iconTapped != null )
				{
					iconTapped.OnTapped();
					_didTapEntity = true;
				}
				else
				{
					// finally test for entities
					Entity ent = EntUtils.GetParentEntity( hit.collider.gameObject );
					
					if( ent != null )
					{
						// Set before handling so the press counts as an object tap; it is cleared
						// again at the end if nothing handled it.
						_didTapEntity = true;
						bool didTapEntity = false;

						// An unfinished dialog wins first, unless this entity is already in a
						// dialog.
						if( entity.activeDialogPartner == null && ent.dialog != null && !ent.dialog.isComplete && entity.activeDialogPartner != ent.dialog )
						{
							ent.dialog.StartDialog( entity );
							entity.activeDialogPartner = ent.dialog;
							didTapEntity = true;
						}
						else if( ent.explosive != null )
						{
							StartCoroutine( DoShooting( ent ) );
							entity.activeDialogPartner = null;
							didTapEntity = true;
						}
						else if( ent.zombie != null )
						{
							StartCoroutine( DoShooting( ent ) );
							entity.activeDialogPartner = null;
							didTapEntity = true;
						}
						else if( ent.hostage != null )
						{
							if( ent.hostage._canFollow && ent.hostage.hostageAI.deliveredToTrigger == null )
							{
								if( entity.activeDialogPartner == null || ent != entity.activeDialogPartner.entity )
								{
									// The first tap goes straight to the hostage's OnTapped; once
									// the hostage is targeting this entity, a second tap must also
									// hit it with a thin ray.
									if( ent.hostage.hostageAI.targetEnt != entity )
									{
										ent.hostage.hostageAI.OnTapped(entity);
										entity.activeDialogPartner = null;
										didTapEntity = true;
									}
									else
									{
										// double tap
										if( Physics.Raycast(ray, out hit, 500f, interactionLayer) )
										{
											Entity hostageEnt = EntUtils.GetParentEntity( hit.collider.gameObject );
											
											if( hostageEnt == ent )
											{
												ent.hostage.hostageAI.OnTapped(entity);
												entity.activeDialogPartner = null;
												didTapEntity = true;
											}
										}
									}
								}
							}
						}

						if( !didTapEntity )
						{
							foreach( InteractionBase interaction in ent.interactions )
							{
								// zombie and explosive manage interactions in their own class
								if( ent.zombie == null && ent.explosive == null && ent.hostage == null && ent.dialog == null )
								{
									if( interaction.CanInteract() )
									{
										interaction.Execute( entity );
										didTapEntity = true;
									}
								}
							}

							// Nothing took the tap, so it falls through to the move below.
							if( !didTapEntity )
							{
								_didTapEntity = false;
							}
						}
					}
				}
			}

			// The lifted point sits 0.03 above the ground for the tap effect, and the looping
			// effect lasts until release.
			if( !_didTapEntity && entity.locomotion.GetActionState() == ActionState.NONE )
			{
				locomotion.SetDest( tapPos );

				tapPos.y += 0.03f;
				Game.gameplay.tapEffect.Enable( tapPos, true );
				Game.gameplay.tapEffect.SetLooping( true );
				entity.activeDialogPartner = null;
			}

			_didJustTouch = true;
		}
		else
		{
			// Release clears all touch flags, so the next press starts fresh.
			_didTapEntity = false;
			_didJustTouch = false;
			Game.gameplay.tapEffect.SetLooping( false );
		}
	}

	protected IEnumerator DoShooting( Entity tappedEnt )
	{
		// Taps during another action do nothing; the state set here blocks moves and new shots
		// until the coroutine ends.
		if( entity.locomotion.GetActionState() == ActionState.NONE )
		{	
			entity.locomotion.Stop();
			entity.locomotion.SetActionState(ActionState.SHOOT_PISTOL);
			
			// Turns the entity toward the target every frame until MathUtil.IsInFront passes at
			// 0.99.
			while( !MathUtil.IsInFront(entity.transform, tappedEnt.transform, 0.99f) )
			{
				entity.locomotion.RotateTowards( tappedEnt.position - position, 2.0f );
				yield return null;
			}
			
			// short wait in case physics updated to spinning
			yield return new WaitForSeconds(0.05f);
			
			// check ammo
			if( Game.stats.GetPendingInventory(InventoryType.AMMO) <= 0 )
			{
				Game.sounds.PlaySFX(SFX.GUN_EMPTY);
			}
			else
			{
				Vector3 blockedPos = MathUtil.INVALID_VECTOR3;
				
				Vector3 targetPos = tappedEnt.zombie != null && tappedEnt.zombie._head != null ? tappedEnt.zombie._head.position : tappedEnt.position + (Vector3.up * 0.5f);
				
				// raycast between, check for blockers
				List<RaycastHit> hits = new List<RaycastHit>( Physics.RaycastAll( entity.hero._head.position, targetPos - entity.hero._head.position, Vector3.Distance(targetPos, entity.hero._head.position) ) );
				// Sorting nearest first makes the loop stop at the first thing along the shot.
				hits.Sort( MathUtil.SortRaycastHit_ByDist_Ascending );
				
				foreach( RaycastHit hit in hits )
				{
					Entity otherEnt = EntUtils.GetParentEntity( hit.collider.gameObject );
					
					// Other zombies or explosives in the way become the new target; hostages, the
					// hero, triggers and the tapped entity let the shot pass.
					if( otherEnt != null && otherEnt.hero == null && otherEnt.hostage == null && otherEnt != tappedEnt )
					{
						if( otherEnt.explosive != null )
						{
							// goal was intentional: found shootable explosive along the way
							tappedEnt = otherEnt;
							break;
						}
						else if( otherEnt.zombie != null )
						{
							// early zombie intentionally hit
							tappedEnt = otherEnt;
							break;
						}
						else if( !hit.collider.isTrigger )
						{
							blockedPos = hit.point;
							break;
						}
					}
					else if( otherEnt == null && !hit.collider.isTrigger )
					{
						// other obstacles (walls, etc)
						blockedPos = hit.point;
						break;
					}
				}
				
				// A blocked shot draws the path only to the blocking point and hurts nothing.
				if( MathUtil.IsValidVector3(blockedPos) )
				{
					Game.gameplay._bulletPath.DrawPath( entity.hero._head.position, blockedPos );
					Game.sounds.PlaySFX(SFX.GUNSHOT_BLOCKED);
				}
				else
				{
					Game.sounds.PlaySFX(SFX.GUNSHOT);
					
					if( tappedEnt.zombie != null && tappedEnt.zombie._head != null )
					{
						Game.gameplay._bulletPath.DrawPath( entity.hero._head.position, tappedEnt.zombie._head.position );
					}
					else
					{
						Game.gameplay._bulletPath.DrawPath( entity.hero._head.position, tappedEnt.position + (Vector3.up * 0.5f) );
					}
					
					// kill target
					if( tappedEnt.locomotion != null )
					{
						tappedEnt.locomotion.Die( false );
					}
					else if( tappedEnt.explosive != null )
					{
						tappedEnt.explosive.Execute( entity );
					}
				}
				
				// Ammo drops by one for blocked shots and hits alike.
				Game.stats.AddToPendingInventory( InventoryType.AMMO, -1 );
			}
			
			// After a short pause the action state returns to NONE, allowing taps and moves again.
			yield return new WaitForSeconds(0.2f);
			
			_queuedDest = MathUtil.INVALID_VECTOR3;
			entity.locomotion.SetActionState(ActionState.NONE);
		}
	}

	public bool canHandleInput
	{
		get
		{
			// False while the hero is dead, the game-over screen is showing or the destination is
			// locked.
			return !entity.hero.isDead && !Game.hud.gameOver.gameObject.activeInHierarchy && !entity.locomotion.isDestLocked;
		}
	}
}
