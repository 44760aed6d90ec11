/*
 * Each time the object is enabled, deactivates it again after lifeTime seconds, which marks pooled
 * objects as free for reuse.
 */
using UnityEngine;
using System.Collections;

public class ObjectDestroyer : MonoBehaviour
{
    [SerializeField]
    private float lifeTime;

    void OnEnable()
    {
        StartCoroutine(MarkAsDestroy());
    }

    IEnumerator MarkAsDestroy()
    {
        yield return new WaitForSeconds(lifeTime);
        gameObject.SetActive(false);
    }
}
