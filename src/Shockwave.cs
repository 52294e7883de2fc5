/*
 * Grows its object's X and Z scale from startRadius to endRadius times _scaleForOne over lifetime
 * seconds, keeping Y as it was, then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class Shockwave : MonoBehaviour {

	protected Transform t;
	public float _scaleForOne = 1f;
	
	// Use this for initialization
	protected void Awake () {
		t = transform;
	}
	
	public void Init(float endRadius, float lifetime = 0.25f, float startRadius = 0.01f) {
		StartCoroutine(DoShockwave(endRadius, lifetime, startRadius));
	}
	
	protected IEnumerator DoShockwave(float endRadius, float lifetime = 0.25f, float startRadius = 0.01f) {
		float time = 0;
		
		float xzScale = startRadius;
		float yScale = transform.localScale.y;
		
		// The loop exits once time reaches lifetime without setting the scale again, so the last
		// frame's scale stands until destruction.
		while(time < lifetime) {					
			xzScale = MathUtil.LerpBetween(startRadius, endRadius * _scaleForOne, 0, lifetime, time);
			t.localScale = new Vector3(xzScale, yScale, xzScale);
			
			time += Time.deltaTime;
			yield return null;
		}
		Destroy(gameObject);
	}
}
