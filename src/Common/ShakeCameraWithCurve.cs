/*
 * Shakes a camera around the position it held when a shake began, for a random number of steps
 * (Count mode) or a random duration (Time mode). Update calls ShakeWithCount and ShakeCameraTime
 * on a fixed interval to pick new targets. MoveToTarget carries the camera from the previous
 * target toward the current one, either snapping there or, with Smooth, moving at a speed scaled
 * by MovePositionCurve. Once both counters are zero, the camera settles on its last target.
 */
using UnityEngine;

namespace CommonScripts.Common {
    public class ShakeCameraWithCurve : MonoBehaviour {
        /// <summary>
        /// Maximum offset from the origin on each step. Count mode uses it as a random scalar along
        /// (1,1,1), and Time mode uses it as a radius in the XY plane.
        /// </summary>
        public float ShakeRadio = 0.2f;

        /// <summary>
        /// These are bounds for Random.Range with ints, whose upper bound is exclusive, so with 2
        /// and 20 a shake gets 2 to 19 steps.
        /// </summary>
        public int ShakeCountMax = 20;
        public int ShakeCountMin = 2;

        public float ShakeTimeMax = 2f;
        public float ShakeTimeMin = 0.5f;

        /// <summary>
        /// Seconds between target changes; Count mode also multiplies this by the step count to get
        /// the shake's total span for the clamp curve style.
        /// </summary>
        public float ChangeTargetPositionInterval = 0.5f;

        public bool IsCanShake;

        public enum ShakeMode {
            Time,
            Count
        }

        private int _shakeCount;
        private Vector3 _originalPos;

        private float _shakeTime;

        public float MoveSpd = 10f;

        public bool Smooth;

        public AnimationCurve MovePositionCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 0.5f), new Keyframe(1, 1));

        public enum Style {
            none,
            loop,
            pingPong,
            clamp
        } 

        private float _shakeDuration;

        public Style CurveStyle = Style.clamp;
        private float _curveTime = 1f;
        private float _shakeTotalTime = 1f;

        private Vector3 _targetPosition;
        private Vector3 _oldPosition;

        public ShakeMode Mode = ShakeMode.Count;

        [SerializeField] private Camera _camera;

        public bool IgnoreTimescale;

        private float _lastTime;
        private float _lastDeltaTime;

        private void Awake() {
            if (!_camera) {
                _camera = GetComponent<Camera>();
            }

            if (!_camera) {
                Debug.LogError("ShakeCamera need a Camera Component!:::"+this.gameObject);
                return;
            }
            
            MethodCache.BindMethods(this, null);

            if (ShakeCountMax < ShakeCountMin) {
                ShakeCountMax = ShakeCountMin;
            }
            
            if (ShakeTimeMax < ShakeTimeMin) {
                ShakeTimeMax = ShakeTimeMin;
            }
            
            _targetPosition = _oldPosition = _originalPos = _camera.transform.position;
            _curveTime = MovePositionCurve[MovePositionCurve.length-1].time;

            _lastTime = IgnoreTimescale ? Time.realtimeSinceStartup : Time.time;
            _lastDeltaTime = Time.realtimeSinceStartup;
        }

        void OnEnable()
        {
            if (!_camera)
            {
                return;
            }

            // Re-enabling captures the current position, so an origin from before the object was
            // disabled is not reused.
            _targetPosition = _oldPosition = _originalPos = _camera.transform.position;
        }

        /// <summary>
        /// Returns true when the camera has reached or passed the target. Smooth moves along the
        /// old-to-target direction by MoveSpd * deltaTime * curve value, so a curve value of zero
        /// stalls the move.
        /// </summary>
        private bool MoveToTarget(float deltaTime) {
            if (Smooth) {
                _shakeDuration += deltaTime;

                float t = 0;
                switch (CurveStyle) {
                    case Style.clamp:
                        // Maps elapsed shake time onto the curve's length: 10 steps at 0.5 s give
                        // a 5 s total, so after 2.5 s a 1 s curve is evaluated at 0.5.
                        t = _shakeDuration*_curveTime / _shakeTotalTime;
                        break;
                    case Style.loop:
                        // Loop wraps both t and the accumulator by one curve length, so 1.2 s on a
                        // 1 s curve becomes 0.2.
                        t += _shakeDuration;
                        if(t > _curveTime) {
                            t -= _curveTime;
                            _shakeDuration -= _curveTime;
                        }
                       break;
                    case Style.pingPong:
                        t += _shakeDuration;
                        // Between one and two curve lengths the time runs backward, so 1.3 on a 1
                        // s curve gives 0.7; beyond two lengths it wraps back to the start.
                        if(t > _curveTime) {
                            if(t > _curveTime*2f) {
                                t -= (_curveTime*2f);
                                _shakeDuration -= (_curveTime*2f);
                            }
                            else {
                                t = _curveTime-(t-_curveTime);
                            }
                        }
                        break;
                    default:
                        t = _shakeDuration*_curveTime / _shakeTotalTime;
                        break;
                }
                _camera.transform.position += (_targetPosition-_oldPosition).normalized * MoveSpd  * deltaTime * MovePositionCurve.Evaluate(t);
                // A non-positive dot product means the camera is at or beyond the target along the
                // old-to-target direction, which also catches an overshoot within one frame.
                return Vector3.Dot(_targetPosition - _camera.transform.position, _targetPosition - _oldPosition) <= 0;
            }

            _camera.transform.position = _targetPosition;
            return true;
        }
        
        
        private void Update() {
            if (!_camera) {
                return;
            }

            // Elapsed time since the last target change; it is read from the unscaled clock when
            // IgnoreTimescale is set, so a zero timeScale does not stop the shake.
            float interval = Time.time - _lastTime;
            if (IgnoreTimescale) {
                interval = Time.realtimeSinceStartup - _lastTime;
            }
            
            // Both step methods run on each interval, and each does nothing once its own counter
            // has reached zero.
            if (interval >= ChangeTargetPositionInterval) {
                ShakeWithCount();
                ShakeCameraTime(interval);
                _lastTime = IgnoreTimescale ? Time.realtimeSinceStartup : Time.time;
            }
            
            float deltaTime = Time.deltaTime;
            if (IgnoreTimescale) {
                deltaTime = Time.realtimeSinceStartup - _lastDeltaTime;
                _lastDeltaTime = Time.realtimeSinceStartup;
            }
            
            // After the shake, the camera still finishes travelling to its final target (the
            // origin) and then snaps exactly onto it.
            if (IsShakingStoped()) {
                if (_targetPosition.Equals(_camera.transform.position)) {
                    return;
                }
                
                if (MoveToTarget(deltaTime)) {
                    _camera.transform.position = _targetPosition;
                }
            }
            else {
                // In Smooth mode, reaching a target before the interval is up picks the next one at
                // once and restarts the interval clock. Without Smooth every move arrives at once, so
                // targets change only on the interval.
                if (MoveToTarget(deltaTime) && Smooth && interval < ChangeTargetPositionInterval) {
                    ShakeWithCount();
                    ShakeCameraTime(interval);
                    _lastTime = IgnoreTimescale ? Time.realtimeSinceStartup : Time.time;
                }
            }
        }

        [DelegateReg(DelegateRegAttribute.InitType.ON_ENABLE, ShakeCameraMsg.DefaultShakeCamera)]
        void OnShakeCamera() {
            switch (Mode) {
                case ShakeMode.Time:
                    ShakeCameraWithTime();
                    break;
                case ShakeMode.Count:
                    ShakeCameraWithCount();
                    break;
            }
        }

        public void ShakeCameraWithCount() {
            if (!_camera) {
                return;
            }
            
            _originalPos = _camera.transform.position;
            _shakeCount = Random.Range(ShakeCountMin, ShakeCountMax);
            _shakeDuration = 0;
            _oldPosition = _originalPos;
            _shakeTotalTime = _shakeCount * ChangeTargetPositionInterval;
        }

        /// <summary>
        /// Will be called per ChangeTargetPositionInterval seconds
        /// </summary>
        void ShakeWithCount() {
            if (_shakeCount > 0) {
                --_shakeCount;
                float tempShakeRatio = Random.Range(-ShakeRadio, ShakeRadio);
                _oldPosition = _targetPosition;
                // The last step targets the origin so the shake ends where it began; with three
                // steps the targets are offset, offset, origin.
                if (_shakeCount == 0) {
                    _targetPosition = _originalPos;
                } else {
                    _targetPosition = _originalPos + Vector3.one * tempShakeRatio;
                }
            }
        }


        public void ShakeCameraWithTime() {
            if (!_camera) {
                return;
            }
            
            _originalPos = _camera.transform.position;
            _oldPosition = _originalPos;

            _shakeTime = Random.Range(ShakeTimeMin, ShakeTimeMax);
            _shakeDuration = 0;
            _shakeTotalTime = _shakeTime;
        }

        /// <summary>
        /// Will be called per ChangeTargetPositionInterval seconds
        /// </summary>
        void ShakeCameraTime(float intervalTime) {
            if (_shakeTime > 0f) {
                var shakePos = UnityEngine.Random.insideUnitCircle*ShakeRadio;
                _oldPosition = _targetPosition;
                _targetPosition = _originalPos + new Vector3(shakePos.x, shakePos.y, 0);
                _shakeTime -= intervalTime;
                // The small threshold absorbs float error, and the final step replaces the random
                // offset with the origin.
                if (_shakeTime <= 0.000001f) {
                    _shakeTime = 0;
                    _targetPosition = _originalPos;
                }
            }
        }

        bool IsShakingStoped() {
            // Shaking counts as stopped only when both the step count and the remaining time are
            // zero.
            return _shakeCount == 0 && System.Math.Abs(_shakeTime) < 0.000001f;
        }
    }
}
