// Stand-in for Photon PUN (rooms and players): Room, PhotonPlayer, RoomOptions and TypedLobby, held in memory.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int nextActorId = 1;
    internal int masterId;

    internal Room(string name)
    {
        Name = name;
    }

    public string Name { get; private set; }
    public byte MaxPlayers { get; set; }
    public int PlayerCount => players.Count;
    public bool IsVisible { get; set; } = true;
    public Hashtable CustomProperties { get; private set; } = new Hashtable();
    public string[] PropertiesListedInLobby { get; private set; } = new string[0];

    /// <summary>Merges the properties (a null value removes the key), then tells the room's local client.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        // The expectedValues and webForward arguments are ignored, so the merge always happens;
        // PUN applies a change sent with expected values only if the server's current values
        // match.
        PhotonNetwork.Merge(CustomProperties, propertiesToSet);
        if (PhotonNetwork.room == this)
        {
            PhotonNetwork.SendCallback(b => b.OnPhotonCustomRoomPropertiesChanged(propertiesToSet));
        }
    }

    public void SetPropertiesListedInLobby(string[] propertiesListedInLobby)
    {
        PropertiesListedInLobby = propertiesListedInLobby ?? new string[0];
    }
}

public class PhotonPlayer
{
    internal Room room;

    internal PhotonPlayer(bool isLocal, int id, string nickName)
    {
        IsLocal = isLocal;
        ID = id;
        NickName = nickName;
    }

    public string NickName { get; set; }
    public int ID { get; internal set; }
    public bool IsLocal { get; private set; }
    public bool IsMasterClient => room != null && room.masterId == ID;
    public Hashtable CustomProperties { get; private set; } = new Hashtable();

    /// <summary>
    /// Only merges locally: unlike PUN, no player-properties-changed callback is sent, and expected
    /// values are ignored.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        PhotonNetwork.Merge(CustomProperties, propertiesToSet);
    }
}

public class RoomOptions
{
    public byte MaxPlayers { get; set; }
}

public class TypedLobby { }
