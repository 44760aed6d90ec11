/*
 * Spins the object's rigidbody at 10 degrees per second, accumulating the angle from zero.
 */
using UnityEngine;

public class Rotator : MonoBehaviour 
{
    private Rigidbody2D rbody;
    private float angle;

    void Start()
    {
        rbody = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        angle += Time.deltaTime * 10;
        rbody.rotation = angle;
    }
}
