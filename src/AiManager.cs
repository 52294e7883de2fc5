/*
 * Keeps one AI component per type on a child object named "AI" under the entity, and enables only
 * the one chosen by SetAI while the others stay added but disabled. Register creates that child,
 * so AddAI and SetAI return null until it has run. CustomStart then picks the first AI from
 * _aiType, and Update caches the ground-plane distance to the selected entity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
 * A collection of all available AI presets a Entity can have.
 */
public class AiManager : Module
{
	protected GameObject _aiObj;
	protected BaseAI _currentAI;
	protected BaseAI _prevAI;
	/// <summary>
	/// Keyed by the exact requested type, so SetAI&lt;BaseAI&gt; and SetAI&lt;HostageAI&gt; create
	/// two separate components.
	/// </summary>
	protected Dictionary<Type, BaseAI> _ais = new Dictionary<Type, BaseAI>();

	public AiType _aiType = AiType.VILLAIN;

	/// <summary>
	/// Stays at float.MaxValue until some entity is selected, and keeps its last value after the
	/// selection is cleared.
	/// </summary>
	protected float _distToSelected = float.MaxValue;


	public override void Register()
	{
		base.Register();
		entity.ai = this;
		_aiObj = new GameObject("AI");
		_aiObj.transform.parent = entity.transform;
	}

	protected override void CustomStart()
	{
		switch( _aiType )
		{
			case AiType.HOSTAGE:
				SetAI<HostageAI>();
				break;

			case AiType.VILLAIN:
				SetAI<VillainAI>();
				break;

			case AiType.USER:
				SetAI<UserAI>();
				break;

			default:
				Debug.LogError( "ERROR: Unknown AiType for the AiManager: " + _aiType.ToString() );
				break;
		}
	}

	protected void Update()
	{
		if( Game.entities.currentlySelected != null )
		{
			_distToSelected = MathUtil.Distance_XZ( position, Game.entities.currentlySelected.position );
		}
	}


	public virtual void StartAI(){}


	//Add an AI, MUST BE CALLED AFTER ENTITY HAS STARTED!
	public T AddAI<T>() where T : BaseAI
	{
		if( _ais.ContainsKey( typeof(T) ) == false && _aiObj != null )
		{
			BaseAI ai = _aiObj.AddComponent<T>();
			if( ai != null )
			{
				ai.BaseRegister();
				ai.enabled = false;

				_ais.Add( typeof(T), ai as T );
				return ai as T;
			}
		}

		return null;
	}

	public T GetAI<T>() where T : BaseAI
	{
		System.Type t = typeof(T);
		if( _ais.ContainsKey( t ) )
		{
			return _ais[t] as T;
		}
		return null;
	}

	public T SetAI<T>() where T : BaseAI
	{
		if( _ais.ContainsKey( typeof(T) ) == false )
		{
			if( AddAI<T>() == null )
			{
				return null;
			}
		}

		_prevAI = _currentAI;
		// Switching to the AI that is already running skips the exit, so SetAI on the current type
		// neither restarts nor re-enters it.
		if( _prevAI != null && _prevAI != _ais[typeof(T)] )
		{
			_prevAI.OnExit();
			_prevAI.enabled = false;
			_prevAI.StopAllCoroutines();
			_prevAI.CancelInvoke();
		}

		System.Type t = typeof(T);
		if( _currentAI != _ais[t] )
		{
			_currentAI = _ais[ typeof(T) ];
			_currentAI.enabled = true;
			_currentAI.OnEnter();
		}

		return _currentAI as T;
	}

	public void StopAI()
	{
		if( _currentAI != null )
		{
			_prevAI = _currentAI;
			if( _prevAI != null )
			{
				_prevAI.OnExit();
				_prevAI.enabled = false;
				_prevAI.StopAllCoroutines();
				_prevAI.CancelInvoke();
			}
			_currentAI = null;
		}
	}


	public BaseAI currentAI { get{ return _currentAI; } }
	public float distToSelected{ get{ return _distToSelected; } }
}
