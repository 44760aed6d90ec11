using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    private GameObject target;

    public float smooth;
    public float koef = 2;

    private Vector3 specificVector;
    private Vector3 offsetDirection;

    private Camera cam;

    private PlayerAxis axises;

    private float dx, dy;

    void Awake()
    {
        cam = GetComponent<Camera>();
    }
    
    void FixedUpdate()
    {
        if (target)
        {
            dx = axises.lookFront.Value;
            dy = axises.lookSideways.Value;

            offsetDirection = new Vector3(dx, dy).normalized;
            specificVector = new Vector3((float)target.transform.position.x, (float)target.transform.position.y, transform.position.z) + offsetDirection * koef;

            transform.position = Vector3.Lerp(transform.position, specificVector, smooth * Time.deltaTime);
        }
    }

    public void EnableFollowing(GameObject _target, float zoom, PlayerAxis _axises)
    {
        target = _target;
        axises = _axises;

        cam.orthographicSize = zoom;

        transform.position = new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z);
    }
}
