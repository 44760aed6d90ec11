/*
 * Defines weapon data assets. A Weapon holds per-level stat arrays, costs, sprites and sounds.
 * WeaponProgress pairs a weapon key with an unlock state and price, and WeaponState names the
 * state values from CLOSED (-1) up to LEVEL_5. HashComparer fingerprints the drop, bullet,
 * fire-rate, reload, lifetime and spread arrays.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class WeaponProgress
{
	public WeaponKey key;
	public float state;
	public float price;
}
	
[System.Serializable]
public class WeaponState
{
	public const float CLOSED = -1f;
	public const float LEVEL_1 = 0f;
	public const float LEVEL_2 = 1f;
	public const float LEVEL_3 = 2f;
	public const float LEVEL_4 = 3f;
	public const float LEVEL_5 = 4f;
}
	

[CreateAssetMenu(fileName = "Weapon", menuName = "_Crime.io/Weapon", order = 1)]
public class Weapon : ScriptableObject
{
	public string weaponName;
	public WeaponKey weaponKey;
	public bool penetration;

	public BulletType bulletType;
	public AudioClip[] shotSounds;
	public AudioClip[] reloadSounds;

	[Space(20)]
	public Sprite weaponSprite;
	public Sprite bulletSprite;
	public AnimationClip destroyBulletClip;

	[Space(20)]
	public float[] minDamageProgress;
	public float[] maxDamageProgress;
	public float[] spreadProgress;
	public float[] reloadTimeProgress;
	public float[] bulletNumProgress;
	public float[] bulletSpeedProgress;
	public float[] lifeTimeProgress;
	public float[] firerateProgress;

	[Space(10)]
	public float[] weaponCost;

	[Space(20)]
	public float[] dropStart;
	public float[] dropEnd;

	public float zoom = 5;

	public AudioClip GetRandShotSound()
	{
		// With int bounds, Random.Range excludes the maximum, so the index stays in range; an
		// empty array makes the lookup throw.
		return shotSounds[Random.Range(0, shotSounds.Length)];
	}

	public AudioClip GetRandReloadSound()
	{
		return reloadSounds[Random.Range(0, reloadSounds.Length)];
	}

}
