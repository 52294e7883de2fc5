using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

public static class MathUtil {
	public static readonly Vector3 INVALID_VECTOR3 = new Vector3(float.MinValue, float.MinValue, float.MinValue);

	public static bool IsValidVector3(Vector3 v) {
		return v != INVALID_VECTOR3;
	}

	public static float DistanceSq_XZ(Vector3 a, Vector3 b) {
		float dx = a.x - b.x;
		float dz = a.z - b.z;
		return dx * dx + dz * dz;
	}

	public static float Distance_XZ(Vector3 a, Vector3 b) {
		return Mathf.Sqrt(DistanceSq_XZ(a, b));
	}

	// Maps value from [inMin, inMax] to [outMin, outMax], clamped to the output range.
	public static float LerpBetween(float outMin, float outMax, float inMin, float inMax, float value) {
		return Mathf.Lerp(outMin, outMax, Mathf.Clamp01((value - inMin) / (inMax - inMin)));
	}

	public static Vector3 RotatedVector(Vector3 v, float degrees, Vector3 axis) {
		return Quaternion.AngleAxis(degrees, axis) * v;
	}

	public static Vector3 ScreenToGroundPos(Vector3 screenPos) {
		return ScreenToPlanePos(screenPos, 0f);
	}

	public static Vector3 ScreenToFlightPos(Vector3 screenPos) {
		return ScreenToPlanePos(screenPos, Game.gameplay._mainEntity.chopper._flyHeight);
	}

	// Where the main camera's ray through the screen point meets the plane y = height.
	static Vector3 ScreenToPlanePos(Vector3 screenPos, float height) {
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		return ray.origin + ray.direction * ((height - ray.origin.y) / ray.direction.y);
	}

	public static Vector3 WorldToHudPos(Vector3 worldPos) {
		Vector3 viewportPos = Camera.main.WorldToViewportPoint(worldPos);
		viewportPos.z = 0f;
		return Game.hud.hudCamera.ViewportToWorldPoint(viewportPos);
	}

	// True when to lies within the facing of from on the XZ plane (dot of the directions >= minDot).
	public static bool IsInFront(Transform from, Transform to, float minDot) {
		Vector3 forward = from.forward;
		Vector3 dir = to.position - from.position;
		forward.y = 0f;
		dir.y = 0f;
		return Vector3.Dot(forward.normalized, dir.normalized) >= minDot;
	}

	public static int SortRaycastHit_ByDist_Ascending(RaycastHit a, RaycastHit b) {
		return a.distance.CompareTo(b.distance);
	}

	// Waits on unscaled time, so it also runs while timeScale is 0.
	public static IEnumerator WaitForRealSeconds(float seconds) {
		float end = Time.realtimeSinceStartup + seconds;
		while(Time.realtimeSinceStartup < end) {
			yield return null;
		}
	}

	public static string Md5Sum(string text) {
		MD5 md5 = MD5.Create();
		byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
		StringBuilder hex = new StringBuilder();
		foreach(byte b in hash) {
			hex.Append(b.ToString("x2"));
		}
		return hex.ToString();
	}
}
