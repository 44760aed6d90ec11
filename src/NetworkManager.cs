/*
 * Connects to Photon and puts the player into a room of the chosen game type. PlayDM and PlayTDM
 * store the type in the shared settings and call Connect. Connect checks reachability, settles the
 * nickname, shows the loading screen, and either joins a random room at once or connects first.
 * OnConnectedToMaster then joins if the player asked to play. A failed join creates a room with
 * the same player limit, joining loads the "Game" scene, and a disconnect hides the loading
 * screen.
 */
using System.Collections;
using UnityEngine;

public class NetworkManager : Photon.PunBehaviour
{
    [SerializeField]
    private PhotonLogLevel logLevel;
    private byte playersPerRoom;
    private string gameVersion;

    private static bool firstConnect = true;

    private MenuController menuUI;

    private bool playerPressJoin;
    private bool playerJoinToLobby;

    private GlobalSettings settings;

    void Start()
    {
        settings = ServiceProvider.GetSettings();

        gameVersion = settings.gameVersion;
        playersPerRoom = (byte) settings.playersPerRoom;

        // PUN sends 30 packets a second and serializes observed objects 16 times a second.
        PhotonNetwork.sendRate = 30;
        PhotonNetwork.sendRateOnSerialize = 16;
        // Without the automatic lobby join, connecting stops at the master server, and
        // OnConnectedToMaster decides what to do next.
        PhotonNetwork.autoJoinLobby = false;
        // Clients load whatever level the master client loads through PhotonNetwork.LoadLevel.
        PhotonNetwork.automaticallySyncScene = true;

        PhotonNetwork.logLevel = logLevel;

        menuUI = GetComponent<MenuController>();
    }

    private bool CheckConnection()
    {
        // Checks only the device's network reachability, not whether Photon's servers can be
        // reached.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return false;

        return true;
    }

    public void PlayDM()
    {
        settings.gameType = AppUtils.GAME_DM;
        Connect();
    }

    public void PlayTDM()
    {
        settings.gameType = AppUtils.GAME_TDM;
        Connect();
    }

    private void Connect()
    {
        if (!CheckConnection())
        {
            menuUI.ShowConnectionWindow();
            return;
        }

        // Takes the first UIInput found in the scene as the name field.
        string name = FindObjectOfType<UIInput>().value;

        name = name.Trim();

        // A blank or whitespace-only name becomes a random surname.
        if (name == string.Empty)
            name = NameRandomizer.GetRandomName();

        // Line breaks inside the name are removed, so "Ann\nLee" becomes "AnnLee".
        name = name.Replace("\r", string.Empty).Replace("\n", string.Empty);

        PhotonNetwork.playerName = name;

        ServiceProvider.GetStorage().SetNewName(name);

        Debug.LogWarning("Connecting with picked name - " + PhotonNetwork.player.NickName + " and game version " + gameVersion);

        menuUI.InitiateLoading();

        // Makes OnConnectedToMaster join a room once the connection is up.
        playerPressJoin = true;

        if (PhotonNetwork.connected)
        {
            JoinRandomRoom();
        }
        else
        {
            PhotonNetwork.ConnectUsingSettings(gameVersion);
        }
    }

    private void JoinRandomRoom()
    {
        // Only rooms whose lobby-listed properties mark them ready and of the selected game type
        // match; RoundTimer sets and lists both properties in rooms it creates.
        ExitGames.Client.Photon.Hashtable prop = new ExitGames.Client.Photon.Hashtable() { { AppUtils.PROPERTY_ROOM_READY, true }, { AppUtils.GAME_TYPE, settings.gameType } };

        PhotonNetwork.JoinRandomRoom(prop, playersPerRoom);
    }

    void LoadGameScene()
    {
        // Only the master client loads level 1; with automatic scene sync, the other clients
        // follow.
        if(PhotonNetwork.isMasterClient)
        {
            Debug.Log("Loading Game Level..");
            PhotonNetwork.LoadLevel(1);
        }
    }

    #region PHOTON CALLBACKS

    public override void OnConnectedToMaster()
    {
        Debug.Log("DemoAnimator/Launcher: OnConnectedToMaster() was called by PUN");

        if (playerPressJoin)
        {
            JoinRandomRoom();
        }
        else playerJoinToLobby = true;

    }

    public override void OnDisconnectedFromPhoton()
    {
        Debug.LogWarning("DemoAnimator/Launcher: OnDisconnectedFromPhoton() was called by PUN");

        menuUI.DenyLoading(string.Empty);
    }

    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("DemoAnimator/Launcher:OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = 4}, null);");

        // The room gets no name and no custom properties here; RoundTimer adds them when the
        // master client enters the game scene.
        RoomOptions roomOptions = new RoomOptions();

        roomOptions.MaxPlayers = playersPerRoom;

        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    public override void OnJoinedRoom()
    {
        Debug.Log("DemoAnimator/Launcher: OnJoinedRoom() called by PUN. Now this client is in a room.");

        firstConnect = false;

        // Every client that joins loads the game scene by name.
        PhotonNetwork.LoadLevel("Game");
    }
    #endregion
}
