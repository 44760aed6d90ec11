/*
 * Smoothly follows the player set by EnableFollowing, leaning the view toward the aim direction
 * read from that player's look axes. It does nothing until a target is set.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    private GameObject target;

    public float smooth;
    public float koef = 2;

    private Vector3 followPosition;
    private Vector3 offsetDirection;

    private Camera cam;

    private PlayerAxis axes;

    private float dx, dy;

    void Awake()
    {
        cam = GetComponent<Camera>();
    }
    
    /// <summary>
    /// The aim input is normalized, so any tilt shifts the camera by exactly koef units; with no
    /// aim input the offset is zero.
    /// </summary>
    void FixedUpdate()
    {
        if (target)
        {
            dx = axes.lookFront.Value;
            dy = axes.lookSideways.Value;

            offsetDirection = new Vector3(dx, dy).normalized;
            followPosition = new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z) + offsetDirection * koef;

            transform.position = Vector3.Lerp(transform.position, followPosition, smooth * Time.deltaTime);
        }
    }

    public void EnableFollowing(GameObject _target, float zoom, PlayerAxis _axes)
    {
        target = _target;
        axes = _axes;

        cam.orthographicSize = zoom;

        // Snaps to the target at once, so the first frames don't lerp from the previous camera
        // position.
        transform.position = new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z);
    }
}
