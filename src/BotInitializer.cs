/*
 * Runs four AI bots for a match on the master client and sets them aside while other players are
 * in the room. Start launches EnableBots, which builds the bots once through CreateBot, places
 * each one and hands the shared botStats list to gameController. A bot's death event goes to
 * RunSpawn, which updates stats and queues ImitateRespawn; a bot's path request goes to
 * SetNewPath. The Photon callbacks switch the bots off when another player joins and back on ten
 * seconds after the room drops to one player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine;

public class BotInitializer : PunBehaviour {
    [Header("Spawn Points")] [SerializeField]
    private List<Transform> spawnPointsRed;

    [SerializeField] private List<Transform> spawnPointsBlue;
    [SerializeField] private List<Transform> spawnPointsDM;

    [Space(20)] [SerializeField] private List<Path> redStartPaths;
    [SerializeField] private List<Path> redPaths;
    [SerializeField] private List<Path> blueStartPaths;
    [SerializeField] private List<Path> bluePaths;
    [Header("DM")] [SerializeField] private List<Path> dmPaths;

    [SerializeField] private List<Path> dmMiddlePath;

    [SerializeField] private WeaponSystem weaponSystem;
    [SerializeField] private GameController gameController;

    [Space(20)] [SerializeField] private GameObject botPrefab;
    /// <summary>
    /// Delay in seconds between a bot's death and its reappearance in ImitateRespawn.
    /// </summary>
    private float botRespawnTime = 4.0f;

    /// <summary>
    /// Holds the same bots in the same order as botStats; stats entries are matched to bots by
    /// uniqueID, not by position.
    /// </summary>
    private List<BotController> bots;
    private List<PlayerStats> botStats;
    private bool botsInitialized = false, botsActive = false;
    private Coroutine botActivatingCoroutine;
    private GlobalSettings settings;

    private void Start() {
        bots = new List<BotController>();
        botStats = new List<PlayerStats>();
        settings = ServiceProvider.GetSettings();
        if (PhotonNetwork.isMasterClient) {
            botActivatingCoroutine = StartCoroutine(EnableBots());
        }
    }

    /// <summary>
    /// The flag makes this run only once, so later EnableBots calls reuse the existing bots. Each
    /// chosen name joins the exclusion list along with the local player's nickname, so the
    /// randomizer is asked to avoid both. Bot ids are negative, from -1 to -4, which lets RunSpawn
    /// tell a bot killer from a player.
    /// </summary>
    private void InitializeBots() {
        if (botsInitialized == false) {
            botsInitialized = true;
            var nicknamesToExclude = new List<string>();
            nicknamesToExclude.Add(PhotonNetwork.player.NickName);
            string botName;
            if (settings.gameType == AppUtils.GAME_TDM) {
                botName = NameRandomizer.GetRandomName(nicknamesToExclude);
                nicknamesToExclude.Add(botName);
                CreateBot(PlayerTeam.RED, -1, botName);
                botName = NameRandomizer.GetRandomName(nicknamesToExclude);
                nicknamesToExclude.Add(botName);
                CreateBot(PlayerTeam.RED, -2, botName);
                botName = NameRandomizer.GetRandomName(nicknamesToExclude);
                nicknamesToExclude.Add(botName);
                CreateBot(PlayerTeam.BLUE, -3, botName);
                botName = NameRandomizer.GetRandomName(nicknamesToExclude);
                nicknamesToExclude.Add(botName);
                CreateBot(PlayerTeam.BLUE, -4, botName);
            }
            else {
                // In deathmatch the team string is the bot's own id, for example "-1", so every
                // bot is on its own team.
                for (var i = -1; i > -5; i--) {
                    botName = NameRandomizer.GetRandomName(nicknamesToExclude);
                    nicknamesToExclude.Add(botName);
                    CreateBot(i.ToString(), i, botName);
                }
            }
        }
    }

    /// <summary>
    /// Waits the given delay, builds the bots if needed, and stops early if they are already
    /// active.
    /// </summary>
    IEnumerator EnableBots(float time = 0.0f) {
        yield return new WaitForSeconds(time);
        if (botsInitialized == false) {
            InitializeBots();
        }

        if (botsActive == true) {
            yield break;
        }

        foreach (var bot in bots) {
            List<Transform> randPath = null;
            Vector3 spawnPt = Vector3.zero;
            switch (settings.gameType) {
                case AppUtils.GAME_DM:
                    // One index picks both the spawn point and the path, so dmPaths must line up
                    // with spawnPointsDM and be at least as long.
                    var index = UnityEngine.Random.Range(0, spawnPointsDM.Count);
                    randPath = dmPaths[index].points;
                    spawnPt = spawnPointsDM[index].position;
                    break;
                case AppUtils.GAME_TDM:
                    randPath = GetRandomTeamStartPath(bot.Team);
                    spawnPt = GetRandomTeamSpawnPoint(bot.Team);
                    break;
                default:
                    throw new Exception("02. nope");
            }

            // The bot is moved while still inactive, so it appears at the new spot.
            bot.transform.position = spawnPt;
            bot.gameObject.SetActive(true);
            // Each activation gives a bot a random weapon from weaponSystem and resets its weapon
            // level to 0.
            bot.Initialize(randPath, weaponSystem.weapons[UnityEngine.Random.Range(0, weaponSystem.weapons.Count)],
                bot.Team, 0);
        }

        botsActive = true;
        // Passes the live list itself, so later kill and death counts show through without another
        // call.
        gameController.SetLinkToBotStats(botStats);
    }

    /// <summary>
    /// Bots are only hidden, not destroyed, and their stats stay, so EnableBots can bring back the
    /// same instances.
    /// </summary>
    private void DisableBots() {
        if (botsActive == false) {
            return;
        }

        foreach (var bot in bots) {
            bot.DisableUI();
            bot.gameObject.SetActive(false);
        }

        botsActive = false;
        gameController.SetLinkToBotStats(null);
    }

    public bool IsBotsActive() {
        return botsActive;
    }

    /// <summary>
    /// Initial placement uses a team spawn point, but EnableBots moves the bot before it is shown.
    /// The instance starts inactive with zeroed stats.
    /// </summary>
    private void CreateBot(string team, int uniqueID, string nickname) {
        var position = GetRandomTeamSpawnPoint(team);
        var spawned = Instantiate(botPrefab, position, Quaternion.identity);
        var bot = spawned.GetComponent<BotController>();
        bot.DeathEvent += RunSpawn;
        bot.NeedPathEvent += SetNewPath;
        bot.Team = team;
        bot.nickname = nickname;
        bot.uniqueID = uniqueID;
        bots.Add(bot);
        spawned.SetActive(false);
        botStats.Add(new PlayerStats(bot.Team, bot.nickname, 0, 0, 0, bot.uniqueID));
    }

    /// <summary>
    /// In deathmatch every bot gets the first middle path; in team play a random middle path for
    /// its team.
    /// </summary>
    private void SetNewPath(BotController bot) {
        if (settings.gameType == AppUtils.GAME_DM) {
            bot.SetNewPath(dmMiddlePath[0].points);
        }
        else {
            var newPath = GetRandomTeamMiddlePath(bot.Team);
            bot.SetNewPath(newPath);
        }
    }

    /// <summary>
    /// Only kills by bots, which have negative ids, are counted here; the victim's death is always
    /// counted.
    /// </summary>
    private void RunSpawn(BotController bot, int killerID, string killerName) {
        gameController.AddBotKilling(bot.Team, bot.nickname, killerName, killerID);
        if (killerID < 0) {
            botStats.Find(x => x.uniqueID == killerID).kills++;
        }

        botStats.Find(x => x.uniqueID == bot.uniqueID).deaths++;
        bot.gameObject.SetActive(false);
        StartCoroutine(ImitateRespawn(bot));
    }

    /// <summary>
    /// The weapon stays the same while its level grows by one per respawn up to 4. From level 3,
    /// 3+1=4 is below 5, so it becomes 4; from 4, 4+1=5 is not below 5, so it stays 4.
    /// </summary>
    IEnumerator ImitateRespawn(BotController bot) {
        yield return new WaitForSeconds(botRespawnTime);
        List<Transform> randPath = null;
        Vector3 spawnPt = Vector3.zero;
        switch (settings.gameType) {
            case AppUtils.GAME_DM:
                var index = UnityEngine.Random.Range(0, spawnPointsDM.Count);
                randPath = dmPaths[index].points;
                spawnPt = spawnPointsDM[index].position;
                break;
            case AppUtils.GAME_TDM:
                randPath = GetRandomTeamStartPath(bot.Team);
                spawnPt = GetRandomTeamSpawnPoint(bot.Team);
                break;
            default:
                throw new Exception("02. nope nope");
        }

        bot.transform.position = spawnPt;
        bot.gameObject.SetActive(true);
        bot.Initialize(randPath, bot.Weapon, bot.Team, bot.WeaponLevel + 1 >= 5 ? bot.WeaponLevel : ++bot.WeaponLevel);
    }

    /// <summary>
    /// Drops the handlers this component added in CreateBot.
    /// </summary>
    private void OnDestroy() {
        foreach (var bot in bots) {
            bot.DeathEvent -= RunSpawn;
            bot.NeedPathEvent -= SetNewPath;
        }
    }

    /// <summary>
    /// Any team other than RED, deathmatch ids included, draws from the blue spawn points.
    /// </summary>
    private Vector3 GetRandomTeamSpawnPoint(string team) {
        if (team == PlayerTeam.RED) {
            return spawnPointsRed[UnityEngine.Random.Range(0, spawnPointsRed.Count)].position;
        }

        return spawnPointsBlue[UnityEngine.Random.Range(0, spawnPointsBlue.Count)].position;
    }

    private List<Transform> GetRandomTeamStartPath(string team) {
        if (team == PlayerTeam.RED) {
            return redStartPaths[UnityEngine.Random.Range(0, redStartPaths.Count)].points;
        }

        return blueStartPaths[UnityEngine.Random.Range(0, blueStartPaths.Count)].points;
    }

    private List<Transform> GetRandomTeamMiddlePath(string team) {
        if (team == PlayerTeam.RED) {
            return redPaths[UnityEngine.Random.Range(0, redPaths.Count)].points;
        }

        return bluePaths[UnityEngine.Random.Range(0, bluePaths.Count)].points;
    }

    #region Photon Callbacks

    public override void OnPhotonPlayerDisconnected(PhotonPlayer other) {
        // A player count of one means only this client remains, so bots return after a ten second
        // wait.
        if (PhotonNetwork.playerList.Length == 1) {
            botActivatingCoroutine = StartCoroutine(EnableBots(10.0f));
        }
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
        // StopAllCoroutines also cancels pending ImitateRespawn waits, so dead bots don't reappear
        // after DisableBots hides the rest.
        if (PhotonNetwork.isMasterClient && PhotonNetwork.playerList.Length > 1) {
            if (botActivatingCoroutine != null) {
                StopCoroutine(botActivatingCoroutine);
            }

            StopAllCoroutines();
            DisableBots();
        }
    }
    #endregion

    /// <summary>
    /// Wrapper for one list of waypoints, so the inspector can hold lists of paths.
    /// </summary>
    [System.Serializable]
    private class Path {
        public List<Transform> points;
    }
}
