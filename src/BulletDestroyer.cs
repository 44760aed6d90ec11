/*
 * Deactivates any bullet entering this trigger, returning it to the pool instead of destroying it.
 */
using UnityEngine;

public class BulletDestroyer : MonoBehaviour 
{
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Bullet")
        {
            collision.GetComponent<Bullet>().MarkAsDestroy();
        }
    }
}
