// Stand-in for Photon PUN (PhotonNetwork): the one local client, talking synchronously to the in-process PhotonServer.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }

public static class PhotonNetwork
{
    private static int lastViewId = 1000;

    /// <summary>Host-facing: the prefabs Instantiate can make, by name.</summary>
    public static Dictionary<string, GameObject> PrefabCache { get; } = new Dictionary<string, GameObject>();

    public static bool connected { get; private set; }
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1, string.Empty);
    public static string playerName { get => player.NickName; set => player.NickName = value; }
    public static Room room => player.room;
    public static PhotonPlayer[] playerList => room == null ? new[] { player } : room.players.OrderBy(p => p.ID).ToArray();
    public static bool isMasterClient => player.IsMasterClient;
    public static double time => Time.realtimeSinceStartup;

    public static bool isMessageQueueRunning { get; set; } = true;
    public static int sendRate { get; set; } = 20;
    public static int sendRateOnSerialize { get; set; } = 10;
    public static bool autoJoinLobby { get; set; } = true;
    public static bool automaticallySyncScene { get; set; }
    public static PhotonLogLevel logLevel { get; set; }

    public static void ConnectUsingSettings(string gameVersion)
    {
        // This connects at once and calls OnConnectedToMaster within the same call, ignoring
        // gameVersion and autoJoinLobby; PUN connects asynchronously and, with autoJoinLobby set,
        // calls OnJoinedLobby instead.
        connected = true;
        SendCallback(b => b.OnConnectedToMaster());
    }

    /// <summary>Leaves any room without OnLeftRoom.</summary>
    public static void Disconnect()
    {
        if (!connected)
        {
            return;
        }
        connected = false;
        if (room != null)
        {
            PhotonServer.Exit(player);
        }
        SendCallback(b => b.OnDisconnectedFromPhoton());
    }

    public static void JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!CanEnterRoom("JoinRandomRoom"))
        {
            return;
        }
        Hashtable expected = expectedCustomRoomProperties ?? new Hashtable();
        Room match = PhotonServer.rooms.FirstOrDefault(r => r.IsVisible
            && (r.MaxPlayers == 0 || r.PlayerCount < r.MaxPlayers)
            && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
            && expected.All(e => r.CustomProperties.ContainsKey(e.Key) && object.Equals(r.CustomProperties[e.Key], e.Value)));
        if (match == null)
        {
            SendCallback(b => b.OnPhotonRandomJoinFailed(new object[] { (short)32760, "No match found" }));
            return;
        }
        PhotonServer.Enter(match, player);
        SendCallback(b => b.OnJoinedRoom());
    }

    public static void CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanEnterRoom("CreateRoom"))
        {
            return;
        }
        RoomOptions options = roomOptions ?? new RoomOptions();
        // Only MaxPlayers is taken from the options, and typedLobby is ignored, so no custom room
        // properties or visibility are set, unlike PUN.
        Room created = PhotonServer.Open(roomName, null, options.MaxPlayers);
        PhotonServer.Enter(created, player);
        PhotonServer.RoomsChanged();
        SendCallback(b => b.OnJoinedRoom());
    }

    public static void LeaveRoom()
    {
        if (room == null)
        {
            Debug.LogError("LeaveRoom: not in a room.");
            return;
        }
        PhotonServer.Exit(player);
        SendCallback(b => b.OnLeftRoom());
    }

    public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);
    public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        // There is no connection or room check, and an unknown name throws; PUN logs an error and
        // returns null in both cases.
        GameObject go = UnityEngine.Object.Instantiate(PrefabCache[prefabName], position, rotation);
        PhotonView view = go.GetComponent<PhotonView>();
        view.viewID = ++lastViewId;
        view.ownerId = player.ID;
        return go;
    }

    public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);

    internal static void ResetClient()
    {
        connected = false;
        player = new PhotonPlayer(true, -1, string.Empty);
        isMessageQueueRunning = true;
        PrefabCache.Clear();
        lastViewId = 1000;
    }

    private static bool CanEnterRoom(string operation)
    {
        if (!connected || room != null)
        {
            Debug.LogError(operation + ": the client must be connected and in no room.");
        }
        return connected && room == null;
    }

    /// <summary>Merges into target; a null value removes the key.</summary>
    internal static void Merge(Hashtable target, Hashtable propertiesToSet)
    {
        foreach (KeyValuePair<object, object> pair in propertiesToSet ?? new Hashtable())
        {
            if (pair.Value == null)
            {
                target.Remove(pair.Key);
            }
            else
            {
                target[pair.Key] = pair.Value;
            }
        }
    }

    /// <summary>Calls every PunBehaviour on an active game object; one that throws does not stop the others.</summary>
    internal static void SendCallback(Action<Photon.PunBehaviour> callback)
    {
        foreach (Photon.PunBehaviour target in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
        {
            try
            {
                callback(target);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
