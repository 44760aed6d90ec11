/*
 * The master client regularly spawns a random pickup at a random free spawn point on every client
 * through an RPC. It also records each spawn position in a room property so clients that join
 * later can recreate the pickups. Health positions go into one property and all other types into
 * another, each as "x,y" pairs joined by '|'. The numbers are written and parsed with the
 * invariant culture, so every locale reads them the same way.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

public class PropSpawner : Photon.PunBehaviour
{
    [SerializeField]
    public LayerMask mask;

    [SerializeField]
    private GameObject[] propPrefabs = null;

    [SerializeField]
    private Transform[] spawnPoints = null;

    private float propSpawnTime;

    private float timer;

    void Awake()
    {
        // Seconds between spawn attempts, taken from the global settings.
        propSpawnTime = ServiceProvider.GetSettings().propSpawnTime;
    }

    void Start()
    {
        // The master spawns pickups through the RPC, so only the other clients rebuild them from
        // the stored lists.
        if (!PhotonNetwork.isMasterClient)
        {
            InitPropsFromHashTable(AppUtils.PROPERTY_HEALTH_ATTRIBUTE, 1);
            InitPropsFromHashTable(AppUtils.PROPERTY_MONEY_ATTRIBUTE, 0);
        }
    }

    void Update()
    {
        if (!PhotonNetwork.isMasterClient) return;

        timer += Time.deltaTime;

        if(timer >= propSpawnTime)
        {
            InitializeSpawning();
            // The timer restarts even when the chosen point was occupied, so the next attempt
            // waits a full interval, and any overshoot is dropped.
            timer = 0;
        }

    }

    /// <summary>
    /// Reads the "x,y|x,y" list from attrName and spawns every entry with prefab index key: 1 for
    /// the health props in propHAttr, 0 for the money props in propMAttr.
    /// </summary>
    private void InitPropsFromHashTable(string attrName, int key)
    {
        string record = (string)PhotonNetwork.room.CustomProperties[attrName];

        // A missing property comes back as null, and the cast keeps it null.
        if (record == null) 
            return;

        if (record.Length == 0) 
            return;

        string[] allPowerups = record.Split('|');

        for (int i = 0; i < allPowerups.Length; i++)
        {
            string[] coords = allPowerups[i].Split(',');
            // Each entry must hold two numbers; z is always 0.
            SpawnProp(key, new Vector3(float.Parse(coords[0], CultureInfo.InvariantCulture), float.Parse(coords[1], CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// Examples: an empty or missing list plus (1.5, 2) gives "1.5,2"; adding (3, 4) then gives
    /// "1.5,2|3,4", in every locale.
    /// </summary>
    private string InsertNewValue(Vector3 pos, string props)
    {
        string entry = pos.x.ToString(CultureInfo.InvariantCulture) + "," + pos.y.ToString(CultureInfo.InvariantCulture);

        if (string.IsNullOrEmpty(props))
            return entry;
        else props += "|" + entry;

        return props;
    }

    private void InitializeSpawning()
    {      
        int spawnIndex = Random.Range(0, spawnPoints.Length);

        // An occupied point means no pickup this interval.
        if (!Physics2D.OverlapPoint(spawnPoints[spawnIndex].position, mask))
        {
            int randomProp = Random.Range(0, propPrefabs.Length);

            // Health is recorded under propHAttr and every other type under propMAttr.
            string attrName = propPrefabs[randomProp].GetComponent<PropBehavior>().type == PropType.Health ? AppUtils.PROPERTY_HEALTH_ATTRIBUTE : AppUtils.PROPERTY_MONEY_ATTRIBUTE;

            // The whole list is read, extended by one entry and written back as a single string.
            string propValue = (string)PhotonNetwork.room.CustomProperties[attrName];
            propValue = InsertNewValue(spawnPoints[spawnIndex].position, propValue);

            // No expected-values check is passed, so the stored string is simply overwritten with
            // the new list.
            PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { attrName, propValue } }, null, false);

            // PhotonTargets.All includes the master itself, so every client, master included,
            // spawns the pickup locally.
            photonView.RPC("SpawnProp", PhotonTargets.All, randomProp, spawnPoints[spawnIndex].position);
        }
    }

    [PunRPC]
    private void SpawnProp(int key, Vector3 pos)
    {
         // Instantiate creates a local object, so each client owns its own copy of the pickup.
         GameObject prop = Instantiate(propPrefabs[key]);
         prop.transform.position = pos;
    }

}
