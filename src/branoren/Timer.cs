/*
 * Frame-driven timers with event dispatch: a Timer joins the TimerSingleton's list on start and
 * leaves it on stop, and the singleton's Update feeds every listed timer the frame's deltaTime.
 * Each time the accumulated time exceeds the delay, the timer counts up and dispatches "timer",
 * and after repeatCount ticks it stops itself and dispatches "timerComplete". A TimerSingleton
 * must exist in the scene before start, stop or running are used, or instance throws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace branoren {
    [AddComponentMenu("Scripts/Utils/TimerSingleton")]
    public class TimerSingleton : MonoBehaviour {

        private static TimerSingleton _instance;

        private List<Timer> timerList = new List<Timer>();

        /// <summary>
        /// A second TimerSingleton throws, which keeps one shared list.
        /// </summary>
        public void Awake() {
            if (_instance != null) {
                throw new UnityException("TimerSingleton instance is already initialized.");
            }
            _instance = this;
        }
        /// <summary>
        /// Adding a timer already in the list is ignored and returns false, so calling start twice
        /// does not double its ticks.
        /// </summary>
        public bool add(Timer timer) {
            if (timerList.Contains(timer) == false) {
                timerList.Add(timer);
                return true;
            }
            return false;
        }
        public bool contains(Timer timer) {
            return timerList.Contains(timer);
        }
        public bool remove(Timer timer) {
            return timerList.Remove(timer);
        }
        public void clear() {
            timerList.Clear();
        }
        public static TimerSingleton instance {
            get {
                if (_instance != null) {
                    return _instance;
                }
                throw new UnityException("TimerSingleton instance is not initialized.");
            }
        }

        public void Update() {
            // Indexed loop because timers remove themselves from this list during their own
            // update; the index then steps back, so the next timer is not skipped.
            for (var i = 0; i < timerList.Count; i++) {
                Timer timer = timerList[i];
                timer.update(Time.deltaTime);
                if (i < timerList.Count && timerList[i] != timer) i--;
            }
        }
    }
    public class Timer : EventDispatcher {
	    private float delayCounter;
        private int _currentCount;
        private int _repeatCount;
        private float _delay;

        public Timer(int delay, int repeatCount = 0) : base(null) {
            this.delay = delay;
            this.repeatCount = repeatCount;
        }

        public int currentCount {
            get { return _currentCount; }
        }
        public int delay {
            // Stored in seconds and exposed in milliseconds: 250 becomes 0.25 s.
            get { return (int) (_delay*1000.0f); }
            set { _delay = value/1000.0f; }
        }
        public int repeatCount {
            get { return _repeatCount; }
            set { _repeatCount = value; }
        }
        public bool running {
            get { return TimerSingleton.instance.contains(this); }
        }

        public void reset() {
            stop();
            _currentCount = 0;
        }
        /// <summary>
        /// Restarts the delay but keeps currentCount, so a completed timer restarted without reset
        /// passes its repeat limit on the first tick and stops again.
        /// </summary>
        public void start() {
			delayCounter = 0.0f;
            TimerSingleton.instance.add(this);
        }
        public void stop() {
            TimerSingleton.instance.remove(this);
        }
        
        public void update(float deltaTime) {
            delayCounter += deltaTime;
            // Strict comparison: with a 0.25 s delay and 0.02 s frames, the thirteenth frame (0.26
            // s) fires, and zeroing drops the 0.01 s overshoot.
            if (delayCounter > _delay) {
                delayCounter = 0.0f;
                _currentCount++;
                if (willTrigger("timer") == true) {
                    dispatchEvent(new TimerEvent("timer"));
                }
                // A repeatCount of 0 never stops on its own.
                if (repeatCount > 0 && repeatCount <= currentCount) {
                    stop();
                    if (willTrigger("timerComplete") == true) {
                        dispatchEvent(new TimerEvent("timerComplete"));
                    }
                }
            }
        }
    }
}
