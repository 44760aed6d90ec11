// Stand-in for the Photon server (host-facing, not PUN API): holds rooms and remote players in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public static class PhotonServer
{
    internal static readonly List<Room> rooms = new List<Room>();

    /// <summary>No rooms, a fresh local player, disconnected, an empty PrefabCache.</summary>
    public static void Reset()
    {
        rooms.Clear();
        PhotonNetwork.ResetClient();
    }

    /// <summary>A visible, open room made by another client, whose player (ID 1) is its master.</summary>
    public static Room HoldRoom(string name, string masterNickName, Hashtable properties, byte maxPlayers, Hashtable masterProperties = null)
    {
        Room held = Open(name, properties, maxPlayers);
        var master = new PhotonPlayer(false, 0, masterNickName);
        master.SetCustomProperties(masterProperties);
        Enter(held, master);
        RoomsChanged();
        return held;
    }

    /// <summary>A remote player joins the local player's room.</summary>
    public static PhotonPlayer AddPlayer(string nickName)
    {
        if (PhotonNetwork.room == null)
        {
            throw new InvalidOperationException("AddPlayer: the local player is in no room.");
        }
        var added = new PhotonPlayer(false, 0, nickName);
        Enter(PhotonNetwork.room, added);
        PhotonNetwork.SendCallback(b => b.OnPhotonPlayerConnected(added));
        return added;
    }

    /// <summary>A remote player leaves its room.</summary>
    public static void RemovePlayer(PhotonPlayer player)
    {
        if (player == null || player.IsLocal || player.room == null)
        {
            throw new ArgumentException("RemovePlayer: takes a remote player that is in a room.");
        }
        bool inLocalRoom = player.room == PhotonNetwork.room;
        Exit(player);
        if (inLocalRoom)
        {
            PhotonNetwork.SendCallback(b => b.OnPhotonPlayerDisconnected(player));
        }
    }

    internal static Room Open(string name, Hashtable properties, byte maxPlayers)
    {
        string roomName = name ?? "Room " + Guid.NewGuid().ToString("N").Substring(0, 8);
        if (rooms.Any(r => r.Name == roomName))
        {
            throw new ArgumentException("A room named '" + roomName + "' exists already.");
        }
        var opened = new Room(roomName) { MaxPlayers = maxPlayers };
        PhotonNetwork.Merge(opened.CustomProperties, properties);
        rooms.Add(opened);
        return opened;
    }

    internal static void Enter(Room room, PhotonPlayer player)
    {
        player.ID = room.nextActorId++;
        if (room.players.Count == 0)
        {
            room.masterId = player.ID;
        }
        room.players.Add(player);
        player.room = room;
    }

    /// <summary>The master passes to the lowest remaining ID; an empty room is removed.</summary>
    internal static void Exit(PhotonPlayer player)
    {
        Room room = player.room;
        room.players.Remove(player);
        player.room = null;
        if (player.IsLocal)
        {
            player.ID = -1;
        }
        if (room.players.Count == 0)
        {
            rooms.Remove(room);
            RoomsChanged();
        }
        else if (room.players.All(p => p.ID != room.masterId))
        {
            room.masterId = room.players.Min(p => p.ID);
        }
    }

    internal static void RoomsChanged()
    {
        if (PhotonNetwork.connected)
        {
            PhotonNetwork.SendCallback(b => b.OnReceivedRoomListUpdate());
        }
    }
}
