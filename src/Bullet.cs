/*
 * Moves a pooled projectile along its facing direction each frame and raycasts ahead for players,
 * bots and walls. On a hit it applies damage that falls off with distance (see CalcPower) and
 * spawns a pooled explosion. SetParams must be called after the pool hands the bullet out.
 * MarkAsDestroy deactivates the bullet and clears its per-shot state so the pool can reuse it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bullet : MonoBehaviour
{
    [SerializeField]
    private LayerMask maskHit;

    [SerializeField]
    private GameObject bulletExplosion;

    /// <summary>
    /// Colliders already hit by this shot, which stops a penetrating bullet from hitting the same
    /// target on consecutive frames.
    /// </summary>
    private List<GameObject> hitTargets = new List<GameObject>();

    private string owner;
    private string team;
    private int ownerID;

    private float speed;
    private float powerMax;
    private float powerMin;
    private float lifeTime;

    private float dropStart;
    private float dropEnd; //when it start start drop damage from line to line

    private bool penetration = false;

    /// <summary>
    /// Accumulates distance travelled (speed × deltaTime), not seconds, so lifeTime, dropStart and
    /// dropEnd are all compared in world units.
    /// </summary>
    private float currentLifeTime = 0;
    private readonly float bulletExplosionOffset = 0.3f;

    private AnimationClip animClip;

    void Update()
    {
        float moveDelta = Time.deltaTime * speed;
      
        // The ray reaches 0.35 beyond this frame's step, so a target just ahead is caught before
        // the bullet moves past it.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.right, moveDelta + 0.35f, maskHit);

        if (hit)
        {
            if(!hitTargets.Contains(hit.collider.gameObject))
            {
                hitTargets.Add(hit.collider.gameObject);
                // Pulls the impact point back by that same 0.35 margin before it is used to place
                // the explosion.
                hit.point -= (Vector2)transform.right * 0.35f;
                OnHit(hit);
            }
        }

        transform.position += transform.right * moveDelta;
        currentLifeTime += moveDelta;

        if (currentLifeTime > lifeTime)
        {
            MarkAsDestroy();
        }
    }

    public void MarkAsDestroy()
    {
        // A fresh list and zeroed distance reset the bullet for its next use from the pool.
        hitTargets = new List<GameObject>();
        currentLifeTime = 0;      
        gameObject.SetActive(false);
    }

    private void OnHit(RaycastHit2D hit)
    {
        if (hit.collider.tag == "Player")
        {
            var player = hit.collider.GetComponent<PlayerController>();

            // Teammates are ignored without stopping the bullet, and they were already added to
            // hitTargets, so they are not checked again.
            if (player.Team == team)
            {
                return;
            }

            // Every client simulates the same bullet, but only the client owning the hit player
            // applies the damage, so it is counted once.
            if (player.photonView.isMine)
            {
                float power = CalcPower();
                
                player.GetShot(owner, ownerID, power);
            }

            if (!penetration)
            {
                MarkAsDestroy();
                var explosion = DynamicObjectPool.instance.GetBulletExplosion((Vector3)hit.point + transform.right * bulletExplosionOffset, transform.rotation);
                explosion.GetComponent<Animator>().Play(animClip.name);
            }
        }
        else if(hit.collider.tag == "Bot")
        {
            BotController bot = hit.collider.GetComponent<BotController>();

            if (bot.Team == team)
            {
                return;
            }

            // Unlike players, bots take damage on every client that simulates the bullet, with no
            // ownership check.
            float power = CalcPower();

            bot.GetShot(owner, ownerID, power);

            if (!penetration)
            {
                MarkAsDestroy();
                var explosion = DynamicObjectPool.instance.GetBulletExplosion((Vector3)hit.point + transform.right * bulletExplosionOffset, transform.rotation);
                explosion.GetComponent<Animator>().Play(animClip.name);
            }
        }
        else if(hit.collider.tag == "Wall")
        {
            // Walls stop every bullet, penetrating or not.
            MarkAsDestroy();
            var explosion = DynamicObjectPool.instance.GetBulletExplosion((Vector3)hit.point + transform.right * bulletExplosionOffset, transform.rotation);
            explosion.GetComponent<Animator>().Play(animClip.name);
        }
    }

    /// <summary>
    /// Gives full damage before dropStart, minimum damage after dropEnd, and a linear drop in
    /// between. Example: powerMax 50, powerMin 20, dropStart 5, dropEnd 15 at distance 10 gives 50
    /// − (5/10)·30 = 35.
    /// </summary>
    private float CalcPower()
    {
        if (currentLifeTime < dropStart)
        {
            return powerMax;
        }

        if (currentLifeTime >= dropStart && currentLifeTime < dropEnd)
        {
            return powerMax - (((currentLifeTime - dropStart) / (dropEnd - dropStart)) * (powerMax - powerMin));       
        }

        return powerMin;
    }

    /// <summary>
    /// Called by PlayerController.Shoot right after the bullet is taken from the pool; the sprite
    /// and impact clip come from the weapon type.
    /// </summary>
    public void SetParams(string _team, string _owner, int _ownerID, float _powerMin, float _powerMax, float _speed, float _lifeTime, bool _penetration, float _dropStart, float _dropEnd, Sprite sprite, AnimationClip clip)
    {
        team = _team;
        owner = _owner;
        ownerID = _ownerID;
        powerMin = _powerMin;
        powerMax = _powerMax;
        speed = _speed;
        lifeTime = _lifeTime;
        penetration = _penetration;
        dropStart = _dropStart;
        dropEnd = _dropEnd;
        GetComponent<SpriteRenderer>().sprite = sprite;
        
        animClip = clip;
    }
}
