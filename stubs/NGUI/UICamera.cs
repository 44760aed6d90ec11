// Stand-in for NGUI (UICamera): the current touch, set by the host before it sends OnPress or OnDrag.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification
    {
        None,
        Always,
        BasedOnDelta,
    }

    public class MouseOrTouch
    {
        public Vector2 pos;
        public ClickNotification clickNotification = ClickNotification.Always;
    }

    public static int currentTouchID = -100;
    public static Camera currentCamera;
    public static Vector3 lastWorldPosition;
    public static MouseOrTouch currentTouch;
}
