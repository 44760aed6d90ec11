/*
 * Turns a press and drag on a UI collider into two axis values clamped to a unit circle. The press
 * handler records the touch id and builds a camera-facing plane through the touch point. The drag
 * handler raycasts later touch positions onto that plane and moves the transform by the scaled
 * world delta, clamped to _radius around its local origin. Each frame while pressed, LateUpdate
 * reports localPosition divided by _radius to the callbacks set through Listen. After release it
 * starts one tween back to the origin and reports zero.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Acme.Joys
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Collider2D))]
    public class Stick : MonoBehaviour
    {
        private Transform _target;
        private Plane _plane;
        private Vector3 _previous;
        private Bounds _bounds;
        /// <summary>
        /// Drag deltas are scaled by 1.8 on local x and y and lose their z, so a 10-unit finger
        /// move along local x moves the knob 18 units.
        /// </summary>
        private readonly Vector3 _dragMovement = new Vector3(1.8f, 1.8f, 0f);

        /// <summary>
        /// Only the touch that started the press can drag the knob or release it.
        /// </summary>
        private int _touchId;

        /// <summary>
        /// True once a return tween has been started or the component was disabled, so LateUpdate
        /// starts at most one tween per release and the next press kills any tween still running.
        /// </summary>
        private bool _animated;
        private bool _pressed;

        private Action<float> _axisX;
        private Action<float> _axisY;

        [SerializeField]
        private float _duration = 0.45f;

        [SerializeField]
        private Ease _ease = Ease.OutElastic;

        [SerializeField]
        private float _radius = 140f;

        /// <summary>
        /// Move compares squared lengths against this value; Start sets it to _radius squared, so
        /// 140 gives 19600.
        /// </summary>
        private float _sqrRadius = 140f;

        public void Listen(Action<float> X, Action<float> Y)
        {
            _axisX = X;
            _axisY = Y;
        }

        void Start()
        {
            _target = transform;
            _sqrRadius = _radius * _radius;
        }

        void OnDisable()
        {
            // Keeps LateUpdate from starting a new return tween after re-enabling; the next press
            // still calls DOKill.
            _animated = true;
        }

        private void OnPress(bool pressed)
        {
            // NGUI reports the right and middle mouse buttons as -2 and -3, and those presses are
            // ignored.
            if (UICamera.currentTouchID == -2 || UICamera.currentTouchID == -3)
            {
                return;
            }

            float t = Time.timeScale;
            // Presses are ignored while time runs at a tiny non-zero scale such as 0.005, but
            // accepted at 0 and at normal speeds.
            if (t < 0.01f && t != 0f) return;

            if (enabled && NGUITools.GetActive(gameObject) && _target != null)
            {
                if (pressed)
                {
                    // A second press while one is held does not take over the stick.
                    if (!_pressed)
                    {
                        _touchId = UICamera.currentTouchID;
                        _pressed = true;

                        _previous = _target.position;

                        if (_animated)
                        {
                            // Stops the return tween so it does not pull against the new drag.
                            _target.DOKill();
                        }

                        _animated = false;
                        CancelMovement();

                        // The plane's normal points toward the camera and it passes through the
                        // touched world point, so every later drag ray meets the same plane.
                        _plane = new Plane(UICamera.currentCamera.transform.rotation * Vector3.back,
                            UICamera.lastWorldPosition);
                    }
                }
                else if (_pressed && _touchId == UICamera.currentTouchID)
                {
                    _pressed = false;
                }
            }
        }

        private void OnDrag(Vector2 delta)
        {
            if (_pressed && _touchId == UICamera.currentTouchID && enabled &&
                NGUITools.GetActive(gameObject) && _target != null)
            {
                // Lets NGUI judge by drag distance whether the release still counts as a click.
                UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

                Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);

                float distance;

                // A ray that never meets the plane moves nothing.
                if (_plane.Raycast(ray, out distance))
                {
                    Vector3 currentPosition = ray.GetPoint(distance);
                    Vector3 movement = currentPosition - _previous;
                    // _previous starts at the knob's position, so the first drag moves the knob by
                    // its offset to the touch point, scaled.
                    _previous = currentPosition;

                    if (movement.x != 0f || movement.y != 0f)
                    {
                        // The delta goes into local space for the per-axis scale and back to world
                        // space, because Move expects a world delta.
                        movement = _target.InverseTransformDirection(movement);
                        movement.Scale(_dragMovement);
                        movement = _target.TransformDirection(movement);
                    }

                    Move(movement);
                }
            }
        }

        private void LateUpdate()
        {
            if (!_pressed)
            {
                // With zero duration no tween starts and the knob stays where it was released.
                if (!_animated && _duration > 0f)
                {
                    _target.DOLocalMove(Vector3.zero, _duration).SetEase(_ease);
                }
                _animated = true;
                Notify(0f, 0f);
            }
            else
            {
                // A local position of (70, 0) with radius 140 gives 0.5; (140, 140) gives a length
                // above 1 and is normalized to about (0.707, 0.707).
                var point = _target.localPosition / _radius;
                if (point.sqrMagnitude > 1f)
                {
                    point.Normalize();
                }

                Notify(point.x, point.y);
            }
        }

        /// <summary>
        /// Each callback may be null and is then skipped; x is always reported before y.
        /// </summary>
        void Notify(float x, float y)
        {
            if (_axisX != null)
            {
                _axisX(x);
            }

            if (_axisY != null)
            {
                _axisY(y);
            }
        }

        void Move(Vector3 worldDelta)
        {
            _target.position += worldDelta;
            var size = _target.localPosition;

            // With radius 140, a local position of (200, 0) has a squared length of 40000, above
            // 19600, so it becomes (140, 0); z takes part in the length and is scaled as well.
            if (size.sqrMagnitude > _sqrRadius)
            {
                _target.localPosition = size.normalized * _radius;
            }
        }

        /// <summary>
        /// Rounds each local coordinate to the nearest whole unit, so (12.6, -3.4, 0) becomes (13,
        /// -3, 0); it does nothing before Start has set _target.
        /// </summary>
        public void CancelMovement()
        {
            if (_target != null)
            {
                var size = _target.localPosition;
                size.x = Mathf.RoundToInt(size.x);
                size.y = Mathf.RoundToInt(size.y);
                size.z = Mathf.RoundToInt(size.z);
                _target.localPosition = size;
            }
        }
    }
}
