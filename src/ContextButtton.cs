using UnityEngine;

// The HUD's context button; holds no behaviour of its own.
public class ContextButtton : MonoBehaviour {
}
