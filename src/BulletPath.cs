/*
 * Draws a brief tracer line for a shot and plays a particle effect at its end point, then hides
 * the line after _lifeTime seconds. Awake hides both, adding a ParticleCache to the end effect
 * object if it has none.
 */
using UnityEngine;
using System.Collections;

public class BulletPath : MonoBehaviour {
	public float _lifeTime = 0.08f;
	public LineRenderer _lineRenderer;
	public GameObject _endFxObj;
	protected ParticleCache _endFx;
	
	
	protected void Awake() {
		_lineRenderer.enabled = false;
		_endFx = _endFxObj.GetComponent<ParticleCache>();
		if(_endFx == null) {
			_endFx = _endFxObj.AddComponent<ParticleCache>();
		}
		_endFx.Disable();
	}
	
	public void DrawPath(Vector3 start, Vector3 end) {
		StartCoroutine(DoBullet(start,end));
	}
	
	protected IEnumerator DoBullet(Vector3 start, Vector3 end) {
		_lineRenderer.enabled = true;
		_lineRenderer.SetPosition(1, start);
		_lineRenderer.SetPosition(0, end);
		
		_endFx.Enable(end,true);
		
		yield return new WaitForSeconds(_lifeTime);
		_lineRenderer.enabled = false;
	}
	
}
