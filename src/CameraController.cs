/*
 * Drives a camera that sits as a child of a pivot transform. In edit mode the camera only faces
 * the pivot. In play mode it moves the pivot after a followed entity, pushing it ahead along the
 * entity's forward direction by an amount that depends on speed. iTween moves the pivot for shakes
 * and the camera itself for a track-in; while _isTweening is set, Update skips following. It also
 * keeps the sound manager on the pivot while alive and can save a centered screenshot as a PNG.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

[ExecuteInEditMode]
public class CameraController : MonoBehaviour {
	public Entity _followEnt;
	public float _followOffset = 2;
	public float _offsetMoveSpeed = 5f;
	protected Vector3 _targetOffset = Vector3.zero;
	protected Transform _target;
	
	protected Camera _cam;
	
	protected bool _isTweening;
	public Transform target { get { return _target; } }
	public bool isTweening { get { return _isTweening; } }
	public Camera cam { get { return _cam; } }
	
	protected void Awake() {
		_cam = GetComponent<Camera>();
		// The parent is the pivot; following, shaking and looking all work on it, so the camera
		// must be placed under one.
		_target = transform.parent;
		
		if(Application.isPlaying && Game.game != null) {
			// Sounds ride on the pivot while this camera exists; OnDestroy hands them back to the
			// Game object.
			Game.sounds.transform.parent = _target;
			Game.sounds.transform.localPosition = Vector3.zero;
		}
	}
	
	protected void Update () {
		if(!Application.isPlaying) {
			transform.LookAt(transform.parent);
		} else {
			if(!isTweening) {
				DoFollowing();
			}
		}
	}
	
	protected void OnDestroy() {
		if(Application.isPlaying && Game.game != null) {			
			Game.sounds.transform.parent = Game.game.transform;
			Game.sounds.transform.localPosition = Vector3.zero;
		}
	}
	
	public void LookAtTarget() {
		transform.LookAt(transform.parent);
	}
	
	public void DoFollowing() {
		if(_followEnt != null) {
			Vector3 pos = _followEnt.position;
			
			// The entity's speed is passed with input bounds 0 to 10 and output bounds 0 to
			// _followOffset.
			float zOffset = MathUtil.LerpBetween(0, _followOffset,0,10,_followEnt.rigidbody.velocity.magnitude);
			
			// MoveTowards limits the change to _offsetMoveSpeed units per second, so the
			// look-ahead shifts gradually instead of jumping.
			_targetOffset = Vector3.MoveTowards(_targetOffset, _followEnt.transform.forward * zOffset, _offsetMoveSpeed * Time.deltaTime);
			
			_target.position = pos + _targetOffset;
			LookAtTarget();
			
		}
	}
	
	public void Shake(float intensity, float length) {
		List<Vector3> spawnPos = new List<Vector3>();
		for(int i = 0; i < 10; ++i) {
			spawnPos.Add(_target.localPosition + (Random.insideUnitSphere * intensity));
		}
		
		// The last point is the starting local position, so the pivot ends the shake where it
		// began.
		spawnPos.Add(_target.localPosition);
		
		Hashtable table = new Hashtable();
		table.Add("path", spawnPos.ToArray());
		table.Add("time", length);
		// Ignoring time scale lets the shake play while time is stopped.
		table.Add("ignoretimescale", true);
		table.Add("islocal", true);
		table.Add("easetype", iTween.EaseType.linear);
		
		iTween.MoveTo(_target.gameObject, table);
	}
	
	public void TrackInToTarget(float time, float delay = 0) {
		_isTweening = true;
		List<Vector3> path = new List<Vector3>();
		// Both points are fixed offsets from the pivot's world position: 14 back and 10 up, then 8
		// back and 2 up. LookAtTarget runs on each tween update to keep the camera aimed.
		path.Add(target.position - Vector3.forward * 14f + Vector3.up * 10f);
		path.Add(target.position - Vector3.forward * 8f + Vector3.up * 2f);
		
		Hashtable table = new Hashtable();
		table.Add("path", path.ToArray());
		table.Add("time", time);
		table.Add("delay", delay);
		table.Add("easetype", iTween.EaseType.easeInOutCirc);
		table.Add("onupdate", "LookAtTarget");
		table.Add("ignoretimescale", true);
		
		iTween.MoveTo(gameObject, table);
		
		Hashtable followTable = new Hashtable();
		followTable.Add("position", _target.position + Vector3.up * 2f);
		followTable.Add("time", time);
		followTable.Add("delay", 0f);
		followTable.Add("easetype", iTween.EaseType.easeInOutCirc);
		followTable.Add("ignoretimescale", true);
		
		iTween.MoveTo(_target.gameObject, followTable);
	}
	
	public void StartTweening(float time) {
		StartCoroutine(BeginTween(time));
	}
	
	/// <summary>
	/// Tolerance widens the 0..1 viewport on every side, e.g. 0.1 accepts -0.1 to 1.1. Points behind
	/// the camera are never on screen.
	/// </summary>
	public bool IsOnScreen(Vector3 pos, float tolerance = 0f) {
		
		Vector3 camPos = _cam.WorldToViewportPoint(pos);
		
		return(
			camPos.z > 0f &&
			camPos.x >= -tolerance &&
			camPos.x <= 1f+tolerance &&
			camPos.y >= -tolerance &&
			camPos.y <= 1f+tolerance
		);
	}
	
	public void CaptureScreenShot(Vector2 size, string filename) {
		StartCoroutine(CaptureScreenShot_Internal(size,filename));
	}
	
	//probably won't work on android
	protected IEnumerator CaptureScreenShot_Internal(Vector2 size, string filename) {
		yield return new WaitForEndOfFrame();
		
		Vector2 center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		Vector2 halfSize = size * 0.5f;
		
		Texture2D sshot = new Texture2D(Mathf.RoundToInt(size.x),Mathf.RoundToInt(size.y),TextureFormat.RGB24,false);
		// ReadPixels runs after WaitForEndOfFrame and reads a rectangle of the given size centered
		// on screen; for example, 200x100 on a 1920x1080 screen starts at (860, 490).
		sshot.ReadPixels(new Rect(center.x - halfSize.x, center.y-halfSize.y,size.x,size.y),0,0);
		
		byte[] pngShot = sshot.EncodeToPNG();
		
		Destroy(sshot);
		
		string filePath = Application.dataPath + "/Screenshots";
		Directory.CreateDirectory(filePath); //creates directory. If directory exists, won't do anything.
		File.WriteAllBytes(filePath + "/SCREEN_" + filename + ".png", pngShot);
	}
	
	protected IEnumerator BeginTween(float time) {
		_isTweening = true;
		yield return new WaitForSeconds(time);
		_isTweening = false;
	}
}
