using UnityEngine;

/*
 * A person the hero can lead to safety; its HostageAI does the following.
 */
public class Hostage : Module
{
	public bool _canFollow = true, _waitAtStart;
	public LineRenderer _followLine;

	public override void Register()
	{
		entity.hostage = this;
		if( _followLine != null )
		{
			_followLine.enabled = false;
		}
	}

	public HostageAI hostageAI{ get{ return entity.ai.GetAI<HostageAI>(); } }
}
