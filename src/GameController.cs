/*
 * Runs the local player's side of a networked match. Start picks a team and writes it with zeroed
 * kills and deaths into this client's player properties, copies the weapon upgrade levels, hooks
 * the UI events and starts a two-second leaderboard refresh loop. A respawn from the UI spawns a
 * networked player and subscribes to its events. A death (CheckKill) drops those subscriptions,
 * adds a point to the opposing team's score in the room properties, counts the death and
 * broadcasts RPCKill so the killer's client credits the kill and its money. Money from kills and
 * pickups pays for weapon upgrades, and the ShowEndGameStats RPC closes the round once per
 * instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using Acme.Advertise;

public class GameController : Photon.PunBehaviour
{
    /// <summary>
    /// Sets the range of the random index that CreatePlayer uses for the red and blue spawn arrays;
    /// the DM branch does not use it.
    /// </summary>
    private const int SPAWNPOINTS_NUM = 6;
    /// <summary>
    /// AddMessage keeps at most this many log lines, so the sixth line pushes out the oldest.
    /// </summary>
    private const int MESSAGES_TOTAL = 5;

    [SerializeField]
    private GameObject playerPrefab;
    [SerializeField]
    private UIController uiController;
    [SerializeField]
    private BotInitializer botController;
    [Space(20)]
    [SerializeField]
    private Transform[] spawnPointsRed;
    [SerializeField]
    private Transform[] spawnPointsBlue;
    [SerializeField]
    private Transform[] spawnPointsDM;

    /// <summary>
    /// Starts as the settings weapon and is replaced by each respawn choice, so after the first
    /// respawn it holds the weapon of the most recent respawn.
    /// </summary>
    private Weapon defaultWeapon;

    private WeaponSystem weaponSystem;
    /// <summary>
    /// One entry per upgradable weapon, holding its key, level and next-level price; Start fills
    /// four entries from settings.weaponStartState, which must have at least four.
    /// </summary>
    private WeaponProgress[] weaponState;
    private GlobalSettings settings;
    private SmartLocalization.LanguageManager language;
    private Analytics analytics;

    /// <summary>
    /// Rebuilt by UpdatePlayerStats from the network player list plus any linked bot entries, then
    /// sorted so that index 0 is the leader.
    /// </summary>
    private List<PlayerStats> playerStats;
    private Queue<string> messages;
    private string teamAttr, killsAttr, deathsAttr, weaponAttr;
    /// <summary>
    /// This client's cached player properties; each change here is pushed as a whole with
    /// SetCustomProperties.
    /// </summary>
    private ExitGames.Client.Photon.Hashtable playerCustomProperties;

    private PlayerController player;
    private PlayerAxis playerAxis;
    private AudioSource audioSrc;

    private MessageSystem messageSystem;

    private PlayerInGameKDA playerKDA;

    private readonly string winKey = "Game.Win";
    private readonly string loseKey = "Game.Lose";
    private readonly string drawKey = "Game.Draw";
    private readonly string messageKillKey = "Game.YouKill";
    private readonly string messageKilledKey = "Game.YouKilled";
    private readonly string winPlayerKey = "Game.PlayerWin";
    private readonly string logKillKey = "Log.Kill";
    private readonly string logRespawnKey = "Log.Respawned";
    private readonly string logDisconnectKey = "Log.Disconnect";
    private readonly string logJoinToKey = "Log.JoinTo";

    private readonly float moneyForKill = 50;
    private readonly float moneyFromProp = 100;
    /// <summary>
    /// money is the balance that upgrades spend; moneyTotal only grows and is reported in the
    /// GAME_END event.
    /// </summary>
    private float money;
    private float moneyTotal;

    /// <summary>
    /// Set by the first ShowEndGameStats call so that later calls return at once.
    /// </summary>
    private bool endGameFlag;

    /// <summary>
    /// Stays null until SetLinkToBotStats is called; bot kills are counted straight into this
    /// shared list.
    /// </summary>
    private List<PlayerStats> botStats;

    void Start()
    {
        // money has no initial value, so both totals start at zero.
        moneyTotal = money;

        language = ServiceProvider.GetLanguageManager();
        language.OnChangeLanguage += OnChangeLanguage;

        analytics = ServiceProvider.GetAnalytics();

        playerStats = new List<PlayerStats>();
        messages = new Queue<string>();

        playerKDA = new PlayerInGameKDA();

        // SetBonusMoney is passed in so that the message system can add money to the same balance.
        messageSystem = new MessageSystem(uiController, playerKDA, SetBonusMoney);

        killsAttr = AppUtils.PROPERTY_KILLS;
        deathsAttr = AppUtils.PROPERTY_DEATHS;
        teamAttr = AppUtils.PROPERTY_TEAM;
        weaponAttr = AppUtils.PROPERTY_WEAPON;
        // Uses the second AudioSource on the object, so the object needs at least two.
        audioSrc = GetComponents<AudioSource>()[1];

        settings = ServiceProvider.GetSettings();

        weaponSystem = settings.weaponSystem;
        defaultWeapon = settings.defaultWeapon;
        // The levels are copied from the settings field by field; the prices are filled in by
        // CheckWeaponPrice on the next line.
        weaponState = new WeaponProgress[4];
        for (int i = 0; i < weaponState.Length; i++)
        {
            weaponState[i] = new WeaponProgress();
            weaponState[i].key = settings.weaponStartState[i].key;
            weaponState[i].state = settings.weaponStartState[i].state;
        }

        CheckWeaponPrice();

        uiController.OnLeaveEvent += LeaveRoom;
        uiController.OnRespawnEvent += RespawnPlayer;
        uiController.OnReloadEvent += EnablePlayerReloading;
        uiController.OnUpdateWeapon += CheckWeaponUpdate;

        // Must run before any respawn, because CreatePlayer reads the team from
        // playerCustomProperties to pick a spawn array.
        IdentifyTeam();
        InitializeAxis();

        uiController.ShowRespawnWindow(money, weaponState, weaponSystem);
        UpdatePlayersInRoom();
        UpdateRoundStats();
        // Must run before UpdateLeaderboard, which slices the sorted playerStats.
        UpdatePlayerStats();
        UpdateLeaderboard();
        StartCoroutine(RefreshStats());

        analytics.SendEvent(analytics.GAME_START, new Dictionary<string, string>() { {analytics.KEY_PLAYERS,PhotonNetwork.playerList.Length.ToString() } });
    }

    /// <summary>
    /// Log lines were built with the old language's text, so they are cleared rather than
    /// translated.
    /// </summary>
    private void OnChangeLanguage(SmartLocalization.LanguageManager thisLanguageManager)
    {
        uiController.UpdatePlayersInRoom(PhotonNetwork.playerList.Length);
        if (messages.Count > 0)
        {
            messages.Clear();
            uiController.UpdateMessageWindow(string.Empty);
        }
    }

    private void IdentifyTeam()
    {
        playerCustomProperties = new ExitGames.Client.Photon.Hashtable();
        playerCustomProperties[teamAttr] = string.Empty;

        int redTeam = 0;
        int blueTeam = 0;

        // In team mode the joining player goes to the smaller team. With 3 red and 2 blue the
        // player becomes BLUE; on a tie, Random.Range(0, 2) returns 0 or 1 and picks one of the
        // two teams.
        if (settings.gameType == AppUtils.GAME_TDM)
        {
            foreach (var pl in PhotonNetwork.playerList)
            {
                string team = pl.CustomProperties[teamAttr] as string;
                switch (team)
                {
                    case PlayerTeam.RED:
                        ++redTeam;
                        break;
                    case PlayerTeam.BLUE:
                        ++blueTeam;
                        break;
                }
            }

            if (redTeam > blueTeam)
            {
                playerCustomProperties[teamAttr] = PlayerTeam.BLUE;
            }
            else if (redTeam < blueTeam)
            {
                playerCustomProperties[teamAttr] = PlayerTeam.RED;
            }
            else
            {
                int flag = UnityEngine.Random.Range(0, 2);
                if (flag == 1) playerCustomProperties[teamAttr] = PlayerTeam.RED;
                else playerCustomProperties[teamAttr] = PlayerTeam.BLUE;
            }
        }
        else if (settings.gameType == AppUtils.GAME_DM)
        {
            // In deathmatch the team value is the player's own ID string, so it is not the BLUE or
            // RED value that CreatePlayer checks for, and the DM spawn branch is taken.
            playerCustomProperties[teamAttr] = PhotonNetwork.player.ID.ToString();
        }
        else
        {
            // Any other game type stops setup here, before any properties are published.
            throw new Exception("0.1 Game Type Eror");
        }

        // Kills and deaths are stored as boxed floats, which is the type UpdatePlayerStats and the
        // kill handlers cast to.
        playerCustomProperties.Add(killsAttr, 0f);
        playerCustomProperties.Add(deathsAttr, 0f);
        playerCustomProperties.Add(weaponAttr, string.Empty);

        AddMessage(PhotonNetwork.player.NickName + " " + language.GetTextValue(logJoinToKey));
        PhotonNetwork.player.SetCustomProperties(playerCustomProperties);
    }

    private void InitializeAxis()
    {
        playerAxis = new PlayerAxis();

        uiController.SetAxisMove(playerAxis.forward, playerAxis.sideways);
        uiController.SetAxisDirection(playerAxis.lookFront, playerAxis.lookSideways);
    }

    private void CreatePlayer()
    {
        // An index from 0 to 5 (the int overload excludes its top), so each team spawn array must
        // hold at least SPAWNPOINTS_NUM points. The DM branch uses its own array length instead.
        int i = UnityEngine.Random.Range(0, SPAWNPOINTS_NUM);
        Vector3 spawnPosition;

        string team = playerCustomProperties[teamAttr] as string;
        if (team == PlayerTeam.BLUE)
        {
            spawnPosition = spawnPointsBlue[i].position;
        }
        else if (team == PlayerTeam.RED)
        {
            spawnPosition = spawnPointsRed[i].position;
        }
        else
        {
            int pointIndex = UnityEngine.Random.Range(0, spawnPointsDM.Length);
            spawnPosition = spawnPointsDM[pointIndex].position;
        }

        // Publishes the chosen weapon's name along with the team before the player object is
        // spawned.
        playerCustomProperties[weaponAttr] = defaultWeapon.weaponName;

        PhotonNetwork.player.SetCustomProperties(playerCustomProperties);

        // PhotonNetwork.Instantiate loads the prefab by name, so the prefab must be loadable under
        // that name.
        player = PhotonNetwork.Instantiate(playerPrefab.name, spawnPosition, Quaternion.identity, 0).GetComponent<PlayerController>();
        // These subscriptions are made again on every spawn and removed in CheckKill, so each
        // player instance has only one set of handlers.
        player.UpdateMoneyEvent += PickMoney;
        player.KillEvent += CheckKill;
        player.ShotEvent += UpdateShotsValue;
        player.ReloadEvent += DisplayReloadingOnUI;

        // Passes the current upgrade level of the chosen weapon, looked up by its key in
        // weaponState.
        player.Initialize(playerAxis, defaultWeapon, (int)Array.Find<WeaponProgress>(weaponState, delegate (WeaponProgress x) { return x.key == defaultWeapon.weaponKey; }).state);
        
        audioSrc.clip = settings.audioSpawn;
        audioSrc.Play();

        AddMessage(PhotonNetwork.player.NickName + " " + language.GetTextValue(logRespawnKey));

        uiController.UpdateMoney(money);
    }

    private void CheckWeaponPrice()
    {
        for (int i = 0; i < weaponState.Length; i++)
        {
            // The price is the cost of the next level, weaponCost[state + 1]; a weapon at level
            // index 2 shows weaponCost[3]. LEVEL_5 gets -1, which marks the top level.
            weaponState[i].price = weaponState[i].state != WeaponState.LEVEL_5 ?
                weaponSystem.weapons.Find(x => x.weaponKey == weaponState[i].key)
                .weaponCost[(int)weaponState[i].state + 1] :
                -1;
        }
    }

    private void RespawnPlayer(WeaponKey value)
    {
        // If no weapon matches the chosen key, the previous defaultWeapon is used.
        foreach (var wpn in weaponSystem.weapons)
        {
            if (wpn.weaponKey == value)
            {
                defaultWeapon = wpn;
                break;
            }
        }

        CreatePlayer();
    }

    private void EnablePlayerReloading()
    {
        player.TryReload();
    }

    private void CheckWeaponUpdate(WeaponKey wpnKey)
    {

        WeaponProgress wp = Array.Find<WeaponProgress>(weaponState, x=>x.key == wpnKey);

        // Compares against the next-level price; -1 marks the top level, which has none.
        // Refreshing the prices right after the state goes up keeps the window from offering the
        // same level twice.
        if (wp.price != -1 && wp.price <= money)
        {
            // Keeps the amount paid, because CheckWeaponPrice below overwrites wp.price with the
            // next level's price before the analytics event is sent.
            float paid = wp.price;
            money -= wp.price;
            wp.state++;
            CheckWeaponPrice();

            uiController.ShowRespawnWindow(money, weaponState, weaponSystem);
            uiController.SelectWeapon(wpnKey);

            audioSrc.clip = settings.weaponUpgrade;
            audioSrc.Play();
            analytics.SendEvent(analytics.SELLING_PURCHASE, new Dictionary<string, string>() { { analytics.KEY_CURRENCY, analytics.KEY_ROUND_CURRENCY },
                   {  analytics.KEY_ITEM, weaponSystem.weapons.Find(x=>x.weaponKey == wpnKey).weaponName},
                   {  analytics.KEY_COST, paid.ToString()},           });
        }
        else
        {
            // Plays when the weapon is at its top level or the balance is below the price.
            audioSrc.clip = settings.badInput;
            audioSrc.Play();
        }
    }

    private void LeaveRoom()
    {
        // Unhooking the UI first means that clicks made while the loading screen shows can no
        // longer respawn, reload or upgrade.
        uiController.OnLeaveEvent -= LeaveRoom;
        uiController.OnRespawnEvent -= RespawnPlayer;
        uiController.OnReloadEvent -= EnablePlayerReloading;
        uiController.OnUpdateWeapon -= CheckWeaponUpdate;

        AddMessage(PhotonNetwork.player.NickName + " " + language.GetTextValue(logDisconnectKey));

        uiController.ShowLoadingScreen();

        // Clears the local properties cache before leaving; OnLeftRoom then loads scene 1.
        PhotonNetwork.player.CustomProperties.Clear();
        PhotonNetwork.LeaveRoom();
    }

    private void PickMoney()
    {
        SetBonusMoney(moneyFromProp);
    }

    /// <summary>
    /// Public because it is also the callback given to MessageSystem; each call raises both the
    /// balance and the lifetime total.
    /// </summary>
    public void SetBonusMoney(float value)
    {
        moneyTotal += value;
        money += value;
        uiController.UpdateMoney(money);
    }

    private void UpdateShotsValue(float current, float total)
    {
        uiController.UpdateBulletsValue(current, total);

        // The reload button appears whenever the magazine is not full.
        if (current < total)
        {
            uiController.ShowReloadButton();
        }
    }

    private void DisplayReloadingOnUI(float time)
    {
        uiController.ShowReloadTxt();
        uiController.HideReloadButton();
    }

    #region calculater kills and deaths

    /// <summary>
    /// Called by the dying player's KillEvent with the killer's name and ID; a negative ID means a
    /// bot killed the player.
    /// </summary>
    private void CheckKill(string name, int id)
    { 
        uiController.HideReloadButton();
        player.UpdateMoneyEvent -= PickMoney;
        player.KillEvent -= CheckKill;
        player.ShotEvent -= UpdateShotsValue;
        player.ReloadEvent -= DisplayReloadingOnUI;

        //check who looser and who winer
        string enemyTeam = PhotonNetwork.player.CustomProperties[teamAttr] as string;
        string teamColor;
        if (enemyTeam == PlayerTeam.BLUE)
        {
            enemyTeam = PlayerTeam.RED;
            teamColor = "[ff0000]";
        }
        else
        {
            enemyTeam = PlayerTeam.BLUE;
            teamColor = "[0000ff]";
        }
        // Reads the room score, adds one and writes it back; the cast needs the room property to
        // hold a boxed float.
        float enemyScore = (float)PhotonNetwork.room.CustomProperties[enemyTeam];
        enemyScore++;
        PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { enemyTeam, enemyScore } });

        // Counts the death in playerKDA and stores the new total in the properties in one
        // expression.
        playerCustomProperties[deathsAttr] = playerKDA.Deaths += 1;
        PhotonNetwork.player.SetCustomProperties(playerCustomProperties);

        uiController.ShowKillMessage(language.GetTextValue(messageKilledKey) + " " + teamColor + "[b]" + name + "[/b][-]");
        // The respawn window opens two seconds later, from the coroutine.
        StartCoroutine(ShowRespawnWindow());

        if (id < 0)
        {
            // A bot kill is credited in the shared bot list, which shows up in the next
            // leaderboard refresh.
            if (botStats != null)
            {
                var killerStats = botStats.Find(x => x.uniqueID == id);
                killerStats.kills++;
            }
        }
        else
        {
            // Sent to all clients, this one included, so every client logs the kill and the
            // killer's client credits it.
            photonView.RPC("RPCKill", PhotonTargets.All, name, PhotonNetwork.player.NickName, id);
        }
    }
    #endregion

    #region give points for kills
    [PunRPC]
    private void RPCKill(string killer, string victim, int killerID)
    {
        bool updateProperties = false;

        // Only the client whose nickname and player ID both match the killer credits the kill, so
        // a second player with the same nickname does not.
        if (PhotonNetwork.player.NickName == killer)
        {
            if (PhotonNetwork.player.ID == killerID)
            {
                playerCustomProperties[killsAttr] = playerKDA.Kills += 1;

                // The victim is on the other team, so the colour tag is the opposite of this
                // client's own team.
                string teamColor = PhotonNetwork.player.CustomProperties[teamAttr] as string == PlayerTeam.BLUE ? "[ff0000]" : "[0000ff]";
                uiController.ShowKillMessage(language.GetTextValue(messageKillKey) + " " + teamColor + "[b]" + victim + "[/b][-]");

                updateProperties = true;

                SetBonusMoney(moneyForKill);
                // The killer's player object may already be destroyed, and Unity's object check
                // skips the popup in that case.
                if (player) player.ShowMoneyIncrease(moneyForKill);
            }
        }

        if (updateProperties)
        {
            PhotonNetwork.player.SetCustomProperties(playerCustomProperties);
        }

        AddMessage(killer + " " + language.GetTextValue(logKillKey) + " " + victim);
    }
    #endregion

    #region show respawn window
    private IEnumerator ShowRespawnWindow()
    {
        yield return new WaitForSeconds(2f);

        // Video ads alternate by death count: the first death (1) only preloads, and the second
        // (2) shows the ad.
        if (playerKDA.Deaths % 2 == 0)
            ServiceProvider.GetAdController().Show(AdvertiseKind.Video);
        else
            ServiceProvider.GetAdController().Preload(AdvertiseKind.Video);

        uiController.ShowRespawnWindow(money, weaponState, weaponSystem);
    }


    #endregion

    #region leaderboard stats
    private void UpdateRoundStats()
    {
        // Expects both team keys in the room properties to hold boxed floats; a missing key makes
        // the unboxing cast throw.
        uiController.UpdateBlueScore((float)PhotonNetwork.room.CustomProperties[PlayerTeam.BLUE]);
        uiController.UpdateRedScore((float)PhotonNetwork.room.CustomProperties[PlayerTeam.RED]);
    }

    private void UpdatePlayerStats()
    {
        // Drops entries that no longer match a network player by nickname and ID. Bot entries
        // usually match none, so they are dropped here and added again below.
        playerStats.RemoveAll(x=>Array.Find(PhotonNetwork.playerList, p => p.NickName == x.nickname && p.ID == x.uniqueID) == null);

        PlayerStats pl;

        foreach (var p in PhotonNetwork.playerList)
        {
            pl = playerStats.Find(player => player.nickname == p.NickName && player.uniqueID == p.ID);

            if (pl != null)
            {
                pl.kills = p.CustomProperties[killsAttr] != null ? (float)p.CustomProperties[killsAttr] : 0;
                pl.deaths = p.CustomProperties[deathsAttr] != null ? (float)p.CustomProperties[deathsAttr] : 0;

                if (p.CustomProperties[teamAttr] != null && (string)p.CustomProperties[teamAttr] != pl.team)
                {
                    pl.team = (string)p.CustomProperties[teamAttr];
                }
            }
            else
            {
                float kills = p.CustomProperties[killsAttr] != null ? (float)p.CustomProperties[killsAttr] : 0;
                float deaths = p.CustomProperties[deathsAttr] != null ? (float)p.CustomProperties[deathsAttr] : 0;
                string team = p.CustomProperties[teamAttr] != null ? (string)p.CustomProperties[teamAttr] : string.Empty;

                // The place is a placeholder; the numbering loop after the sort sets the real
                // place.
                pl = new PlayerStats(team, p.NickName, -1, kills, deaths, p.ID);
                playerStats.Add(pl);
            }
        }

        if (botStats != null)
        {
            playerStats.AddRange(botStats);
        }

        // Sorts by kills from most to fewest, then by deaths from fewest to most, then by nickname
        // and team. Of A at 5/2 and B at 5/1, B ranks first.
        playerStats.Sort((x, y) =>
        {
            if (x == null || y == null) return 0;
            if (x.kills > y.kills) return -1;
            else if (x.kills < y.kills) return 1;

            if (x.deaths < y.deaths) return -1;
            else if (x.deaths > y.deaths) return 1;

            int res = x.nickname.CompareTo(y.nickname);
            return res == 0 ? x.team.CompareTo(y.team) : res;
        });

        // Places are numbered from 1 in sorted order, which ShowEndGameStats reads for this
        // player.
        for (int i = 0; i < playerStats.Count; i++)
        {
            playerStats[i].place = i + 1;
        }
    }

    private void UpdateLeaderboard()
    {
        int count = playerStats.Count;
        // Shows at most the top five entries; fewer entries are shown as they are.
        if (count > 5) count = 5;

        uiController.UpdatePlayerStats(playerStats.GetRange(0, count));
    }

    private void UpdatePlayersInRoom()
    {
        int count;

        // The player count shown includes linked bots.
        if (botStats != null)
        {
            count = botStats.Count + PhotonNetwork.playerList.Length;
        }
        else
        {
            count = PhotonNetwork.playerList.Length;
        }

        uiController.UpdatePlayersInRoom(count);
    }

    private IEnumerator RefreshStats()
    {
        // Runs until StopAllCoroutines in ShowEndGameStats, or until the object stops.
        while (true)
        {
            yield return new WaitForSeconds(2.0f);

            UpdatePlayerStats();
            UpdateLeaderboard();
        }
    }

    public void SetLinkToBotStats(List<PlayerStats> _botStats)
    {
        // Keeps a reference to the caller's list, so later changes the caller makes to it appear
        // in each refresh.
        botStats = _botStats;
        UpdatePlayersInRoom();
    }

    public void AddBotKilling(string team, string victimName, string killerName, int killerID)
    {
        if (killerID > 0)
        {
            // RPCKill runs only on this client, so the kill is credited only if this client is the
            // killer, and only this client logs it.
            RPCKill(killerName, victimName, killerID);
        }

        // The team passed in is the victim's team; the other team gets the point.
        if (team == PlayerTeam.BLUE) team = PlayerTeam.RED;
        else team = PlayerTeam.BLUE;

        float enemyScore = (float)PhotonNetwork.room.CustomProperties[team];
        enemyScore++;
        PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { team, enemyScore } });
    }
    #endregion

    [PunRPC]
    private void ShowEndGameStats()
    {
        // The RPC can arrive more than once, and only the first call shows the results.
        if (!endGameFlag)
        {
            endGameFlag = true;
        }
        else return;

        // Stops the stats refresh and any pending respawn window.
        StopAllCoroutines();

        string team = PhotonNetwork.player.CustomProperties[teamAttr] as string;

        float redScore = (float)PhotonNetwork.room.CustomProperties[PlayerTeam.RED];
        float blueScore = (float)PhotonNetwork.room.CustomProperties[PlayerTeam.BLUE];

        string winnerTeam = string.Empty;

        if (redScore > blueScore)
        {
            winnerTeam = PlayerTeam.RED;
        }
        else if (blueScore > redScore)
        {
            winnerTeam = PlayerTeam.BLUE;
        }
        else if (blueScore == redScore)
        {
            // Equal scores give a draw; in deathmatch the team is an ID string, so the result is
            // either a draw or a loss.
            winnerTeam = "NONE";
        }

        string title;
        EndGameState state;
        AudioClip clip;

        if (winnerTeam == "NONE")
        {
            title = language.GetTextValue(drawKey);
            state = EndGameState.DRAW;
            clip = settings.audioDraw;
        }
        else if (winnerTeam == team)
        {
            title = language.GetTextValue(winKey);
            state = EndGameState.WIN;
            clip = settings.audioWin;
        }
        else
        {
            title = language.GetTextValue(loseKey);
            state = EndGameState.LOSE;
            clip = settings.audioLose;
        }

        audioSrc.clip = clip;
        audioSrc.Play();

        // Refreshes the standings so that the places and the DM winner come from the final
        // properties.
        UpdatePlayerStats();

        // Finds this player's own entry by nickname and ID to get the final place.
        int myPlace = playerStats.Find(player => player.nickname == PhotonNetwork.player.NickName && player.uniqueID == PhotonNetwork.player.ID).place;

        if(settings.gameType == AppUtils.GAME_DM)
        {
            // In deathmatch the title names the top-sorted player instead of a team result.
            title = playerStats[0].nickname + " " + language.GetTextValue(winPlayerKey);
        }

        // Uses the UIController component on this same object, not the serialized field.
        GetComponent<UIController>().ShowStats(title, redScore, blueScore, playerStats, myPlace);
        // Saves this round's kills, deaths and result.
        ServiceProvider.GetStorage().SetRoundStats(playerKDA.Kills, playerKDA.Deaths, state);
        
        analytics.SendEvent(analytics.GAME_END, new Dictionary<string, string>() { { analytics.KEY_KILLS, playerKDA.Kills.ToString()} ,
                                                                                    { analytics.KEY_DEATHS, playerKDA.Deaths.ToString()},
                                                                                    { analytics.KEY_PLAYERS, PhotonNetwork.playerList.Length.ToString()},
                                                                                    { analytics.KEY_MONEY_TOTAL, moneyTotal.ToString()} });
    }

    private void AddMessage(string message)
    {
        messages.Enqueue(message);

        // With five lines already queued, adding a sixth removes the oldest, and the window shows
        // the latest five, each followed by a newline.
        if (messages.Count > MESSAGES_TOTAL)
        {
            messages.Dequeue();
        }

        string allMessages = string.Empty;

        foreach (var msg in messages)
        {
            allMessages += msg + "\n";
        }

        uiController.UpdateMessageWindow(allMessages);
    }


    #region photon callbacks

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }


    /// <summary>
    /// Refreshes the player count and logs the departure; the leaderboard drops the player on its
    /// next refresh.
    /// </summary>
    public override void OnPhotonPlayerDisconnected(PhotonPlayer other)
    {
        Debug.Log("OnPhotonPlayerDisconnected() " + other.NickName);

        UpdatePlayersInRoom();
        AddMessage(other.NickName + " " + language.GetTextValue(logDisconnectKey));
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Debug.Log(PhotonNetwork.playerList.Length + " players in room");

        UpdatePlayersInRoom();
        AddMessage(newPlayer.NickName + " " + language.GetTextValue(logJoinToKey));
    }

    /// <summary>
    /// Any change to the room properties redraws both team scores.
    /// </summary>
    public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable t)
    {
        UpdateRoundStats();
    }

    public override void OnReceivedRoomListUpdate()
    {
        Debug.LogWarning("INITIALIZE ROOM PROPERTIES");
    }

    public override void OnLeftRoom()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
    #endregion

    private void OnDestroy()
    {
        // Removes the language handler so the manager no longer calls into this destroyed object.
        ServiceProvider.GetLanguageManager().OnChangeLanguage -= OnChangeLanguage;

        messageSystem.Dispose();
    }

}
