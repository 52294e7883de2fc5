/*
 * Keeps registries of live entities: a master set, sets for runners, explodables and tanks, and
 * per-AI-type sets that feed nearest-entity and in-range searches on the XZ plane. RemoveEntity
 * clears an entity from every set. When no villains are left alive or waiting in spawn gates, it
 * tells the missions. The class also hands out load slots that cycle through AI_LOAD_FRAMES,
 * alongside a frame counter that advances once per Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityManager : MonoBehaviour {
	public const int AI_LOAD_FRAMES = 3;
	
	protected int _aiLoadFrame = 0;
	protected int _aiLoadIndex = 0;
	
	protected HashSet<Entity> _entities = new HashSet<Entity>();
	protected HashSet<Entity> _runners = new HashSet<Entity>();
	protected HashSet<Entity> _explodables = new HashSet<Entity>();
	protected HashSet<Entity> _tanks = new HashSet<Entity>();
	protected Entity _currentlySelected;
	protected Dictionary<AiType,HashSet<Entity>> _entsByAiType = new Dictionary<AiType, HashSet<Entity>>();
	
	public HashSet<Entity> entities { get { return _entities; } }
	public HashSet<Entity> runners { get { return _runners; } }
	public HashSet<Entity> explodables { get { return _explodables; } }
	public HashSet<Entity> tanks { get { return _tanks; } }
	public Entity currentlySelected { get { return _currentlySelected; } set { _currentlySelected = value; } }
	
	public int aiLoadFrame { get { return _aiLoadFrame; } }
	
	protected void Update() {
		// With AI_LOAD_FRAMES at 3, the counter cycles 0, 1, 2, 0, and so on.
		_aiLoadFrame = (_aiLoadFrame+1)%AI_LOAD_FRAMES;
	}
	
	public void AddEntity(Entity entity) {
		_entities.Add(entity);
		
		// Only entities with an AI are indexed by type, and a type's set is created the first time
		// that type is seen.
		if(entity.ai) {
			if(!_entsByAiType.ContainsKey(entity.ai._aiType)) {
				_entsByAiType.Add(entity.ai._aiType, new HashSet<Entity>());
			}
			_entsByAiType[entity.ai._aiType].Add(entity);
		}
	}
	
	public void RemoveEntity(Entity entity) {
		_entities.Remove(entity);
		_runners.Remove(entity);
		_explodables.Remove(entity);
		_tanks.Remove(entity);
		
		if(entity.ai) {
			if(_entsByAiType.ContainsKey(entity.ai._aiType)) {
				_entsByAiType[entity.ai._aiType].Remove(entity);
			}
			
			// The entity has already left its type set at this point, so the count covers only the
			// others. The short-circuit skips the count for non-villains.
			if(Game.gameplay != null && entity.ai._aiType == AiType.VILLAIN && GetNumRemainingAiType(AiType.VILLAIN) == 0) {
				Game.gameplay.missions.OnAllVillainsDead();
			}
		}
	}
	
	public int GetNumRemainingAiType(AiType aiType) {
		// Counts live entities of the type. It adds every unspawned slot of each spawn gate whose
		// prefabs hold an AiManager of that type, inactive children included. Game.gameplay must
		// be set.
		int amt = GetAisOfType(aiType).Count;
		
		foreach(SpawnGate gate in Game.gameplay.spawnGates) {
			bool match = false;
			foreach(GameObject obj in gate._prefabs) {
				foreach(AiManager ai in obj.GetComponentsInChildren<AiManager>(true)) {
					if(ai != null && ai._aiType == aiType) {
						match = true;
						break;
					}
				}
			}
			
			if(match) {
				amt += gate.numUnspawned;
			}
		}
		
		return amt;
	}
	
	public Entity GetClosestOfAiType(AiType aiType, Vector3 pos, float maxDist = -1) {
		if(_entsByAiType.ContainsKey(aiType)) {
			// Distances are compared squared, so maxDist is squared too, and a negative maxDist
			// means no limit. Because the test uses <=, ties go to the entity met later in set
			// order.
			float dist = (maxDist < 0 ? float.MaxValue : maxDist*maxDist);
			
			Entity closest = null;
			foreach(Entity e in _entsByAiType[aiType]) {
				float d2 = MathUtil.DistanceSq_XZ(pos,e.position);
				
				if(d2 <= dist) {
					closest = e;
					dist = d2;
				}
			}
			return closest;
		}
		
		return null;
	}
	
	public Entity GetClosestOfAiTypes(List<AiType> aiTypes, Vector3 pos, float maxDist  = -1) {
		float dist = (maxDist < 0 ? float.MaxValue : maxDist*maxDist);
		
		Entity closest = null;
		
		foreach(AiType aiType in aiTypes) {
			if(_entsByAiType.ContainsKey(aiType)) {
				foreach(Entity e in _entsByAiType[aiType]) {
					float d2 = MathUtil.DistanceSq_XZ(pos,e.position);
					
					if(d2 <= dist) {
						closest = e;
						dist = d2;
					}
				}
			}
		}
		
		return closest;
	}
	
	public List<Entity> GetAisOfTypeNear(AiType aiType, Vector3 pos, float maxDist) {
		List<Entity> inRange = new List<Entity>();
		
		if(_entsByAiType.ContainsKey(aiType)) {
			float dist = maxDist*maxDist;
			
			foreach(Entity e in _entsByAiType[aiType]) {
				float d2 = MathUtil.DistanceSq_XZ(pos,e.position);
				
				if(d2 <= dist) {
					inRange.Add(e);
				}
			}
		}
		
		return inRange;
	}
	
	public HashSet<Entity> GetAisOfType(AiType aiType) {
		if(_entsByAiType.ContainsKey(aiType)) {
			return _entsByAiType[aiType];
		}
		return new HashSet<Entity>();
	}
	
	public int GetAiLoadIndex(BaseAI ai) {
		int index = _aiLoadIndex;
		_aiLoadIndex = (_aiLoadIndex+1)%AI_LOAD_FRAMES;
		
		return index;
	}
	
}
