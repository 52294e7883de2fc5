using UnityEngine;

// The front end's credits screen; holds no behaviour of its own.
public class CreditsScreen : MonoBehaviour {
}
