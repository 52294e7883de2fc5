/*
 * Destroys its game object delay seconds after Start runs.
 */
using UnityEngine;

public class DestroyInSecs : MonoBehaviour {
	public float delay = 3f;
	
	private void Start() {
		Destroy(gameObject, delay);
	}
}
