/*
 * Interpolates between two values over a duration, passing each value to tweenCallback, then
 * dispatches complete once. It keeps no clock, so the owner must call update with elapsed time.
 */
using UnityEngine;

namespace branoren
{
    /// <summary>
    /// Tween.
    /// </summary>
    public class TweenLite : EventDispatcher
    {
        /// <summary>
        /// Progress from 0 to 1; each update adds dt / time, e.g. time 2 and dt 0.5 add 0.25.
        /// </summary>
        float counter;
        float time;
        object valueFrom;
        object valueTo;

        TweenCallback tweenCallback;

        /// <summary>
        /// Starts true, so a new tween runs on its first update.
        /// </summary>
        bool _isPlaying = true;

        /// <summary>
        /// Set once complete is dispatched, so it fires once; play() clears it.
        /// </summary>
        bool _isComplete = false;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public TweenLite(object valueFrom, object valueTo, float time, TweenCallback tweenCallback)
            : base(null)
        {
            this.valueFrom = valueFrom;
            this.valueTo = valueTo;
            this.time = time;
            this.tweenCallback = tweenCallback;
            
            counter = 0f;
        }

        public bool isPlaying {
            get {
                return _isPlaying;
            }
        }

        public void play()
        {
            // counter is not reset, so play resumes from where the tween stood.
            _isPlaying = true;
            _isComplete = false;
        }
        
        public void stop()
        {
            _isPlaying = false;
        }
        
        public void update(float dt)
        {
            if (isPlaying && counter < 1)
            {
                // Lerp clamps its factor to 1, so an overshooting last step lands exactly on
                // valueTo.
                counter += dt / time;
                
                if (valueFrom is Vector3)
                {
                    Vector3 position = Vector3.Lerp((Vector3)valueFrom, (Vector3)valueTo, counter);
                    tweenCallback(position);
                }
                else if (valueFrom is Quaternion)
                {
                    Quaternion quaternion = Quaternion.Lerp((Quaternion)valueFrom, (Quaternion)valueTo, counter);
                    tweenCallback(quaternion);
                }
                else if (valueFrom is float)
                {
                    float value = Mathf.Lerp((float)valueFrom, (float)valueTo, counter);
                    tweenCallback(value);
                }
                else
                {
                    // Any other type is unboxed as int, so a value that is not exactly an int
                    // throws InvalidCastException.
                    float value = Mathf.Lerp((int)valueFrom, (int)valueTo, counter);
                    tweenCallback(value);
                }
            }
            else if (!_isComplete)
            {
                // Also fires once the tween is stopped, not only when it has finished.
                _isComplete = true;
                dispatchEvent(new CustomEvent("complete"));
            }
        }
    }
}
