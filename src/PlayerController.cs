/*
 * Drives one networked player: the owning client reads PlayerAxis input to aim, move and fire,
 * while remote copies only mirror the health sent through OnPhotonSerializeView. Firing goes
 * through the Shoot RPC, so every client spawns the same pooled bullets locally; bullets call
 * GetShot back only on the client that owns the hit player. Initialize must run on the owning
 * client before input is processed, because it sets the axes, weapon stats and magazine. Ammo,
 * reload and cooldown are tracked with coroutines and flags, and UI is updated through events and
 * a PlayerInfoFollow label.
 */
using UnityEngine;
using System.Collections;
using Photon;
using Acme.Obscured;
using DG.Tweening;

public class PlayerController : Photon.PunBehaviour
{
    public delegate void Dead(string by, int id);
    /// <summary>
    /// Raised from GetShot when health first drops to zero or below; carries the killer's name and
    /// ID.
    /// </summary>
    public event Dead KillEvent;

    public delegate void ShotBullet(float current, float total);
    /// <summary>
    /// Raised with the current ammo and magazine size after each shot and reload. It is invoked
    /// without a null check, so a subscriber must exist before Initialize runs.
    /// </summary>
    public event ShotBullet ShotEvent;

    public delegate void CommonMethodParam(float count);
    public event CommonMethodParam ReloadEvent;

    public delegate void CommonMethod();
    public event CommonMethod UpdateMoneyEvent;

    [Space(20)]
    [SerializeField]
    private GameObject deathBodyPrefab;
    [SerializeField]
    private GameObject playerUIPrefab;
    [Space(20)]
    [SerializeField]
    private GameObject spawnPoint;
    [SerializeField]
    private GameObject crosshair;
    [Space(20)]
    [SerializeField]
    private Sprite redTeamSprite;
    [SerializeField]
    private Sprite blueTeamSprite;
    [Space(20)]
    [SerializeField]
    private SpriteRenderer weaponSprite;
    [SerializeField]
    private LayerMask wallMask;

    private AudioClip[] audioSteps;
    private AudioClip[] audioHits;

    /// <summary>
    /// ObscuredFloat keeps these values encrypted in memory; they convert implicitly to and from
    /// float in the arithmetic below.
    /// </summary>
    private ObscuredFloat MAX_HEALTH = 100;
    private ObscuredFloat health;
    private ObscuredFloat speed = 4;
        
    //storable variables
    private string team;
    /// <summary>
    /// Last health value pushed to the health bar on remote copies, compared each physics step to
    /// detect a synced change.
    /// </summary>
    private float oldHP;
    private float money; 

    //references
    private PlayerInfoFollow playerUI;
    private PlayerAxis playerAxis;

    private AudioSource audioSrc;
    private AudioSource stepsAudioSrc;

    /// <summary>
    /// The setter ignores its value, so team is set only in Start.
    /// </summary>
    public string Team { get { return team; } set{}}

    private Rigidbody2D rbody;

    Weapon weapon;
    int weaponLevel;

    Coroutine stepsCoroutine;

    bool isWalking = false;
    bool allowToShoot = true;
    bool isAiming = false;
    float dx, dy;
    bool reloading = false;

    bool destroyed = false;

    float firerate;
    float totalBullets;
    float currentBullets;
    float reloadTime;

    void Awake()
    {
        rbody = GetComponent<Rigidbody2D>();
        // The first AudioSource plays shots, reloads and hits; the second is kept for footsteps so
        // steps don't cut off other sounds.
        audioSrc = GetComponents<AudioSource>()[0];
        stepsAudioSrc = GetComponents<AudioSource>()[1];
    }

    /// <summary>
    /// Starts true so the player is protected from the first frame; StartSpawningImmortality clears
    /// it after immortalTime seconds.
    /// </summary>
    bool immortal = true;
    float immortalTime = 3;

    void EnableImmortality()
    {
        immortal = true;
        GetComponent<ImmortalAnim>().enabled = true;
    }

    void DisableImmortality()
    {
        immortal = false;
        GetComponent<ImmortalAnim>().Close();
    }

    IEnumerator StartSpawningImmortality()
    {
        EnableImmortality();
        yield return new WaitForSeconds(immortalTime);
        DisableImmortality();
    }

    void Start()
    {
        health = MAX_HEALTH;
        oldHP = health;

        CreatePlayerUI();

        // Remote copies hide their crosshair, so each player sees only their own.
        if (!photonView.isMine)
        {
            crosshair.SetActive(false);
        }

        if (photonView.owner.CustomProperties[AppUtils.PROPERTY_TEAM] as string == PlayerTeam.RED)
        {
            GetComponent<SpriteRenderer>().sprite = redTeamSprite;
            team = PlayerTeam.RED;
        }
        else if (photonView.owner.CustomProperties[AppUtils.PROPERTY_TEAM] as string == PlayerTeam.BLUE)
        {
            GetComponent<SpriteRenderer>().sprite = blueTeamSprite;
            team = PlayerTeam.BLUE;
        }
        else 
        {
            // An unrecognized team value still gets the blue sprite but keeps its raw string, and
            // Bullet's team checks compare against that string.
            GetComponent<SpriteRenderer>().sprite = blueTeamSprite;
            team = photonView.owner.CustomProperties[AppUtils.PROPERTY_TEAM] as string;
        }

        string wpnName = (string)photonView.owner.CustomProperties[AppUtils.PROPERTY_WEAPON];
        // The weapon sprite comes from the owner's weapon name property; the weapon stats arrive
        // separately through Initialize.
        weaponSprite.sprite = ServiceProvider.GetSettings().weaponSystem.weapons.Find(x => x.weaponName == wpnName).weaponSprite;

        StartCoroutine(StartSpawningImmortality());
    }

    public void Initialize(PlayerAxis _axis, Weapon _weapon, int _weaponLevel)
    {
        playerAxis = _axis;

        weapon = _weapon;
        weaponLevel = _weaponLevel;

        // Weapon stats are per-level arrays indexed by weaponLevel; for example, level 2 reads the
        // third entry of each.
        firerate = weapon.firerateProgress[weaponLevel];
        reloadTime = weapon.reloadTimeProgress[weaponLevel];

        totalBullets = weapon.bulletNumProgress[weaponLevel];

        // Points the main camera at this player, using the weapon's zoom.
        Camera.main.GetComponent<CameraFollow>().EnableFollowing(gameObject, weapon.zoom, playerAxis);

        var settings = ServiceProvider.GetSettings();
        audioSteps = settings.audioSteps;
        audioHits = settings.audioShots;

        currentBullets = totalBullets;
        ShotEvent(currentBullets, totalBullets);
    }

    void CreatePlayerUI()
    {
        playerUI = Instantiate(playerUIPrefab).GetComponent<PlayerInfoFollow>();
        playerUI.SetTarget(gameObject, photonView.owner.NickName);    
    }

    [PunRPC]
    void Shoot(string teamValue, string owner, int id, WeaponKey weaponKey, int wpnLevel)
    {
        // Runs on every client, including the sender. weaponKey and wpnLevel arrive over the
        // network, so the weapon is looked up in local settings and every per-level array is
        // range-checked before indexing. An unknown key or an out-of-range level drops the shot
        // silently.
        var type = ServiceProvider.GetSettings().weaponSystem.weapons.Find(x => x.weaponKey == weaponKey);

        if (type == null ||
            !InRange(type.minDamageProgress, wpnLevel) ||
            !InRange(type.maxDamageProgress, wpnLevel) ||
            !InRange(type.bulletSpeedProgress, wpnLevel) ||
            !InRange(type.lifeTimeProgress, wpnLevel) ||
            !InRange(type.dropStart, wpnLevel) ||
            !InRange(type.dropEnd, wpnLevel) ||
            (type.bulletType == BulletType.Split &&
                (!InRange(type.spreadProgress, wpnLevel) || !InRange(type.bulletNumProgress, wpnLevel))))
        {
            return;
        }

        switch (type.bulletType)
        {
            case BulletType.Single:
                // Bullets spawn at the muzzle with the shooter's rotation and fly along its right
                // axis.
                GameObject bullet = DynamicObjectPool.instance.GetBullet(spawnPoint.transform.position, transform.rotation);
                
                bullet.GetComponent<Bullet>().SetParams(teamValue, owner, id,                                                              
                        type.minDamageProgress[wpnLevel], 
                        type.maxDamageProgress[wpnLevel], 
                        type.bulletSpeedProgress[wpnLevel], 
                        type.lifeTimeProgress[wpnLevel],
                        type.penetration,
                        type.dropStart[wpnLevel],
                        type.dropEnd[wpnLevel], 
                        type.bulletSprite, 
                        type.destroyBulletClip);
            
                break;
            case BulletType.Split:

                // Spreads the bullets evenly across the spread angle. Example: spread 30 with 4
                // bullets gives part 10 and turns of −15, −5, 5 and 15 degrees.
                float part = type.spreadProgress[wpnLevel] / (type.bulletNumProgress[wpnLevel] - 1);

                for (int i = 0; i < type.bulletNumProgress[wpnLevel]; i++)
                {
                    bullet = DynamicObjectPool.instance.GetBullet(spawnPoint.transform.position, transform.rotation);

                    bullet.transform.Rotate(0, 0, -type.spreadProgress[wpnLevel] * 0.5f + part * i);

                    bullet.GetComponent<Bullet>().SetParams(teamValue, owner, id,
                        type.minDamageProgress[wpnLevel],
                        type.maxDamageProgress[wpnLevel],
                        type.bulletSpeedProgress[wpnLevel],
                        type.lifeTimeProgress[wpnLevel],
                        type.penetration,
                        type.dropStart[wpnLevel],
                        type.dropEnd[wpnLevel],                  
                        type.bulletSprite,
                        type.destroyBulletClip);
                }
                break;
        } 

        // The shot sound plays on every client that receives the RPC.
        audioSrc.clip = type.GetRandShotSound();
        audioSrc.Play();

    }

    /// <summary>
    /// Guards indexing into the per-level arrays: returns false for a null collection and for a
    /// negative or too-large index.
    /// </summary>
    private static bool InRange(ICollection values, int index)
    {
        return values != null && index >= 0 && index < values.Count;
    }

    /// <summary>
    /// Ignored when the magazine is already full; otherwise starts the reload coroutine.
    /// </summary>
    public void TryReload()
    {
        if(currentBullets == totalBullets)
        {
            return;
        }
  
        StartCoroutine(ImitateReloading());
    }

    void TryShoot()
    {
        // allowToShoot is the fire-rate cooldown set by ImitateFirerate, and reloading is set by
        // ImitateReloading.
        if (allowToShoot && !reloading && currentBullets > 0)
        {
            Vector2 toMuzzle = spawnPoint.transform.position - transform.position;

            // No shot is fired if a wall lies between the body and the muzzle, so bullets can't be
            // spawned on the far side of a wall.
            if(Physics2D.Raycast(transform.position, toMuzzle, toMuzzle.magnitude, wallMask))
            {
                return;
            }
                
            StartCoroutine(ImitateFirerate());

            // A shotgun empties the whole magazine in one shot.
            if(weapon.weaponKey == WeaponKey.SHOTGUN)
            {
                currentBullets = 0;
            }
            else
            {
                currentBullets--;
            }

            ShotEvent(currentBullets, totalBullets);

            // Sent to all clients, including this one, so the local bullets are also spawned
            // through Shoot; the team and player ID travel with the RPC for damage attribution.
            photonView.RPC("Shoot", PhotonTargets.All, team, PhotonNetwork.player.NickName, PhotonNetwork.player.ID, weapon.weaponKey, weaponLevel);

            // An empty magazine reloads automatically after half a second.
            if(currentBullets == 0)
            {
                StartCoroutine(InitReloadingDelay(0.5f));
            }
        }
    }

    IEnumerator InitReloadingDelay(float value)
    {
        yield return new WaitForSeconds(value);
        StartCoroutine(ImitateReloading());
    }

    IEnumerator ImitateReloading()
    {
        audioSrc.clip = weapon.GetRandReloadSound();
        audioSrc.Play();

        // While this is true, TryShoot refuses to fire; it is cleared when the wait ends, and then
        // the magazine is refilled.
        reloading = true;

        playerUI.ShowReloading(reloadTime);
        ReloadEvent(reloadTime);

        yield return new WaitForSeconds(reloadTime);

        reloading = false;

        currentBullets = totalBullets;

        ShotEvent(currentBullets, totalBullets);
    }

    IEnumerator ImitateFirerate()
    {       
        // Blocks the next shot for firerate seconds.
        allowToShoot = false;
        yield return new WaitForSeconds(firerate);
        allowToShoot = true;
    }

    /// <summary>
    /// Bullet calls this only on the client that owns this player, so the health change here
    /// reaches other clients through OnPhotonSerializeView.
    /// </summary>
    public void GetShot(string fromPlayer, int ownerID, float power)
    {
        if(immortal)
        {
            return;
        }

        health -= power;

        // The destroyed flag ensures the kill is reported and the object destroyed only once, even
        // if more hits arrive before removal.
        if (health <= 0 && !destroyed)
        {
            destroyed = true;

            KillEvent(fromPlayer, ownerID);
            // The death body RPC is sent while the networked view still exists, before
            // PhotonNetwork.Destroy removes it.
            photonView.RPC("SpawnDeathProp", PhotonTargets.All);
            PhotonNetwork.Destroy(gameObject);
        }
        else
        {
            UpdateHP();
                      
            audioSrc.clip = audioHits[Random.Range(0, audioHits.Length)];
            audioSrc.Play();
        }     
    }

    [PunRPC]
    void SpawnDeathProp()
    {
        // Each client creates its own local body and removes it after 3.5 seconds.
        var body = Instantiate(deathBodyPrefab, transform.position, transform.rotation);
        Destroy(body, 3.5f);
    }

    public void PickUpProp(PropType type)
    {
        switch (type)
        {
            case PropType.Health:
                // Heals 25, capped at MAX_HEALTH: at 90 health the value becomes 115 and is
                // clamped to 100, while the popup still shows +25.
                health += 25;
                if (health > MAX_HEALTH)
                {
                    health = MAX_HEALTH;
                }

                UpdateHP();
                playerUI.ShowPickingSomeStuff(InfoMessage.HEALTH, 25f);
                break;
            case PropType.Money:
                // The money amount itself is handled by UpdateMoneyEvent subscribers; the popup
                // shows a fixed 100.
                UpdateMoneyEvent();
                playerUI.ShowPickingSomeStuff(InfoMessage.MONEY, 100f);
                break;
        }
    }

    //PLAYER
    void UpdateHP()
    {
        playerUI.UpdateHealthValue(health);
    }
    public void ShowMoneyIncrease(float value)
    {
        playerUI.ShowPickingSomeStuff(InfoMessage.MONEY, value);
    }

    void FixedUpdate() 
    {
        // Remote copies receive health through OnPhotonSerializeView, and the bar is refreshed
        // only when the value differs from the last one shown.
        if (!photonView.isMine)
        {
            if(oldHP != health)
            {
                oldHP = health;
                UpdateHP();
            }
            return;
        }

        // Pressing M deals 30 damage to the local player through the normal GetShot path, with
        // killer ID −1.
        if(Input.GetKeyDown(KeyCode.M))
        {
            GetShot("debug", -1, 30);
        }

        // Look runs before TryShoot, so bullets use this step's facing.
        Look();

        //player auto shot
        if (isAiming)
        {
            // Holding the aim input fires automatically whenever TryShoot allows it.
            TryShoot();
        }

        Move();
    }

    void Move()
    {
        dx = playerAxis.forward.Value;
        dy = playerAxis.sideways.Value;

        if (dx != 0 || dy != 0)
        {
            EnableStepsSound();
        }
        else
        {
            StopStepsSound();
        }

        // The input is normalized so diagonal movement is not faster; speed is in units per
        // second.
        transform.position += new Vector3(dx, dy, 0).normalized * speed * Time.deltaTime; //speed
    }

    void Look()
    {
        dx = playerAxis.lookFront.Value;
        dy = playerAxis.lookSideways.Value;
        
        //front - dx
        //sideways - dy

        if (dx == 0 && dy == 0)
        {
            // With no aim input, the player faces the movement direction instead and stops
            // auto-firing.
            isAiming = false;
            dx = playerAxis.forward.Value;
            dy = playerAxis.sideways.Value;
        }
        else
        {
            isAiming = true;
        }

        if (dx == 0 && dy == 0)
        {
            // With neither input, the last rotation is kept.
            return;
        }

        Vector2 facedir = new Vector2(dx, dy);
        // Atan2 gives the facing angle; for example, input (0, 1) gives 90 degrees, so
        // transform.right points up.
        float angle = Mathf.Atan2(facedir.y, facedir.x);
        float degrees = Mathf.Rad2Deg * angle;
        rbody.rotation = degrees;
    }

    void EnableStepsSound()
    {
        // isWalking prevents stacking footstep coroutines; StopStepsSound clears it and stops the
        // running one.
        if (!isWalking)
        {
            isWalking = true;
            stepsCoroutine = StartCoroutine(PlayStepsSound());
        }
    }

    void StopStepsSound()
    {
        if (isWalking)
        {
            isWalking = false;

            if (stepsCoroutine != null)
            {
                StopCoroutine(stepsCoroutine);
            }
        }
    }

    IEnumerator PlayStepsSound()
    {
        while (true)
        {
            stepsAudioSrc.clip = audioSteps[Random.Range(0, audioSteps.Length)];
            stepsAudioSrc.Play();

            // Plays a random footstep every 0.35 seconds while moving.
            yield return new WaitForSeconds(0.35f);
        }
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The owner sends health as a plain float; receivers cast it back, and FixedUpdate
            // picks up the change.
            stream.SendNext(ObscuredFloat.Decrypt(health.GetEncrypted()));

        }
        else
        {
            health = (float)stream.ReceiveNext();
        }
    }   
}
