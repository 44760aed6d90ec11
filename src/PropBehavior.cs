/*
 * Pickup item that pops in, then reacts when a player or bot enters its trigger. Every client
 * removes the item locally, and the master client also deletes its entry from the room's custom
 * properties. For players, only the owning client applies the pickup. Room records are strings of
 * x,y pairs joined by '|', matched against this item's position.
 */
using System.Globalization;
using UnityEngine;
using DG.Tweening;
using ExitGames.Client.Photon;

public class PropBehavior : MonoBehaviour 
{      
    public PropType type;

    [SerializeField]
    private GameObject explosion;

    void Start()
    {
        transform.localScale = new Vector3();
        transform.DOScale(1, 0.3f);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            if(PhotonNetwork.isMasterClient)
            {
                RemoveFromRoomProperties();
            }
           
            // Destroy is deferred to the end of the frame, so the code below can still use this
            // object.
            Destroy(gameObject);

            var player = collision.gameObject.GetComponent<PlayerController>();
            
           
            // Only the owning client applies the pickup and shows the effect, so it is counted
            // once.
            if (player.photonView.isMine)
            {
                player.PickUpProp(type);
                var exp = Instantiate(explosion, transform.position, Quaternion.identity);
                Destroy(exp, 1.5f);
            }
        }
        else if(collision.tag == "Bot")
        {
            if (PhotonNetwork.isMasterClient)
            {
                RemoveFromRoomProperties();
            }

            // Bots pick up the prop on every client, with no ownership check.
            collision.gameObject.GetComponent<BotController>().PickProp(type);

            Destroy(gameObject);
            
        }
    }

    void RemoveFromRoomProperties()
    {
        // Health props use the health record; every other type uses the money record.
        string attrName = type == PropType.Health ? AppUtils.PROPERTY_HEALTH_ATTRIBUTE : AppUtils.PROPERTY_MONEY_ATTRIBUTE;
        string record = (string)PhotonNetwork.room.CustomProperties[attrName];

        if (string.IsNullOrEmpty(record))
        {
            return;
        }

        string[] entries = record.Split('|'); // all data

        int needToRemove = -1;

        for (int i = 0; i < entries.Length; i++)
        {
            string[] prop = entries[i].Split(','); 

            // Coordinates are parsed with the invariant culture and compared for exact equality
            // with this position, so the record must hold the same float values.
            if (float.Parse(prop[0], CultureInfo.InvariantCulture) == transform.position.x)
            {
                if (float.Parse(prop[1], CultureInfo.InvariantCulture) == transform.position.y)
                {
                    needToRemove = i;
                    break;
                }
            }
        }

        // Rebuilds the record without the matched entry; if none matched, needToRemove stays −1
        // and the record is rebuilt unchanged. Example: '1.5,2|3,4' at (3, 4) becomes '1.5,2'.
        record = string.Empty;

        for (int i = 0; i < entries.Length; i++)
        {
            if(i == needToRemove)
            {
                continue;
            }

            if (record == string.Empty)
            {
                record = entries[i];
            }
            else
            {
                record += "|" + entries[i];
            }
        }

        // Writes the new string back, which updates the room property for all clients.
        PhotonNetwork.room.SetCustomProperties(new Hashtable() { { attrName, record } });         
    }
}
