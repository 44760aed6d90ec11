/*
 * Scene-wide pool for bullets and their impact explosions, reached through the static instance. An
 * object counts as free while it is inactive, and callers return it by deactivating it, as
 * Bullet.MarkAsDestroy and ObjectDestroyer do. When no object is free, a new one is instantiated,
 * parented under the pool and kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicObjectPool : MonoBehaviour 
{
    [SerializeField]
    private GameObject bulletPrefab;
    [SerializeField]
    private GameObject bulletExplosionPrefab;

    [SerializeField]
    private List<GameObject> bullets;
    [SerializeField]
    private List<GameObject> bulletsExplosion;

    public static DynamicObjectPool instance;

    void Awake()
    {
        // Only the bullet list is cleared here; the explosion list keeps whatever was assigned in
        // the inspector.
        bullets = new List<GameObject>();
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public GameObject GetBullet(Vector3 position, Quaternion rotation)
    {
        // Linear search for the first inactive bullet; the list only grows.
        GameObject bullet = bullets.Find(x => x.activeInHierarchy == false);

        if (bullet == null)
        {
            bullet = GameObject.Instantiate(bulletPrefab);
            bullets.Add(bullet);
            bullet.transform.SetParent(this.transform);
        }

        bullet.transform.position = position;
        bullet.transform.rotation = rotation;
        bullet.SetActive(true);

        return bullet;
    }

    public GameObject GetBulletExplosion(Vector3 position, Quaternion rotation)
    {
        var explosion = bulletsExplosion.Find(x => x.activeInHierarchy == false);

        if (explosion == null)
        {
            explosion = GameObject.Instantiate(bulletExplosionPrefab);
            bulletsExplosion.Add(explosion);
            explosion.transform.SetParent(this.transform);
        }

        explosion.transform.position = position;
        explosion.transform.rotation = rotation;
        explosion.SetActive(true);

        return explosion;
    }
}
