using UnityEngine;

public class DisableInRelease : MonoBehaviour
{
	protected void Awake()
	{
		// Deactivates its object on every run, whatever the build.
		gameObject.SetActive(false);
	}
}
