using System.Collections.Generic;
using System.Linq;
using Example;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The round itself: sticks, bullets, deaths and kills, kill streaks, props and
    /// bots. The player stands at (-12, -8), below the wall at x = -8, with the bots frozen in the
    /// corners unless a test places them.
    /// </summary>
    public class CombatTests : GameTest
    {
        private static readonly Vector3 Stand = new Vector3(-12f, -8f);

        [Fact]
        public void SticksMoveAimAndFireAndTheReloadButtonRefills()
        {
            PlayerController player = Ready(Stand);
            Host.Drag("left", 0f, 100f);
            Host.Wait(0.5f);
            Host.Release("left");
            // The player starts at y = -8, so half a second of pushing up expects about 4 units
            // per second.
            Assert.InRange(player.transform.position.y, -6.2f, -5.8f);
            Assert.Equal("12/12", Text("Bullets"));
            Assert.False(Shown("Reload"));

            Host.Drag("right", 100f, 0f);
            Host.Wait(1f);
            Host.Release("right");
            Assert.Equal(0f, player.transform.rotation.eulerAngles.z);
            // Holding fire for one second lets three shots out of twelve.
            Assert.Equal("9/12", Text("Bullets"));
            Assert.True(Host.Click("Reload"));
            Assert.Equal("- / -", Text("Bullets"));
            // While reloading, the counter shows "- / -" and the button stays hidden.
            Assert.False(Shown("Reload"));
            Host.Wait(1.5f);
            Assert.Equal("12/12", Text("Bullets"));
        }

        [Fact]
        public void AnEmptyMagazineReloadsByItselfHalfASecondLater()
        {
            Ready(Stand);
            Host.Drag("right", 100f, 0f);
            // 4.7 s of firing is enough to empty all twelve.
            Host.Wait(4.7f);
            Host.Release("right");
            Assert.Equal("0/12", Text("Bullets"));
            Host.Wait(0.45f);
            Assert.Equal("- / -", Text("Bullets"));
            Host.Wait(1.5f);
            Assert.Equal("12/12", Text("Bullets"));
        }

        [Fact]
        public void AWallAtTheMuzzleBlocksTheShot()
        {
            // One unit left of the wall at x = -8, so a shot to the right starts against the wall.
            Ready(new Vector3(-9f, 0f));
            Host.Drag("right", 100f, 0f);
            Host.Wait(1f);
            Host.Release("right");
            Assert.Equal("12/12", Text("Bullets"));
            Assert.Empty(Get<List<GameObject>>(DynamicObjectPool.instance, "bullets"));

            // Aimed away from the wall, the first shot leaves within 0.1 s.
            Host.Drag("right", -100f, 0f);
            Host.Wait(0.1f);
            Assert.Equal("11/12", Text("Bullets"));
        }

        [Fact]
        public void PooledBulletsFlyHitAnEnemyBotExplodeAndAreReused()
        {
            PlayerController player = Ready(Stand);
            BotController enemy = Freeze(Bots().First(b => b.Team != player.Team), new Vector3(-9f, -8f));
            Shoot();
            List<GameObject> bullets = Get<List<GameObject>>(DynamicObjectPool.instance, "bullets");
            GameObject bullet = Assert.Single(bullets);
            float x = bullet.transform.position.x;
            Host.Wait(0.04f);
            Assert.True(bullet.transform.position.x > x);

            Host.Wait(0.2f);
            Assert.False(bullet.activeSelf);
            // Bots start at 100 (see the teammate test), so one hit at three units takes 25.
            Assert.Equal(75f, Get<float>(enemy, "health"));
            GameObject explosion = Assert.Single(Get<List<GameObject>>(DynamicObjectPool.instance, "bulletsExplosion"));
            Assert.True(explosion.activeSelf);
            // The explosion is placed where the bullet met the bot, left of the bot's centre at
            // -9.
            Assert.InRange(explosion.transform.position.x, -9.6f, -9.4f);

            Host.Wait(0.5f);
            Shoot();
            // The second shot reuses the same pooled object; no new bullet is added.
            Assert.Same(bullet, Assert.Single(bullets));
            Assert.True(bullet.activeSelf);
        }

        [Fact]
        public void BulletsPassATeammateBotAndHitTheEnemyBehindIt()
        {
            PlayerController player = Ready(Stand);
            // The teammate stands between the player at -12 and the enemy at -8.
            BotController friend = Freeze(Bots().First(b => b.Team == player.Team), new Vector3(-10f, -8f));
            BotController enemy = Freeze(Bots().First(b => b.Team != player.Team), new Vector3(-8f, -8f));
            Shoot();
            Host.Wait(0.5f);
            Assert.Equal(100f, Get<float>(friend, "health"));
            Assert.Equal(75f, Get<float>(enemy, "health"));
        }

        /// <summary>The pistol's bullet hits a bot at -6.2 at exactly dropStart (4.00), and one at -4 at 6.00.</summary>
        [Theory]
        [InlineData(-6.2f, 75f, 75f)]
        [InlineData(-4f, 78f, 82f)]
        public void DamageFallsOffBetweenDropStartAndDropEnd(float enemyX, float lowest, float highest)
        {
            PlayerController player = Ready(Stand);
            BotController enemy = Freeze(Bots().First(b => b.Team != player.Team), new Vector3(enemyX, -8f));
            Shoot();
            Host.Wait(0.5f);
            Assert.InRange(Get<float>(enemy, "health"), lowest, highest);
        }

        [Fact]
        public void TheSniperBulletGoesThroughOneEnemyIntoTheNext()
        {
            Play();
            Find<GameController>().SetBonusMoney(400f);
            Assert.True(Host.Click("Upgrade_SNIPER_RIFLE"));
            // The player is spawned after the upgrade, so it carries the sniper rifle.
            PlayerController player = Spawn();
            Park();
            player.transform.position = Stand;
            BotController[] enemies = Bots().Where(b => b.Team != player.Team).ToArray();
            Freeze(enemies[0], new Vector3(-9f, -8f));
            Freeze(enemies[1], new Vector3(-6f, -8f));
            Shoot();
            Host.Wait(0.5f);
            Assert.Equal("4/5", Text("Bullets"));
            // Each enemy lost 90, which shows the bullet went through the first enemy into the
            // second.
            Assert.All(enemies, e => Assert.Equal(10f, Get<float>(e, "health")));
        }

        [Fact]
        public void FourDebugHitsKillThePlayerAndEverySecondDeathShowsAVideo()
        {
            PlayerController player = Ready(Stand);
            string enemyScore = player.Team == "RED" ? "BlueScore" : "RedScore";
            Host.Key(KeyCode.M);
            // Right after spawning, the debug hit does no damage. After 3 s one hit takes 30 (see
            // the pickup test), so four hits make 120 and kill.
            Assert.Equal(100f, Health(player));
            Host.Wait(3f);
            Die();
            Assert.False(player);
            Assert.NotNull(Find<DeathBodyBehavior>());
            Assert.Equal("1", Text(enemyScore));
            Assert.StartsWith(Say("Game.YouKilled") + " ", Text("KillMessage"));
            Assert.Contains("[b]debug[/b]", Text("KillMessage"));
            Host.Wait(1.9f);
            Assert.False(Shown("RespawnWindow"));
            Host.Wait(0.2f);
            // The respawn window appears between 1.9 s and 2.1 s after the death.
            Assert.True(Shown("RespawnWindow"));
            Assert.Contains("video preloaded", Output.ToString());
            // The first death only preloads the video; the second death shows it.
            Assert.DoesNotContain("video shown", Output.ToString());

            Spawn();
            Host.Wait(3f);
            Die();
            Host.Wait(2.1f);
            Assert.Equal("2", Text(enemyScore));
            Assert.Contains("video shown", Output.ToString());
        }

        [Fact]
        public void ADeathByAnotherPlayerReachesEveryClientThroughRpcKill()
        {
            PlayerController player = Ready(Stand);
            PhotonPlayer bob = PhotonServer.AddPlayer("Bob");
            Host.Wait(3f);
            player.GetShot("Bob", bob.ID, 200f);
            Assert.Contains("Bob " + Say("Log.Kill") + " Ann", Text("Messages"));
            // A death dealt by another player pays this client nothing.
            Assert.Equal("0", Text("Money"));
        }

        [Fact]
        public void KillingABotPaysAndIsLogged()
        {
            PlayerController player = Ready(Stand);
            BotController enemy = Freeze(Bots().First(b => b.Team != player.Team), new Vector3(-9f, -8f));
            Host.Drag("right", 100f, 0f);
            // At three units each hit takes 25, so four hits are needed; 1.6 s of fire lets them
            // out.
            Host.Wait(1.6f);
            Host.Release("right");
            Assert.False(enemy.gameObject.activeSelf);
            Assert.Equal("100", Text("Money")); // 50 for the kill, 50 for first blood
            Assert.Contains("Ann " + Say("Log.Kill") + " " + enemy.nickname, Text("Messages"));
            Assert.Equal("1", Text(player.Team == "RED" ? "RedScore" : "BlueScore"));
        }

        [Fact]
        public void KillsInARowPayFirstBloodThenDoubleToPentaKill()
        {
            Play();
            PlayerInGameKDA kda = Get<PlayerInGameKDA>(Find<GameController>(), "playerKDA");
            string[] keys = { "PopUp.FirstBlood", "PopUp.DoubleKill", "PopUp.MegaKill", "PopUp.UltraKill", "PopUp.PentaKill" };
            int[] bonus = { 50, 70, 100, 200, 300 };
            for (int i = 0; i < keys.Length; i++)
            {
                kda.Kills += 1;
                Assert.Equal(Say(keys[i]), Text("NotificationText"));
                Assert.Equal("$ +" + bonus[i], Text("NotificationMoney"));
                // A 9.5 s gap keeps the next kill in the row. The spree test uses 10.5 s to break
                // the row.
                Host.Wait(9.5f);
            }
            // Kills set directly on the KDA pay only their bonus: 50 + 70 + 100 + 200 + 300 = 720.
            Assert.Equal("720", Text("Money"));
        }

        [Fact]
        public void KillsMoreThanTenSecondsApartPayTheSpreeMilestonesUpToGodlike()
        {
            Play();
            PlayerInGameKDA kda = Get<PlayerInGameKDA>(Find<GameController>(), "playerKDA");
            var paid = new List<string>();
            for (int kill = 1; kill <= 20; kill++)
            {
                string money = Text("Money");
                kda.Kills += 1;
                // Only kills that change the money are listed.
                if (Text("Money") != money)
                {
                    paid.Add(kill + " " + Text("NotificationText") + " " + Text("NotificationMoney"));
                }
                // 10.5 s apart, no kill continues a row, so only the spree milestones pay.
                Host.Wait(10.5f);
            }
            Assert.Equal(new[] { "1 " + Say("PopUp.FirstBlood") + " $ +50", "3 " + Say("PopUp.KillingSpree") + " $ +50",
                "7 " + Say("PopUp.Rampage") + " $ +100", "10 " + Say("PopUp.Dominating") + " $ +150",
                "15 " + Say("PopUp.Unstoppable") + " $ +300", "20 " + Say("PopUp.GodLike") + " $ +500" }, paid);
            // 50 + 50 + 100 + 150 + 300 + 500 = 1150.
            Assert.Equal("1150", Text("Money"));
        }

        [Fact]
        public void PropsSpawnEveryTenSecondsOnFreePointsAndAreRecorded()
        {
            Play();
            Park();
            Host.Wait(9.3f);
            Assert.Empty(Props());
            Host.Wait(0.4f);
            // The first prop comes between 9.3 s and 9.7 s.
            Assert.Single(Props());

            Host.Wait(70f);
            PropBehavior[] props = Props();
            Vector3[] points = { new Vector3(-12f, 0f), new Vector3(0f, -12f), new Vector3(0f, 0f), new Vector3(0f, 12f), new Vector3(12f, 0f) };
            // After 79.7 s in all, exactly one prop stands on each of the five points.
            Assert.Equal(points, props.Select(p => p.transform.position).OrderBy(v => v.x).ThenBy(v => v.y));
            foreach (var (type, attr) in new[] { (PropType.Health, "propHAttr"), (PropType.Money, "propMAttr") })
            {
                string[] recorded = props.Where(p => p.type == type).Select(p => p.transform.position.x + "," + p.transform.position.y).ToArray();
                Assert.NotEmpty(recorded);
                // Each type is recorded in the room as "x,y" entries joined by "|".
                Assert.Equal(recorded, ((string)PhotonNetwork.room.CustomProperties[attr]).Split('|'));
            }
        }

        [Fact]
        public void PickupsHealPlayersUpToTheCapAndPayAndHealBotsWithoutACap()
        {
            PlayerController player = Ready(new Vector3(-15f, -10f));
            Host.Wait(3f);
            Host.Key(KeyCode.M);
            // The player was healed from a single 30-point hit.
            Assert.Equal(70f, Health(player));
            PropSpawner spawner = Find<PropSpawner>();
            Call(spawner, "SpawnProp", 1, new Vector3(-15f, -8.5f));
            Call(spawner, "SpawnProp", 1, new Vector3(-15f, -7f));
            Call(spawner, "SpawnProp", 0, new Vector3(-15f, -5.5f));
            // 1.5 s at about 4 units per second takes the player from y = -10 past -8.5, -7 and
            // -5.5.
            Host.Drag("left", 0f, 100f);
            Host.Wait(1.5f);
            Host.Release("left");
            Assert.Empty(Props());
            // The two type 1 props would bring 70 to 120; the cap holds the player at 100.
            Assert.Equal(100f, Health(player));
            // The type 0 prop pays 100.
            Assert.Equal("100", Text("Money"));

            BotController bot = Freeze(Bots()[0], new Vector3(-15f, 8f));
            Call(spawner, "SpawnProp", 1, new Vector3(-15f, 8f));
            Host.Wait(0.1f);
            // A bot has no cap: 100 + 25 = 125.
            Assert.Equal(125f, Get<float>(bot, "health"));
        }

        [Fact]
        public void ALaterJoinerRebuildsTheRecordedPropsOfTheRoomInAnyLocale()
        {
            InCulture("de-DE", () =>
            {
                // Under de-DE a comma separates decimals, so "12.5,0" reads back as (12.5, 0) only
                // if it is parsed with invariant rules.
                Host.HoldRoom("TDM", "RED", "0,12|12.5,0").SetCustomProperties(new Hashtable { { "propMAttr", "-12,0" } });
                Play();
            });
            Assert.False(PhotonNetwork.isMasterClient);
            // Twenty seconds would bring two spawns on a master client; finding only the three
            // recorded props shows that none are added here.
            Host.Wait(20f);
            var props = Props().OrderBy(p => p.transform.position.x).Select(p => (p.type, p.transform.position));
            Assert.Equal(new[] { (PropType.Money, new Vector3(-12f, 0f)), (PropType.Health, new Vector3(0f, 12f)), (PropType.Health, new Vector3(12.5f, 0f)) }, props);
        }

        [Fact]
        public void FourBotsWalkTargetAnEnemyWithinTenStrafeShootAndComeBackStronger()
        {
            Play();
            BotController[] bots = Bots();
            string[] names = bots.Select(b => b.nickname).ToArray();
            Assert.Equal(4, names.Distinct().Count());
            Assert.DoesNotContain("Ann", names);
            Assert.Equal(new[] { "BLUE", "BLUE", "RED", "RED" }, bots.Select(b => b.Team).OrderBy(t => t));
            Vector3[] start = bots.Select(b => b.transform.position).ToArray();
            Host.Wait(1f);
            // Within one second every bot has left its start.
            Assert.All(bots.Zip(start), pair => Assert.NotEqual(pair.Second, pair.First.transform.position));

            Park();
            BotController hunter = Freeze(bots.First(b => b.Team == "RED"), new Vector3(-4f, -10f));
            BotController prey = Freeze(bots.First(b => b.Team == "BLUE"), new Vector3(8f, -10f));
            Host.Wait(1.1f);
            // The prey is 12 units away, beyond the range of 10, so the hunter picks no target.
            Assert.Null(Get<GameObject>(hunter, "target"));
            prey.transform.position = new Vector3(2f, -10f);
            Host.Wait(1.1f);
            // At 6 units apart, the prey becomes the target within 1.1 s.
            Assert.Same(prey.gameObject, Get<GameObject>(hunter, "target"));

            hunter.enabled = true;
            Host.Wait(0.5f);
            Assert.NotEqual(new Vector3(-4f, -10f), hunter.transform.position);
            // While strafing, the hunter stays within 3.5 units of x = -4.
            Assert.InRange(hunter.transform.position.x, -7.5f, -0.5f);
            // This allows up to 500 × 0.02 = 10 s for the kill.
            for (int i = 0; i < 500 && prey.gameObject.activeSelf; i++)
            {
                Host.Wait(0.02f);
            }
            Assert.False(prey.gameObject.activeSelf);
            Assert.Equal("1", Text("RedScore"));
            Host.Wait(3.9f);
            Assert.False(prey.gameObject.activeSelf);
            Host.Wait(0.2f);
            // The bot comes back between 3.9 s and 4.1 s after its death.
            Assert.True(prey.gameObject.activeSelf);
            Assert.Equal(1, prey.WeaponLevel);
            Assert.Equal(17f, prey.transform.position.x);
        }

        [Fact]
        public void BotsAreOffWhileAnotherPlayerIsInTheRoomAndBackTenSecondsAfterItLeaves()
        {
            Play();
            Assert.Equal(4, Bots().Length);
            PhotonPlayer bob = PhotonServer.AddPlayer("Bob");
            Assert.Empty(Bots());
            // The count is the player plus the other player; the bots are gone.
            Assert.EndsWith(" 2", Text("PlayersInRoom"));
            Host.Wait(5f);
            PhotonServer.RemovePlayer(bob);
            Host.Wait(9.9f);
            Assert.Empty(Bots());
            Host.Wait(0.2f);
            // The bots return between 9.9 s and 10.1 s after the other player leaves.
            Assert.Equal(4, Bots().Length);
            // The count is now the player plus four bots.
            Assert.EndsWith(" 5", Text("PlayersInRoom"));
        }

        private static PlayerController Ready(Vector3 at)
        {
            Play();
            PlayerController player = Spawn();
            // The bots are parked after the spawn, so none stands in the player's line of fire.
            Park();
            player.transform.position = at;
            return player;
        }

        private static BotController[] Bots()
        {
            return Object.FindObjectsOfType<BotController>();
        }

        private static PropBehavior[] Props()
        {
            return Object.FindObjectsOfType<PropBehavior>();
        }

        /// <summary>Stops a bot where it is put; it keeps its collider and still takes hits.</summary>
        private static BotController Freeze(BotController bot, Vector3 at)
        {
            bot.enabled = false;
            bot.transform.position = at;
            return bot;
        }

        /// <summary>Freezes the bots in the arena's corners, out of every line of fire.</summary>
        private static void Park()
        {
            // There is one corner per bot, for the four bots of a round.
            Vector3[] corners = { new Vector3(-19f, 14f), new Vector3(19f, 14f), new Vector3(-19f, -14f), new Vector3(19f, -14f) };
            BotController[] bots = Bots();
            for (int i = 0; i < bots.Length; i++)
            {
                Freeze(bots[i], corners[i]);
            }
        }

        /// <summary>One shot to the right: the firerate lets no second one out before the release.</summary>
        private static void Shoot()
        {
            Host.Drag("right", 100f, 0f);
            Host.Wait(0.04f);
            Host.Release("right");
        }

        private static void Die()
        {
            for (int i = 0; i < 4; i++)
            {
                // Four debug hits of 30 make 120, which is more than the 100 of health.
                Host.Key(KeyCode.M);
            }
        }
    }
}
