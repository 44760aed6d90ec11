/*
 * A Unity bot that patrols a list of waypoints until a once-per-second scan finds an enemy player
 * or bot. Once it has a target, it strafes around the spot where it first saw the enemy, turns to
 * face it and fires whenever the line is clear. Coroutines switch the shared flags target,
 * allowToShoot and reloading, and FixedUpdate reads them. Initialize must run before the first
 * FixedUpdate, because movement indexes waypoints. Deaths and the end of the first path are
 * reported to the owner through events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotController : MonoBehaviour
{
	public delegate void SelfMethod(BotController bot);
	public delegate void SelfMethod3Params(BotController bot, int killerID, string killerName);
	/// <summary>
	/// GetShot raises this without a null check, so a subscriber must be attached before the bot
	/// can die. It passes the killer's id and name.
	/// </summary>
	public event SelfMethod3Params DeathEvent;
	/// <summary>
	/// Raised only once per life, when the bot first reaches the end of its starting path.
	/// SetNewPath can then swap in a new route.
	/// </summary>
	public event SelfMethod NeedPathEvent;

	//----------
	[SerializeField]
	private LayerMask maskPlayers;

	[SerializeField]
	private LayerMask maskWalls;

	[SerializeField]
	private LayerMask maskWalkable;

	//----------
	[Header("Prefabs")]

	[SerializeField]
	private GameObject deathBodyPrefab;

	[SerializeField]
	private GameObject uiPrefab;

	//----------
	[Space(20)]

	[SerializeField]
	private GameObject spawnPoint;

	[SerializeField]
	private SpriteRenderer weaponSprite;

	[Space(20)]

	[SerializeField]
	private Sprite redSprite;

	[SerializeField]
	private Sprite blueSprite;

	public string nickname = "bot#42";
	public int uniqueID = -1;

	List<Transform> waypoints;
	int currentWaypoint;
	int totalPoints;

	float speed = 4f;
	float health = 100f;

	Rigidbody2D rbody;
	AudioSource audioSrc;
	SpriteRenderer botSprite;
	Vector3 direction;
	PlayerInfoFollow botUi;
	GameObject target;
	int weaponLevel;
	Weapon weapon;
	float totalBullets;
	float currentBullets;
	string team;

	bool allowToShoot = true;
	bool reloading;
	bool initialized;
	bool destroyed;
	bool startPath = true;

	Vector2 strafeCenter;
	bool isStrafe;
	Vector3 strafePos;

	float strafeZoneSize = 6;

	/// <summary>
	/// Assignments through this setter are dropped; the weapon is set only by Initialize.
	/// </summary>
	public Weapon Weapon
	{
		get
		{
			return weapon;
		}
		set { }
	}

	public int WeaponLevel
	{
		get
		{
			return weaponLevel;
		}
		set { }
	}

	public string Team
	{
		get
		{
			return team;
		}
		set
		{
			team = value;
		}
	}

	void Awake()
	{
		rbody = GetComponent<Rigidbody2D>();
		botSprite = GetComponent<SpriteRenderer>();
		audioSrc = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Used both for the first spawn and for reusing the same object. The first call builds the
	/// health UI, and later calls restore health, path and shooting state from the previous life.
	/// </summary>
	public void Initialize(List<Transform> _waypoints, Weapon _weapon, string _team, int _weaponLevel)
	{
		waypoints = _waypoints;
		weapon = _weapon;
		team = _team;

		weaponLevel = _weaponLevel;
		// weaponLevel indexes every per-level array of the weapon, so it must be within their
		// length.
		totalBullets = weapon.bulletNumProgress[weaponLevel];
		currentBullets = totalBullets;

		totalPoints = waypoints.Count;
		currentWaypoint = 0;

		weaponSprite.sprite = weapon.weaponSprite;
		botSprite.sprite = team == PlayerTeam.BLUE ? blueSprite : redSprite;

		if (!initialized)
		{
			initialized = true;
			CreateBotUI();
		}
		else
		{

			//hp
			health = 100;
			botUi.gameObject.SetActive(true);
			UpdateHP();

			//path
			startPath = true;
			destroyed = false;

			//player behavior
			allowToShoot = true;
			reloading = false;

			isStrafe = false;
			target = null;
		}

		StartCoroutine(FindTargets());
	}

	/// <summary>
	/// Each pass waits one second and then looks for enemies within 10 units. An empty scan leaves
	/// the current target as it is; the target is cleared only when colliders are found but none is
	/// on another team.
	/// </summary>
	IEnumerator FindTargets()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);
			var colliders = Physics2D.OverlapCircleAll(transform.position, 10, maskPlayers);
			if (colliders.Length > 0)
			{
				// Array.Find returns the first matching collider or null, and the Unity object
				// converts to false when null.
				var results = System.Array.Find(colliders, x => (x.tag == "Player" && x.GetComponent<PlayerController>().Team != team) || (x.tag == "Bot" && x.GetComponent<BotController>().team != team));
				if (results)
				{
					target = results.gameObject;

					if (!isStrafe)
					{
						CalculateStrafeZone();
						isStrafe = true;
						CalcNewClearPos();
						// Stepping back one waypoint makes the bot head back to the point it last
						// reached when it resumes patrolling. If it was heading to waypoint 0, it
						// wraps to the last index.
						currentWaypoint--;
						if (currentWaypoint < 0)
						{
							currentWaypoint = totalPoints - 1;
						}
					}

				}
				else
				{
					target = null;
					isStrafe = false;
				}
			}
		}
	}

	void CalculateStrafeZone()
	{
		strafeCenter = new Vector2(transform.position.x, transform.position.y);
	}

	void RotateToTarget()
	{
		Vector3 dir = (target.transform.position - transform.position).normalized;
		// Atan2 gives the world angle of the direction. For example, a target straight above
		// yields 90 degrees.
		float angle = Mathf.Atan2(dir.y, dir.x);
		float deg = Mathf.Rad2Deg * angle;
		rbody.rotation = deg;
	}

	/// <summary>
	/// Firing needs the cooldown to be over, no reload running and bullets left. A wall between the
	/// body and the muzzle aborts the shot, and so does a wall between the bot and the target.
	/// </summary>
	void TryAttack()
	{
		if (allowToShoot)
		{
			if (!reloading && currentBullets > 0)
			{
				Vector2 toMuzzle = spawnPoint.transform.position - transform.position;

				if (Physics2D.Raycast(transform.position, toMuzzle, toMuzzle.magnitude, maskWalls))
				{
					return;
				}

				float dist = (target.transform.position - transform.position).magnitude;
				if (!Physics2D.Raycast(transform.position, target.transform.position - transform.position, dist, maskWalls))
				{
					StartCoroutine(ImitateFirerate());
					RotateToTarget();

					// A shotgun uses its whole magazine in one shot, so every shotgun blast is
					// followed by a reload.
					if (weapon.weaponKey == WeaponKey.SHOTGUN)
						currentBullets = 0;
					else
						currentBullets--;

					ShootBot(team, nickname, uniqueID, weapon.weaponKey, weaponLevel);
					if (currentBullets == 0)
						StartCoroutine(ImitateReloading());
				}
			}
		}
	}

	IEnumerator ImitateFirerate()
	{
		allowToShoot = false;
		yield return new WaitForSeconds(weapon.firerateProgress[weaponLevel]);
		allowToShoot = true;
	}

	IEnumerator ImitateReloading()
	{
		reloading = true;
		yield return new WaitForSeconds(weapon.reloadTimeProgress[weaponLevel]);
		reloading = false;
		currentBullets = totalBullets;
	}

	public void PickProp(PropType type)
	{
		if (type == PropType.Health)
		{
			// Health gains 25 with no upper limit applied here.
			health += 25;

			UpdateHP();
		}
	}

	public void GetShot(string fromPlayer, int ownerID, float power)
	{
		if (destroyed)
			return;

		health -= power;

		// Setting destroyed first makes later hits return early. The bot object itself stays; only
		// a corpse is spawned and the UI hidden.
		if (health <= 0f)
		{
			destroyed = true;
			SpawnDeathProp();
			DisableUI();
			DeathEvent(this, ownerID, fromPlayer);
		}
		else
			UpdateHP();
	}

	void CreateBotUI()
	{
		botUi = Instantiate(uiPrefab).GetComponent<PlayerInfoFollow>();
		botUi.SetTarget(gameObject, nickname);
	}

	public void DisableUI()
	{
		botUi.gameObject.SetActive(false);
	}

	void UpdateHP()
	{
		botUi.UpdateHealthValue(health);
	}

	void SpawnDeathProp()
	{
		GameObject deathBody = Instantiate(deathBodyPrefab, transform.position, transform.rotation);
		// The corpse removes itself after 3.5 seconds.
		Destroy(deathBody, 3.5f);
	}

	public void SetNewPath(List<Transform> _waypoints)
	{
		// currentWaypoint is not reset here. FixedUpdate sets it to 0 right after raising
		// NeedPathEvent.
		waypoints = _waypoints;
		totalPoints = waypoints.Count;
	}

	void ShootBot(string teamValue, string owner, int id, WeaponKey weaponKey, int wpnLevel)
	{
		GameObject bullet;
		// Damage, speed and spread come from the settings entry with the same key, not from the
		// stored weapon instance.
		Weapon curWeapon = ServiceProvider.GetSettings().weaponSystem.weapons.Find(x => x.weaponKey == weaponKey);

		switch (curWeapon.bulletType)
		{
			case BulletType.Single:
				bullet = DynamicObjectPool.instance.GetBullet(spawnPoint.transform.position, transform.rotation);
				bullet.GetComponent<Bullet>().SetParams(teamValue, owner, id, curWeapon.minDamageProgress[wpnLevel], curWeapon.maxDamageProgress[wpnLevel],
						curWeapon.bulletSpeedProgress[wpnLevel], curWeapon.lifeTimeProgress[wpnLevel], curWeapon.penetration, curWeapon.dropStart[wpnLevel],
						curWeapon.dropEnd[wpnLevel], curWeapon.bulletSprite, curWeapon.destroyBulletClip);
				break;

			case BulletType.Split:
				// Pellets are spaced evenly across the spread. For a 30 degree spread and 5
				// pellets, delta is 7.5 and the pellets turn by -15, -7.5, 0, 7.5 and 15 degrees.
				float delta = curWeapon.spreadProgress[wpnLevel] / (curWeapon.bulletNumProgress[wpnLevel] - 1f);

				for (int i = 0; i < curWeapon.bulletNumProgress[wpnLevel]; i++)
				{
					bullet = DynamicObjectPool.instance.GetBullet(spawnPoint.transform.position, transform.rotation);
					bullet.transform.Rotate(0, 0, -curWeapon.spreadProgress[wpnLevel] * 0.5f + delta * i);
					bullet.GetComponent<Bullet>().SetParams(teamValue, owner, id, curWeapon.minDamageProgress[wpnLevel], curWeapon.maxDamageProgress[wpnLevel],
						curWeapon.bulletSpeedProgress[wpnLevel], curWeapon.lifeTimeProgress[wpnLevel], curWeapon.penetration, curWeapon.dropStart[wpnLevel],
						curWeapon.dropEnd[wpnLevel], curWeapon.bulletSprite, curWeapon.destroyBulletClip);
				}
				break;
		}

		audioSrc.clip = curWeapon.GetRandShotSound();
		audioSrc.Play();
	}

	void Strafe()
	{
		direction = (strafePos - transform.position).normalized;
		transform.position += direction * speed * Time.deltaTime;
		// Once the bot is within 1 unit of its spot, it picks a new one, so it keeps moving while
		// engaged.
		if ((strafePos - transform.position).magnitude < 1)
			CalcNewClearPos();
	}

	/// <summary>
	/// Tries up to 5 random points and keeps the first one whose 0.5-radius circle cast from the
	/// bot hits nothing on maskWalkable. If all five attempts hit something, it falls back to the
	/// zone centre.
	/// </summary>
	void CalcNewClearPos()
	{
		bool findSpot = false;
		float curIters = 0;
		while (!findSpot)
		{
			if (curIters >= 5)
				break;

			curIters++;
			// The candidate is drawn from a square of side strafeZoneSize (6) centred on the zone, so at
			// most 3 units off on each axis.
			strafePos = new Vector3(Random.Range(-strafeZoneSize * 0.5f, strafeZoneSize * 0.5f) + strafeCenter.x, Random.Range(-strafeZoneSize * 0.5f, strafeZoneSize * 0.5f) + strafeCenter.y);
			float dist = (transform.position - strafePos).magnitude;
			var castRes = Physics2D.CircleCast(transform.position, 0.5f, strafePos - transform.position, dist, maskWalkable);

			if (!castRes)
				findSpot = true;
		}

		if (!findSpot)
			strafePos = strafeCenter;
	}

	/// <summary>
	/// Movement writes the transform directly. Inside FixedUpdate, Time.deltaTime returns the fixed
	/// step, so the speed is 4 units per second.
	/// </summary>
	void FixedUpdate()
	{
		if (target)
		{
			Strafe();
			RotateToTarget();
			TryAttack();
		}
		else
		{
			//Movings
			direction = (waypoints[currentWaypoint].position - transform.position).normalized;
			transform.position += direction * speed * Time.deltaTime;

			//Next
			if ((waypoints[currentWaypoint].position - transform.position).magnitude < 1)
			{
				currentWaypoint++;
				if (currentWaypoint >= totalPoints)
				{
					// On the first end of path, it raises the event and then resets the index, so
					// a path supplied by the handler starts at its first point. It returns before
					// turning for this step.
					if (startPath)
					{
						startPath = false;
						NeedPathEvent(this);
						currentWaypoint = 0;
						return;
					}
					else
						currentWaypoint = 0;
				}

				//Rotates
				direction = (waypoints[currentWaypoint].position - transform.position).normalized;
			}

			LookInDirection();
		}
	}

	/// <summary>
	/// Faces along the last computed movement direction.
	/// </summary>
	void LookInDirection()
	{
		float angle = Mathf.Atan2(direction.y, direction.x);
		float deg = Mathf.Rad2Deg * angle;
		rbody.rotation = deg;
	}


}
