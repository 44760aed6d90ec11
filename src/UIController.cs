/*
 * Drives the in-game NGUI screen. It passes axis objects to the two joysticks and writes money,
 * ammo, score and scoreboard labels. It also opens and closes the settings, leaderboard, respawn,
 * loading and end-game windows, and turns button clicks into events that other code subscribes to.
 * The respawn window ties each WeaponDisplayer to a WeaponProgress entry by array index, and to a
 * Weapon by its key. Awake must run before UpdatePlayersInRoom, because that method reads the
 * language manager fetched in Awake.
 */
using System.Collections;

using UnityEngine;

using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

using Acme.Joys;

using SmartLocalization;

public enum InfoMessage
{
    MONEY,
    HEALTH
}

public class UIController : MonoBehaviour
{

    public delegate void OnClickUI();

    public delegate void OnClickUIParam(string key);

    public delegate void OnClickUIParamWpnKey(WeaponKey key);

    public event OnClickUI OnLeaveEvent;

    public event OnClickUI OnReloadEvent;

    /// <summary>
    /// Raised by OnClickRespawn with the key of each weapon card whose toggle is on.
    /// </summary>
    public event OnClickUIParamWpnKey OnRespawnEvent;

    /// <summary>
    /// Raised by OnClickUpdateWeapon for each card flagged as pressed.
    /// </summary>
    public event OnClickUIParamWpnKey OnUpdateWeapon;

    #region private members

    #region serializable fields

    [Header("Windows")]
    [SerializeField]
    private GameObject popUpSettings;

    [SerializeField]
    private GameObject leaderboard;

    [SerializeField]
    private GameObject endGameStats;

    [SerializeField]
    private GameObject respawnWindow; //describes select weapon type

    [SerializeField]
    private GameObject loadingScreen;

    [SerializeField]
    private UILabel moneyInRespawnWindow;

    [Header("Pop Up Messages")]
    [SerializeField]
    private UILabel killMessage;

    [SerializeField]
    private NotificationUI notificationMess;

    [Header("Control")]
    [SerializeField]
    private NguiJoystick leftJoystick; //left axis

    [SerializeField]
    private NguiJoystick rightJoystick;

    [SerializeField]
    private GameObject reloadButton;

    [Header("UI Elements")]
    [SerializeField]
    private UILabel playersInRoom;

    [SerializeField]
    private UILabel messagesWindow;

    [SerializeField]
    private UILabel moneyTxt;

    [SerializeField]
    private UILabel bulletsTxt;

    [SerializeField]
    private UILabel blueScore;

    [SerializeField]
    private UILabel redScore;

    [Space(20)]
    [SerializeField]
    private WeaponDisplayer[] weapons;

    /// <summary>
    /// Live leaderboard rows, filled in list order. There must be at least as many rows as players
    /// passed in, or the indexer throws.
    /// </summary>
    [SerializeField]
    private List<UIPlayerInfo> playerStats;

    [Header("End Game")]
    [SerializeField]
    private UILabel endGameMessage;

    [SerializeField]
    private UILabel endgameBlueScore;

    [SerializeField]
    private UILabel endgameRedScore;

    [SerializeField]
    private List<UIPlayerInfo> endGamePlayerStats;

    #endregion

    private LanguageManager languageManager;

    /// <summary>
    /// Sprite names picked by PlayerTeam. A team that is neither red nor blue gets an empty sprite
    /// name.
    /// </summary>
    private string redTeamIcon = "team_marker_02";

    private string blueTeamIcon = "team_marker_01";

    #region SmartLocalisation keys

    /// <summary>
    /// Localisation key, resolved through languageManager each time the player count is shown.
    /// </summary>
    private string playersInRoomsKey = "Game.PlayersInRoom";

    #endregion

    #endregion

    private void Awake()
    {
        languageManager = ServiceProvider.GetLanguageManager();
    }

    /// <summary>
    /// The left stick feeds the movement axes. SetAxisDirection routes the right stick the same
    /// way.
    /// </summary>
    public void SetAxisMove(Axis axisX , Axis axisY)
    {
        leftJoystick.Listen(axisX, axisY);
    }

    public void SetAxisDirection(Axis axisX , Axis axisY)
    {
        rightJoystick.Listen(axisX, axisY);
    }

    /// <summary>
    /// Row i shows place i + 1, so stats are expected in ranking order. place is 1-based: place 3
    /// highlights row index 2, and place 0 highlights no row. The highlight is only switched on
    /// here, never off.
    /// </summary>
    public void ShowStats(string message , float redScore , float blueScore , List<PlayerStats> stats , int place)
    {
        for (int i = 0; i < stats.Count;++i)
        {
            if (i+1 == place)
            {
                endGamePlayerStats[i].SelectInfo();
            }

            // Chooses the team icon for this row.
            string team = string.Empty;
            if (stats[i].team == PlayerTeam.RED)
            {
                team = redTeamIcon;
            }
            else if (stats[i].team == PlayerTeam.BLUE)
            {
                team = blueTeamIcon;
            }

            endGamePlayerStats[i].place.text = (i + 1).ToString();
            endGamePlayerStats[i].team.spriteName = team;
            endGamePlayerStats[i].nickname.text = stats[i].nickname;
            endGamePlayerStats[i].kills.text = stats[i].kills.ToString();
            endGamePlayerStats[i].deaths.text = stats[i].deaths.ToString();
        }

        // Blanks the rows beyond the players given. For example, 3 players in 8 rows clear rows 3
        // to 7.
        for (int i = stats.Count; i < endGamePlayerStats.Count; ++i)
        {
            endGamePlayerStats[i].place.text = string.Empty;
            endGamePlayerStats[i].team.spriteName = string.Empty;
            endGamePlayerStats[i].nickname.text = string.Empty;
            endGamePlayerStats[i].kills.text = string.Empty;
            endGamePlayerStats[i].deaths.text = string.Empty;
        }

        endgameBlueScore.text = blueScore.ToString();
        endgameRedScore.text = redScore.ToString();
        endGameMessage.text = message;

        // The window is shown only after every label is filled.
        endGameStats.SetActive(true);
    }

    public void ShowSystemMessage(string message , float value)
    {
        notificationMess.ShowNotification(message, value); 
    }

    public void ShowLoadingScreen(){
        loadingScreen.SetActive(true);
    }

    public void ShowKillMessage(string message)
    {
        killMessage.text = message;
        killMessage.gameObject.SetActive(true);

        // This stops every coroutine on this component, not only the earlier hide timer.
        StopAllCoroutines();
        StartCoroutine(HideKillMessage());
    }

    /// <summary>
    /// Card i is paired with states[i], so states needs at least weapons.Length entries. The Weapon
    /// itself is found by key, so system.weapons may be in any order. stateIndex picks the entry
    /// for the current upgrade level in each progress array.
    /// </summary>
    public void ShowRespawnWindow(float value , WeaponProgress[] states , WeaponSystem system)
    {
        respawnWindow.SetActive(true);
        moneyInRespawnWindow.text = value.ToString();
 
        for(int i = 0;i  < weapons.Length;++ i)
        {
            weapons[i].UpdatePrice(states[i].price);
            weapons[i].UpdateAvailable(states[i].state);
            Weapon wpn = system.weapons.Find(x => x.weaponKey == weapons[i].weaponKey);

            int stateIndex = (int)states[i].state;
            // Bar values are clamped to 0..1. Damage is (min + max) / 2 / 100: min 20 and max 40
            // give 0.3. A shotgun multiplies that by its bullet count, so 5 bullets give 1.5,
            // clamped to 1. Fire rate is 0.3 / firerate, so 0.6 gives 0.5. Range is lifeTime / 18,
            // so 9 gives 0.5.
            if (stateIndex != WeaponState.CLOSED)
                weapons[i].UpdateStats(Mathf.Clamp01((wpn.minDamageProgress[stateIndex] + wpn.maxDamageProgress[stateIndex]) * .5f / 100f * (weapons[i].weaponKey == WeaponKey.SHOTGUN ? wpn.bulletNumProgress[stateIndex] : 1f)), Mathf.Clamp01(.3f / wpn.firerateProgress[stateIndex]), Mathf.Clamp01(wpn.lifeTimeProgress[stateIndex] / 18f));
            else
                weapons[i].UpdateStats(0f, 0f, 0f);
        }
    }

    public void SelectWeapon(WeaponKey wpnKey)
    {
       // Expects a card whose key matches wpnKey.
       System.Array.Find(weapons, x => x.weaponKey == wpnKey).SelectWeapon();
    }

    public void ShowReloadTxt()
    {
        // Placeholder shown in place of the ammo count.
        bulletsTxt.text = "- / -";
    }

    public void ShowReloadButton()
    {
        reloadButton.SetActive(true);
    }

    public void HideReloadButton()
    {
        reloadButton.SetActive(false);
    }

    public void UpdateMoney(float money)
    {
        moneyTxt.text = money.ToString();
    }

    public void UpdateBulletsValue(float current , float total)
    {
        // Joined with no spaces, so 12 and 30 show as "12/30".
        bulletsTxt.text = current + "/" + total;
    }

    public void UpdatePlayersInRoom(int value)
    {
        playersInRoom.gameObject.SetActive(true);
        // The localised text, a space, then the count. The label is also made visible here.
        playersInRoom.text = languageManager.GetTextValue(playersInRoomsKey) + " " + value.ToString();
    }

    public void UpdateMessageWindow(string message)
    {
        messagesWindow.text = message;
    }

    public void UpdateBlueScore(float value)
    {
        blueScore.text = value.ToString();
    }

    public void UpdateRedScore(float value)
    {
        redScore.text = value.ToString();
    }

    /// <summary>
    /// Fills the live leaderboard the same way ShowStats fills the end-game table, but highlights
    /// no row.
    /// </summary>
    public void UpdatePlayerStats(List<PlayerStats> stats)
    {
        for (int i = 0; i < stats.Count; ++i)
        {
            string team = string.Empty;
            if(stats[i].team == PlayerTeam.RED)
            {
                team = redTeamIcon;
            }else if(stats[i].team == PlayerTeam.BLUE)
            {
                team = blueTeamIcon;
            }

            playerStats[i].place.text = (i + 1).ToString();
            playerStats[i].team.spriteName = team;
            playerStats[i].nickname.text = stats[i].nickname;
            playerStats[i].kills.text = stats[i].kills.ToString();
            playerStats[i].deaths.text = stats[i].deaths.ToString();
        }

        for (int i = stats.Count ; i < playerStats.Count; ++i)
        {
            playerStats[i].place.text = string.Empty;
            playerStats[i].team.spriteName = string.Empty;
            playerStats[i].nickname.text = string.Empty;
            playerStats[i].kills.text = string.Empty;
            playerStats[i].deaths.text = string.Empty;
        }
    }
    #region OnClick Methods

    public void OnClickLeaveBtn()
    {
        this.OnLeaveEvent();
    }

    public void OnClickCloseSettings()
    {
        popUpSettings.SetActive(false);
    }

    public void OnClickLeaderboard()
    {
        // activeInHierarchy is also false when a parent is inactive, so in that case the click
        // always sets the board active.
        leaderboard.SetActive(!leaderboard.activeInHierarchy);
    }

    public void OnClickSettings()
    {
        popUpSettings.SetActive(true);
    }

    public void OnClickRespawn()
    {
        // Raises one event per toggled card: none if no card is toggled, several if several are.
        // The window closes either way.
        foreach(WeaponDisplayer w in weapons)
        {
           if(w.IsTogglePressed())
            {
                this.OnRespawnEvent(w.weaponKey);
            }
        }

        respawnWindow.SetActive(false);
    }

    public void OnClickUpdateWeapon()
    {
        foreach (WeaponDisplayer w in weapons)
        {
            if (w.pressed)
            {
                this.OnUpdateWeapon(w.weaponKey);
                // Clears the flag so the next click does not raise the event again for this card.
                w.pressed = false;
            }
        }
    }

    public void OnClickWeapon(float key)
    {
    }

    public void OnClickReload()
    {
        this.OnReloadEvent();
    }


    #endregion

    /// <summary>
    /// Each kill message stops the earlier timer and starts its own, so it stays up for 1.5 s.
    /// </summary>
    IEnumerator HideKillMessage()
    {
        yield return new WaitForSeconds(1.5f);
        killMessage.gameObject.SetActive(false);
    }

}
