/*
 * Plays rounds and checks their rules: room and player properties at setup, and team choice for
 * joiners. It covers the respawn shop that spends round money on weapon unlocks and upgrades, and
 * the live top-five board. It also covers the round end with its countdown, result, saved counter
 * and hidden room, leaving back to the menu, and the analytics printed along the way. Some cases
 * shorten the round in settings before Play, and some call private members or RPCs directly to
 * reach the end without waiting.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RoundTests : GameTest
    {
        /// <summary>
        /// Looked up on every access, so it always returns the controller in the current scene.
        /// </summary>
        private static GameController Game
        {
            get { return Find<GameController>(); }
        }

        [Fact]
        public void RoundSetupSetsTeamPropertiesHudAndJoinLine()
        {
            Play();
            Hashtable room = PhotonNetwork.room.CustomProperties;
            // Team scores start at 0, the recorded health props start empty, and the room is
            // marked ready with its mode. Only roomReady and GAME_TYPE are listed in the lobby,
            // where joining players can see them.
            Assert.Equal(new object[] { 0f, 0f, string.Empty, true, "TDM" }, new[] { "RED", "BLUE", "propHAttr", "roomReady", "GAME_TYPE" }.Select(k => room[k]));
            Assert.IsType<float>(room["RefTime"]);
            Assert.Equal(new[] { "roomReady", "GAME_TYPE" }, PhotonNetwork.room.PropertiesListedInLobby);
            Hashtable me = PhotonNetwork.player.CustomProperties;
            Assert.Contains((string)me["Team"], new[] { "RED", "BLUE" });
            Assert.Equal(0f, me["Kills"]);
            // The count reads 5, although only one network player has joined.
            Assert.Equal(Say("Game.PlayersInRoom") + " 5", Text("PlayersInRoom"));
            Assert.Equal("Ann " + Say("Log.JoinTo") + "\n", Text("Messages"));
            Assert.True(Shown("RespawnWindow"));
        }

        [Theory]
        [InlineData("TDM", "RED", "BLUE")]
        [InlineData("TDM", "BLUE", "RED")]
        [InlineData("DM", "BLUE", "2")]
        public void JoinerTakesTheSmallerTeamOrItsOwnIdInDeathmatch(string mode, string hostTeam, string expected)
        {
            // A joiner takes the team the host is not in. In deathmatch the team is the joiner's
            // own player id as text, "2" for the second player.
            Host.HoldRoom(mode, hostTeam, string.Empty);
            Play(mode);
            Assert.Equal(expected, PhotonNetwork.player.CustomProperties["Team"]);
            // The holding host's nickname shows on one of the five board rows.
            Assert.Contains("Host", Enumerable.Range(1, 5).Select(i => Text("Board" + i + "Nick")));
        }

        [Fact]
        public void RespawnWindowSellsWeaponsForRoundMoneyAndRespawnsImmortal()
        {
            Play();
            // Prices follow the order of Scenes.CardKeys. AUTO starts locked and PISTOL does not.
            Assert.Equal(new[] { "100", "200", "250", "400" }, Scenes.CardKeys.Select(k => Text("Price_" + k)));
            Assert.True(Shown("Lock_AUTO") && !Shown("Lock_PISTOL"));
            Assert.Equal(0, GameObject.Find("Damage_AUTO").GetComponent<UISprite>().width);
            // The bar width is 272 pixels scaled by the ratio of the two stat values.
            Assert.Equal((int)(0.3f / 0.4f * 272f), GameObject.Find("Firerate_PISTOL").GetComponent<UISprite>().width);
            // The second AudioSource plays the shop's feedback clips.
            AudioSource sound = Game.GetComponents<AudioSource>()[1];

            Host.Click("AUTO");
            // A locked weapon cannot be selected.
            Assert.False(GameObject.Find("AUTO").GetComponent<UIToggle>().value);
            // With no round money the unlock fails, plays badInput and the weapon stays locked.
            Host.Click("Upgrade_AUTO");
            Assert.Equal(ServiceProvider.GetSettings().badInput, sound.clip);
            Assert.True(Shown("Lock_AUTO"));

            Game.SetBonusMoney(200f);
            // 200 money pays exactly for the unlock, leaving 0. The next upgrade is priced at 150,
            // and the weapon becomes selected.
            Host.Click("Upgrade_AUTO");
            Assert.Equal(ServiceProvider.GetSettings().weaponUpgrade, sound.clip);
            Assert.False(Shown("Lock_AUTO"));
            Assert.Equal("0", Text("RespawnMoney"));
            Assert.Equal("150", Text("Price_AUTO"));
            Assert.True(GameObject.Find("AUTO").GetComponent<UIToggle>().value);

            PlayerController player = Spawn();
            Assert.Equal("Auto", PhotonNetwork.player.CustomProperties["Weapon"]);
            // Players spawn 17 units from the centre on the x axis, on one side or the other.
            Assert.Equal(17f, Mathf.Abs(player.transform.position.x));
            Assert.Equal("30/30", Text("Bullets"));
            Assert.False(Shown("RespawnWindow"));
            Host.Key(KeyCode.M);
            Assert.Equal(100f, Health(player));
            // M costs nothing during the first 3 s after respawn and 30 health afterwards.
            Host.Wait(3f);
            Host.Key(KeyCode.M);
            Assert.Equal(70f, Health(player));
            Vector3 camera = Camera.main.transform.position;
            // The main camera follows the player to within 0.5 units in x and y.
            Assert.True(new Vector2(camera.x - player.transform.position.x, camera.y - player.transform.position.y).magnitude < 0.5f);
        }

        [Fact]
        public void TheTopLevelOffersNoFurtherUpgrade()
        {
            Play();
            // The four pistol levels use up exactly the 700 given. At the top level the upgrade
            // button hides, and calling CheckWeaponUpdate directly neither spends money nor raises
            // the state past 4.
            Game.SetBonusMoney(700f);
            for (int level = 1; level <= 4; level++)
            {
                Host.Click("Upgrade_PISTOL");
            }
            Assert.False(Shown("Upgrade_PISTOL"));
            Call(Game, "CheckWeaponUpdate", WeaponKey.PISTOL);
            Assert.Equal("0", Text("RespawnMoney"));
            Assert.Equal(4f, Get<WeaponProgress[]>(Game, "weaponState")[0].state);
        }

        [Fact]
        public void LeaderboardShowsTheTopFiveLiveAndToggles()
        {
            Play();
            // The private bot list is edited directly, and the board refreshes within 2 s. Most
            // kills rank first, the bot with 2 deaths ranks fifth, and the player lands between
            // them.
            List<PlayerStats> bots = Get<List<PlayerStats>>(Game, "botStats");
            bots[2].kills = 3;
            bots[0].deaths = 2;
            Host.Wait(2f);
            Assert.Equal(bots[2].nickname, Text("Board1Nick"));
            Assert.Equal("3", Text("Board1Kills"));
            Assert.Equal(bots[0].nickname, Text("Board5Nick"));
            Assert.Contains("Ann", Enumerable.Range(2, 3).Select(i => Text("Board" + i + "Nick")));

            Host.Click("Leaderboard");
            Assert.True(Shown("LeaderboardWindow"));
            Host.Click("Leaderboard");
            Assert.False(Shown("LeaderboardWindow"));
        }

        [Fact]
        public void RoundEndsWithCountdownResultsSavedStatsAndAHiddenRoom()
        {
            // Round time is shortened to 13 s before Play so the round ends within the test.
            ServiceProvider.GetSettings().roundTime = 13f;
            Play();
            AudioSource sound = Game.GetComponents<AudioSource>()[1];
            Host.Wait(2f);
            // After 2.5 s of game time the round timer reads 10. The start-countdown clip plays
            // first and the plain countdown clip a second later.
            Assert.Equal("10", Text("RoundTime"));
            Assert.Equal(ServiceProvider.GetSettings().audioStartCountdown, sound.clip);
            Host.Wait(1f);
            Assert.Equal(ServiceProvider.GetSettings().audioCountdown, sound.clip);
            string team = (string)PhotonNetwork.player.CustomProperties["Team"];
            // Giving the player's team 100 points makes the round a win.
            PhotonNetwork.room.SetCustomProperties(new Hashtable { { team, 100f } });

            Host.Wait(10f);
            Assert.Equal("0", Text("RoundTime"));
            Assert.Equal(Say("Game.Win"), Text("EndGameMessage"));
            // The player's row on the end screen is found by nickname and must be marked as
            // selected.
            int place = Enumerable.Range(1, 6).First(i => Text("End" + i + "Nick") == "Ann");
            Assert.True(Shown("End" + place + "Selected"));
            Assert.Equal(1f, PlayerPrefs.GetFloat("WIN"));
            Assert.False(PhotonNetwork.room.IsVisible);

            Host.Click("EndLeave");
            Host.Wait(0.1f);
            // One win and no losses show as 100 percent on the profile.
            Assert.Equal("100", Text("ProfileWins"));
        }

        [Theory]
        [InlineData(1f, 3f, "Game.Lose", "LOSE")]
        [InlineData(2f, 2f, "Game.Draw", "DRAW")]
        public void ResultsLoseOrDraw(float own, float other, string title, string counter)
        {
            Play();
            string team = (string)PhotonNetwork.player.CustomProperties["Team"];
            // Both scores are set and the end RPC is called at once, so no timer wait is needed: 1
            // against 3 loses, 2 against 2 draws.
            PhotonNetwork.room.SetCustomProperties(new Hashtable { { team, own }, { team == "RED" ? "BLUE" : "RED", other } });
            Game.photonView.RPC("ShowEndGameStats", PhotonTargets.All);
            Assert.Equal(Say(title), Text("EndGameMessage"));
            Assert.Equal(1f, PlayerPrefs.GetFloat(counter));
        }

        [Fact]
        public void DeathmatchResultNamesTheWinnerAndHidesTeamUi()
        {
            Play("DM");
            Assert.False(Shown("TeamScores"));
            // A bot with 4 kills beats the player's 0. The message names the first row followed by
            // the win text.
            Get<List<PlayerStats>>(Game, "botStats")[1].kills = 4;
            Game.photonView.RPC("ShowEndGameStats", PhotonTargets.All);
            Assert.Equal(Text("End1Nick") + " " + Say("Game.PlayerWin"), Text("EndGameMessage"));
            Assert.NotEqual("Ann", Text("End1Nick"));
        }

        [Fact]
        public void LeaveGoesBackToTheMenuThroughTheLoadingScreen()
        {
            Play();
            Room room = PhotonNetwork.room;
            // No wait is needed here: the menu is loaded and the room and player properties are
            // cleared right after the click. A second Play then gets a new room.
            Host.Click("Leave");
            Assert.Equal("Menu", Engine.SceneName);
            Assert.Null(PhotonNetwork.room);
            Assert.Empty(PhotonNetwork.player.CustomProperties);
            Assert.True(Shown("NameField"));
            Play();
            Assert.NotEqual(room, PhotonNetwork.room);
        }

        [Fact]
        public void AnalyticsEventsReachTheAdSdk()
        {
            // A 3 s round ends inside the 3 s wait, so all three events are printed: start, pistol
            // purchase and end.
            ServiceProvider.GetSettings().roundTime = 3f;
            Play();
            Game.SetBonusMoney(100f);
            Host.Click("Upgrade_PISTOL");
            Host.Wait(3f);
            string printed = Output.ToString();
            Assert.Contains("game.start {players=1}", printed);
            Assert.Contains("selling.purchase {currency=roundcurrency, item=Pistol, cost=100}", printed);
            Assert.Contains("game.end {kills=0, deaths=0, players=1, money=100}", printed);
        }
    }
}
