using UnityEngine;

public class DisableInRelease : MonoBehaviour
{
	protected void Awake()
	{
		// Debug and development builds keep their object.
		if (!Debug.isDebugBuild)
		{
			gameObject.SetActive(false);
		}
	}
}
