/*
 * Plays the node list in order, first waiting out each node's positive delay through
 * MathUtil.WaitForRealSeconds, while zero or negative delays play at once. Every Play call runs
 * its own pass, so two calls overlap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class AudioClipSequenceNode
{
	public AudioClip _clip;
	public float _delay;
}

public class PlayAudioSequence : MonoBehaviour 
{
	public bool _playOnAwake;
	public List<AudioClipSequenceNode> _nodes = new List<AudioClipSequenceNode>();

	protected void Awake()
	{
		if( _playOnAwake )
		{
			Play();
		}
	}

	public void Play()
	{
		StartCoroutine( Play_Internal() );
	}

	protected IEnumerator Play_Internal()
	{
		foreach( AudioClipSequenceNode node in _nodes )
		{
			if( node._delay > 0f )
			{
				yield return StartCoroutine( MathUtil.WaitForRealSeconds( node._delay ) );
			}
			Game.sounds.PlayClip( node._clip );
		}
	}
}
