/*
 * Pushes the inspector's action state and speed into the Animator on Start and whenever Space is
 * pressed, firing the ActionSwitch trigger each time.
 */
using UnityEngine;

public class Debug_SetAnimState : MonoBehaviour {
	public ActionState _actionState;
	public float _speed;
	
	protected Animator _animator;
	
	protected void Awake() {
		_animator = GetComponent<Animator>();
	}
	
	protected void Start() {
		UpdateAnimationState();
	}
	
	protected void Update() {
		if(Input.GetKeyDown(KeyCode.Space)) {
			UpdateAnimationState();
		}
	}
	
	public void UpdateAnimationState() {
		_animator.SetInteger("ActionState", (int)_actionState);
		_animator.SetTrigger("ActionSwitch");
		_animator.SetFloat("Speed", _speed);
	}
	
}
