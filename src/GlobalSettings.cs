/*
 * Editor-created settings asset holding round and room parameters, the weapon catalogue, starting
 * weapon states, audio toggles and sound clips. Initializer hands it to ServiceProvider, and other
 * code reads it from there.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "GlobalSettings", menuName = "_Crime.io/Settings", order = 4)]
public class GlobalSettings : ScriptableObject
{
	public float roundTime;
	public float playersPerRoom;
	public float propSpawnTime;
	public string gameVersion;
	public string gameType;
	public float hashCompareTime;

	[Space(10)]
	public WeaponProgress[] weaponStartState;
	public WeaponSystem weaponSystem;
	public Weapon defaultWeapon;


	[Space(10)]
	public bool musicEnabled;
	public bool soundEnabled;

	[Header("Sounds")]
	public AudioClip audioSpawn;
	public AudioClip audioWin;
	public AudioClip audioLose;
	public AudioClip audioDraw;

	public AudioClip badInput;
	public AudioClip clickUI;
	public AudioClip weaponUpgrade;

	[Space(10)]
	public AudioClip audioStartCountdown;

	public AudioClip audioCountdown;

	[Header("Player")]

	public AudioClip[] audioSteps;
	public AudioClip[] audioShots;
}
