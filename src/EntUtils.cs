using UnityEngine;

public static class EntUtils {
	// The Entity on the object or its nearest parent, else null.
	public static Entity GetParentEntity(GameObject obj) {
		return obj.GetComponentInParent<Entity>();
	}
}
