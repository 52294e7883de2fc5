/*
 * Plays music through one looping AudioSource and effects through a second one created alongside
 * it in Awake, so effects overlap with each other and with the music. Effects are picked by SFX
 * value as an index into _sfx, so the list must hold a clip for every value up to the one played.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	public AudioClip _feMusic, _gameMusic, _gameOverMusic, _missionCompleteMusic;
	// One clip per SFX value, in enum order.
	public List<AudioClip> _sfx = new List<AudioClip>();

	protected AudioSource _music;
	protected AudioSource _effects;

	protected void Awake() {
		_music = gameObject.AddComponent<AudioSource>();
		_music.loop = true;
		_effects = gameObject.AddComponent<AudioSource>();
	}

	public void PlayFEMusic() { PlayMusic(_feMusic); }
	public void PlayGameMusic() { PlayMusic(_gameMusic); }
	public void PlayGameOverMusic() { PlayMusic(_gameOverMusic); }
	public void PlayMissionCompleteMusic() { PlayMusic(_missionCompleteMusic); }

	// The same clip already playing goes on without restarting.
	protected void PlayMusic(AudioClip clip) {
		if(_music.clip == clip && _music.isPlaying) {
			return;
		}
		_music.clip = clip;
		_music.Play();
	}

	// Returns the clip's length in seconds.
	public float PlaySFX(SFX sfx, float volume = 1f) {
		// For example, GUN_EMPTY is value 3, so it plays _sfx[3].
		AudioClip clip = _sfx[(int)sfx];
		_effects.PlayOneShot(clip, volume);
		return clip.length;
	}

	public void PlayRandomClip(List<AudioClip> clips, float volume = 1f) {
		_effects.PlayOneShot(clips[Random.Range(0, clips.Count)], volume);
	}

	public void PlayClip(AudioClip clip) {
		_effects.PlayOneShot(clip);
	}
}
