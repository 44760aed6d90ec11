using UnityEngine;

public class BoundaryDestroyer : MonoBehaviour 
{
    void OnTriggerExit2D(Collider2D collision)
    {
        Destroy(collision.gameObject);
    }
}
