using UnityEngine;

// Shows, moves and plays the particle systems on its object and children as one effect.
public class ParticleCache : MonoBehaviour {
	protected ParticleSystem[] _systems;

	protected ParticleSystem[] systems {
		get {
			if(_systems == null) {
				_systems = GetComponentsInChildren<ParticleSystem>(true);
			}
			return _systems;
		}
	}

	public void Enable(Vector3 position, bool restart) {
		transform.position = position;
		gameObject.SetActive(true);
		foreach(ParticleSystem ps in systems) {
			if(restart) {
				ps.Stop();
				ps.Clear();
			}
			ps.Play();
		}
	}

	public void Disable() {
		foreach(ParticleSystem ps in systems) {
			ps.Stop();
		}
		gameObject.SetActive(false);
	}

	public void SetLooping(bool loop) {
		foreach(ParticleSystem ps in systems) {
			ps.loop = loop;
		}
	}
}
