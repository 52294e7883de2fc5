/*
 * Adds timed phases to the city gameplay. Each TimerSettings counts down on the HUD clock and, as
 * the time left falls, fires its activators, which switch on objects and modules. When a timer
 * runs out the mission manager is told and the next timer starts. The clock starts after the intro
 * dialog completes, or at once when there is no dialog, and it stops on hero death or mission
 * failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class TimedActivator {
    public float _time;
    public List<GameObject> _objsToActivate = new List<GameObject>();
    public List<Module> _modulesToActivate = new List<Module>();

    /// <summary>
    /// Orders larger times first, for example 30, 20, 10.
    /// </summary>
    public static int Sort_Descending(TimedActivator a, TimedActivator b) {
        return (b._time.CompareTo(a._time));
    }
}

[Serializable]
public class TimerSettings {
    public float _timerLength;
    public List<TimedActivator> _activators = new List<TimedActivator>();
    
    public void OnActivated() {
        _activators.Sort(TimedActivator.Sort_Descending);
    }

    /// <summary>
    /// Fires each activator whose time is at or above the time left, stopping at the first one not
    /// yet due; this early stop relies on the descending sort from OnActivated. Fired activators
    /// are removed, so each fires only once. For example, with activators at 30 and 10, a
    /// remainingTime of 29.98 fires the 30 entry and stops at the 10 entry.
    /// </summary>
    public void HandleActivators(float remainingTime) {
        List<TimedActivator> toRemove = null;
        
        foreach(TimedActivator activator in _activators) {
            if(activator._time >= remainingTime) {
                foreach(GameObject go in activator._objsToActivate) {
                    if(go != null) {
                        go.SetActive(true);
                    }
                }

                foreach(Module module in activator._modulesToActivate) {
                    module.enabled = true;
                }

                if(toRemove == null) {
                    toRemove = new List<TimedActivator>();
                }

                toRemove.Add(activator);
            } else {
                break;
            }
        }

        if(toRemove != null) {
            foreach(TimedActivator activator in toRemove) {
                _activators.Remove(activator);
            }
        }
    }
}

public class Gameplay_Survival : Gameplay_City {
    public List<TimerSettings> _timers = new List<TimerSettings>();
    protected int _currentTimerIdx;
    protected Coroutine _clockCoroutine;
    
    public override void Init() {
        // Cleared first so that Gameplay_City.Init does not schedule the dialog. This method
        // schedules it itself, with StartClock as the completion callback.
        _doIntroDialog = false;
        base.Init();

        _camController._followEnt = _mainEntity;

        Game.sounds.PlayGameMusic();

        Game.hud.inGameHUD.SetForSurvival();

        // start a ticking clock
        if(_introDialog != null) {
            Game.hud.inGameHUD._clockLabel.text = string.Empty;
            _introDialog.OnDialogCompleteCallback += StartClock;
            Invoke("StartIntroDialog", 0.2f);

            _isInputAllowed = false;
        } else {
            StartClock();
        }
    }

    protected void StartClock() {
        _clockCoroutine = StartCoroutine(HandleClock());

        _isInputAllowed = true;
    }

    protected IEnumerator HandleClock() {
        // _currentTimerIdx must index into _timers, so the list needs at least one entry when the
        // clock starts.
        TimerSettings currentTimer = _timers[_currentTimerIdx];
        currentTimer.OnActivated();
        float remainingTime = currentTimer._timerLength;
        while(remainingTime > 0.0f) {
            TimeSpan ts = TimeSpan.FromSeconds(remainingTime);
            // Shows minutes and zero-padded seconds; for example, 75.4 seconds left displays as
            // 1:15.
            Game.hud.inGameHUD._clockLabel.text = string.Format("{0}:{1:D2}", ts.Minutes, ts.Seconds);
            // The countdown and its activators pause while a dialog box is showing, and
            // MoveTowards stops exactly at zero.
            if(!Game.hud.dialogBox.gameObject.activeInHierarchy) {
                remainingTime = Mathf.MoveTowards(remainingTime, 0.0f, Time.deltaTime);
                currentTimer.HandleActivators(remainingTime);
            }

            yield return null;
        }

        OnTimeComplete();
    }

    protected void OnTimeComplete() {
        missions.OnTimeComplete(this);
        _currentTimerIdx++;
        
        // After the last timer, no new clock is started.
        if(_currentTimerIdx < _timers.Count) {
            _clockCoroutine = StartCoroutine(HandleClock());
        }
    }

    public override void OnHeroDied(Hero hero) {
        base.OnHeroDied(hero);

        // Stopped after the base handler runs, so the clock no longer ticks or fires activators
        // during the failure sequence.
        if(_clockCoroutine != null) {
            StopCoroutine(_clockCoroutine);
            _clockCoroutine = null;
        }
    }

    public override void OnMissionFailed() {
        base.OnMissionFailed();

        if(_clockCoroutine != null) {
            StopCoroutine(_clockCoroutine);
            _clockCoroutine = null;
        }
    }
}
