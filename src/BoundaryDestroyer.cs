/*
 * Objects leaving this trigger are removed: bullets are deactivated for pool reuse, and anything
 * else is destroyed.
 */
using UnityEngine;

public class BoundaryDestroyer : MonoBehaviour 
{
    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Bullet")
            collision.GetComponent<Bullet>().MarkAsDestroy();
        else
            Destroy(collision.gameObject);
    }
}
