using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs an endless level over two ZombieLayout copies, one at the origin and the next placed
/// _layoutOffset units forward. Reaching a gate raises the level, walks the hero ahead and starts a
/// transition that slides hero and camera into the next layout. The transition then moves that
/// layout back to the origin, swaps the two roles, and regenerates the old layout further ahead for
/// the new level.
/// </summary>
public class Gameplay_Infinte : Gameplay {
    protected ZombieLayout _currentLayoutRoot;
    protected ZombieLayout _nextLayoutRoot;
    
    public float _transitionTime = 4.0f;
    public float _layoutOffset = 20.0f;
    
    public override void Init() {
        base.Init();
        
        if(_currentLayoutRoot == null) {
            // The current layout is the designer-placed default object, with a ZombieLayout added
            // if it has none; the next layout is a clone of that object.
            _currentLayoutRoot = Game.gameplay._defaultLayoutObj.GetComponent<ZombieLayout>();
            if(_currentLayoutRoot == null) {
                _currentLayoutRoot = Game.gameplay._defaultLayoutObj.AddComponent<ZombieLayout>();
            }
        }
        
        if(_nextLayoutRoot == null) {
            GameObject go = (GameObject)GameObject.Instantiate(Game.gameplay._defaultLayoutObj);            
            _nextLayoutRoot = go.GetComponent<ZombieLayout>();
            
            _nextLayoutRoot.transform.position = Vector3.forward * _layoutOffset;
        }
        
        StartCoroutine(PopulateFirstLayouts());
        
        Game.sounds.PlayGameMusic();
    }
    
    public override void End() {
        if(_currentLayoutRoot != null) {
            Destroy(_currentLayoutRoot.gameObject);
        }
        
        if(_nextLayoutRoot != null) {
            Destroy(_nextLayoutRoot.gameObject);
        }
    }
    
    /// <param name="gate"></param>
    /// <param name="userEnt"></param>
    public override void OnUserReachedGate(Gate gate, Entity userEnt) {
        Game.stats.level++;
        // With the default offset of 20, the destination is 29 units forward, past the start of
        // the next layout.
        userEnt.locomotion.SetDest(Vector3.forward * (_layoutOffset + 9.0f), 0.09f, -1, -1, true);
        StartCoroutine(TransitionBetweenLayouts(gate));
    }

    /// <summary>
    /// Replaces the base handler: every active zombie in the current layout switches to EatUser and
    /// the death sequence starts, without the base's win check or game-over panel check.
    /// </summary>
    public override void OnHeroDied(Hero hero) {
        foreach(Entity zombie in _currentLayoutRoot.activeZombies) {
            zombie.ai.SetAI<EatUser>();
        }

        StartCoroutine(DoDeathSequence());
    }
    
    protected IEnumerator PopulateFirstLayouts() {
        // Waits one frame, then generates the current layout for level 0 and the next for level 1.
        yield return null;
        
        _currentLayoutRoot.GenerateObstaclesAndZombies(0);
        _nextLayoutRoot.GenerateObstaclesAndZombies(1);
        
        _currentLayoutRoot.BecomeActive();
    }
    
    protected IEnumerator TransitionBetweenLayouts(Gate gate) {
        float time = 0.0f;
        Vector3 offset = Vector3.forward * _layoutOffset;        
        Entity hero = Game.gameplay._mainEntity;
        
        // Hero and camera target become children of the next layout, so the later move of that
        // layout to the origin carries them along.
        hero.transform.parent = _nextLayoutRoot.transform;
        Vector3 heroStartPos = hero.transform.localPosition;
        hero.locomotion.navMeshAgent.enabled = false;
        hero.locomotion.SetSpeed(0.2f);
        hero.transform.LookAt(_nextLayoutRoot.transform.position + Vector3.forward * -10.0f);
        
        Vector3 oldCamTargetLocalPos = Game.cam.target.localPosition;
        Game.cam.target.parent = _nextLayoutRoot.transform;
        
        while (time < _transitionTime) {
            float pct = time / _transitionTime;
                        
            // With an offset of 20 the next layout sits at z 20, so the start point of old local
            // minus 20 equals the camera target's old world position. Over _transitionTime seconds
            // the target slides 20 units forward to its old local spot inside the new layout.
            Game.cam.target.localPosition = Vector3.Lerp(oldCamTargetLocalPos - offset, oldCamTargetLocalPos, pct);

            // The hero moves toward local z -10, which is world z 10 while the unrotated layout
            // sits at z 20.
            hero.transform.localPosition = Vector3.Lerp(heroStartPos, Vector3.forward * -10.0f, pct);
            
            time += Time.deltaTime;
            yield return null;
        }

        Game.cam.target.localPosition = oldCamTargetLocalPos;

        // Moving the layout to the origin shifts everything parented under it back by the offset
        // in one step, keeping hero and camera where they are relative to it.
        _nextLayoutRoot.transform.position = Vector3.zero;

        ZombieLayout oldCurrentLayoutRoot = _currentLayoutRoot;
        _currentLayoutRoot = _nextLayoutRoot;
        _nextLayoutRoot = oldCurrentLayoutRoot;

        _currentLayoutRoot.BecomeActive();
        // The old current layout becomes the next one: it is cleared, regenerated for the new
        // level and placed ahead again.
        _nextLayoutRoot.DestroyObstaclesAndZombies();
        
        _nextLayoutRoot.GenerateObstaclesAndZombies(Game.stats.level);
        
        _nextLayoutRoot.transform.position = Vector3.forward * _layoutOffset;
        
        gate.ResetGate();

        hero.locomotion.navMeshAgent.enabled = true;
    }

    public override void OnEnter() {
    }
    
    public override void OnExit() {
    }

    public override void OnUpdate() {
    }
}
