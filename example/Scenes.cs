// The start plays the engine's part: the three scenes a Unity project would hold, made in code,
// with each NGUI button wired to the handlers the scene calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Acme.Joys;

namespace Example
{
    public static class Scenes
    {
        public const float UiX = 10000f;
        public static readonly string[] CardKeys = { "PISTOL", "AUTO", "SHOTGUN", "SNIPER_RIFLE" };

        public static void Boot(Assets assets)
        {
            GameObject context = Make.Object("SceneContext");
            GameObject services = Make.Object("Services");
            Make.Add<Initializer>(services, ("globalSettings", assets.Settings));
            services.AddComponent<ServiceProvider>();
            var installer = Make.Object("AdvertiseInstaller", services.transform).AddComponent<SdkProxy.AdvertiseInstaller>();
            Make.Add<Zenject.SceneContext>(context, ("monoInstallers", new[] { installer }),
                ("scriptableObjectInstallers", new[] { assets.AdvertiseSettings }));
        }

        public static void Menu(Assets assets)
        {
            Transform ui = UiRoot();
            GameObject menu = Make.Object("Menu", ui);
            var menuController = menu.AddComponent<MenuController>();
            var network = Make.Add<NetworkManager>(menu, ("logLevel", PhotonLogLevel.ErrorsOnly));

            GameObject nameField = Make.Object("NameField", ui, 0f, 100f);
            nameField.AddComponent<UIInput>();
            var names = nameField.AddComponent<NameRandomizer>();
            Button("RandomName", ui, names.UpdateName);
            Button("PlayDM", ui, menuController.OnClickJoin, network.PlayDM);
            GameObject playTdm = Button("PlayTDM", ui, menuController.OnClickJoin, network.PlayTDM);
            Button("Settings", ui, menuController.OnClickSettings);
            GameObject exit = Button("Exit", ui);

            GameObject languages = Make.Object("Languages", ui, 0f, -200f);
            var switcher = Make.Add<LocalizationManager>(languages,
                ("languagesButton", new[] { "en", "ru", "de", "pt" }.Select(code => Label(code, languages.transform, code).gameObject)));
            Button("PrevLanguage", languages.transform, switcher.OnClickPrevLanguage);
            Button("NextLanguage", languages.transform, switcher.OnClickNextLanguage);

            GameObject settings = Make.Object("SettingsWindow", ui, 0f, 0f, false);
            var audio = Make.Add<AudioManager>(menu, ("musicBtn", Label("MusicLabel", settings.transform)),
                ("soundBtn", Label("SoundLabel", settings.transform)), ("audioMixer", assets.Mixer));
            Button("Music", settings.transform, audio.CheckGameMusic);
            Button("Sound", settings.transform, audio.CheckGameSound);
            Button("CloseSettings", settings.transform, menuController.OnClickCloseSettings);

            GameObject connection = Make.Object("ConnectionWindow", ui, 0f, 0f, false);
            Button("CloseConnection", connection.transform, menuController.OnClickInternetConnectionClose);

            GameObject profile = Make.Object("Profile", ui, -400f, 0f);
            Make.Add<PlayerProfile>(profile, ("killsTextField", Label("ProfileKills", profile.transform)),
                ("deathsTextField", Label("ProfileDeaths", profile.transform)), ("winsTextField", Label("ProfileWins", profile.transform)),
                ("drawsTextField", Label("ProfileDraws", profile.transform)));

            Make.Set(menuController, "settingsWindow", settings);
            Make.Set(menuController, "exitButton", exit);
            Make.Set(menuController, "loadingScreen", Make.Object("LoadingScreen", ui, 0f, 0f, false));
            Make.Set(menuController, "connectionWindow", connection);
            Make.Set(menuController, "playButton", playTdm);
            Make.Set(menuController, "nameTextfield", nameField.GetComponent<UIInput>());
        }

        public static void Game(Assets assets, Prefabs prefabs)
        {
            GameObject camera = Make.Object("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
            camera.AddComponent<Camera>();
            Make.Add<CameraFollow>(camera, ("smooth", 5f));
            Arena();

            Transform[] red = Points("SpawnRed", Enumerable.Range(0, 6).Select(i => new Vector2(-17f, -10f + 4f * i)));
            Transform[] blue = Points("SpawnBlue", Enumerable.Range(0, 6).Select(i => new Vector2(17f, -10f + 4f * i)));
            Transform[] dm = Points("SpawnDM", new[] { V(-15, 12), V(15, 12), V(-15, -12), V(15, -12), V(0, 12), V(0, -12) });

            Transform ui = UiRoot();
            GameObject game = Make.Object("Game");
            game.AddComponent<AudioSource>();
            game.AddComponent<AudioSource>();
            game.AddComponent<PhotonView>();
            var controller = game.AddComponent<GameController>();
            var hud = game.AddComponent<UIController>();
            Make.Add<RoundTimer>(game, ("roundTime", Label("RoundTime", ui, "", 0f, 330f)));
            GameObject bots = Make.Object("Bots");
            Make.Add<BotInitializer>(bots, ("spawnPointsRed", red), ("spawnPointsBlue", blue), ("spawnPointsDM", dm),
                ("redStartPaths", Paths(V(-14, 8), V(-4, 8), V(0, 4), null, V(-14, -8), V(-4, -8), V(0, -4))),
                ("redPaths", Paths(V(4, 4), V(12, 6), V(14, 0), V(4, -4), null, V(4, -4), V(12, -6), V(14, 0), V(4, 4))),
                ("blueStartPaths", Paths(V(14, 8), V(4, 8), V(0, 4), null, V(14, -8), V(4, -8), V(0, -4))),
                ("bluePaths", Paths(V(-4, 4), V(-12, 6), V(-14, 0), V(-4, -4), null, V(-4, -4), V(-12, -6), V(-14, 0), V(-4, 4))),
                ("dmPaths", Paths(V(-12, 8), V(-4, 6), null, V(12, 8), V(4, 6), null, V(-12, -8), V(-4, -6), null,
                    V(12, -8), V(4, -6), null, V(0, 8), V(-4, 4), null, V(0, -8), V(4, -4))),
                ("dmMiddlePath", Paths(V(-5, 5), V(5, 5), V(5, -5), V(-5, -5))),
                ("weaponSystem", assets.WeaponSystem), ("gameController", controller), ("botPrefab", prefabs.Bot));
            Make.Set(controller, "playerPrefab", prefabs.Player);
            Make.Set(controller, "uiController", hud);
            Make.Set(controller, "botController", bots.GetComponent<BotInitializer>());
            Make.Set(controller, "spawnPointsRed", red);
            Make.Set(controller, "spawnPointsBlue", blue);
            Make.Set(controller, "spawnPointsDM", dm);
            Hud(hud, ui);

            GameObject props = Make.Object("Props");
            props.AddComponent<PhotonView>();
            Make.Add<PropSpawner>(props, ("mask", (1 << Layers.Prop) | (1 << Layers.Player) | (1 << Layers.Bot)),
                ("propPrefabs", new[] { prefabs.MoneyProp, prefabs.HealthProp }),
                ("spawnPoints", Points("PropPoint", new[] { V(0, 0), V(0, 12), V(0, -12), V(-12, 0), V(12, 0) })));
            Make.Add<DynamicObjectPool>(Make.Object("Pool"), ("bulletPrefab", prefabs.Bullet), ("bulletExplosionPrefab", prefabs.BulletExplosion));
            Make.Object("AntiCheat").AddComponent<CompareTimer>();
        }

        private static void Hud(UIController hud, Transform ui)
        {
            GameObject teamScores = Make.Object("TeamScores", ui, 0f, 300f);
            Make.Add<GameTypeUIDisplayer>(teamScores, ("uiElements", new[] { teamScores }));
            GameObject reload = Button("Reload", ui, hud.OnClickReload);
            reload.SetActive(false);
            Button("Leave", ui, hud.OnClickLeaveBtn);
            Button("Settings", ui, hud.OnClickSettings);
            Button("Leaderboard", ui, hud.OnClickLeaderboard);
            GameObject settings = Make.Object("SettingsWindow", ui, 0f, 0f, false);
            Button("CloseSettings", settings.transform, hud.OnClickCloseSettings);

            GameObject leaderboard = Make.Object("LeaderboardWindow", ui, 0f, 0f, false);
            GameObject endGame = Make.Object("EndGameWindow", ui, 0f, 0f, false);
            Button("EndLeave", endGame.transform, hud.OnClickLeaveBtn);
            GameObject respawn = Make.Object("RespawnWindow", ui, 0f, 0f, false);
            Button("Respawn", respawn.transform, hud.OnClickRespawn);
            var cards = CardKeys.Select((key, i) => Card(key, respawn.transform, i, hud)).ToArray();

            GameObject notification = Make.Object("Notification", ui, -500f, 200f);
            GameObject panel = Make.Object("NotificationPanel", notification.transform);
            UILabel info = Label("NotificationText", panel.transform);
            info.width = 200;
            Make.Add<NotificationUI>(notification, ("moneyTxt", Label("NotificationMoney", panel.transform)), ("infoTxt", info), ("parentObj", panel.transform));

            Make.Set(hud, "popUpSettings", settings);
            Make.Set(hud, "leaderboard", leaderboard);
            Make.Set(hud, "endGameStats", endGame);
            Make.Set(hud, "respawnWindow", respawn);
            Make.Set(hud, "loadingScreen", Make.Object("LoadingScreen", ui, 0f, 0f, false));
            Make.Set(hud, "moneyInRespawnWindow", Label("RespawnMoney", respawn.transform));
            Make.Set(hud, "killMessage", Label("KillMessage", ui, "", 0f, 150f, false));
            Make.Set(hud, "notificationMess", notification.GetComponent<NotificationUI>());
            Make.Set(hud, "leftJoystick", Joystick("Left", ui, -440f));
            Make.Set(hud, "rightJoystick", Joystick("Right", ui, 440f));
            Make.Set(hud, "reloadButton", reload);
            Make.Set(hud, "playersInRoom", Label("PlayersInRoom", ui, "", 500f, 330f, false));
            Make.Set(hud, "messagesWindow", Label("Messages", ui, "", -500f, 330f));
            Make.Set(hud, "moneyTxt", Label("Money", ui, "", 500f, 300f));
            Make.Set(hud, "bulletsTxt", Label("Bullets", ui, "", 500f, -300f));
            Make.Set(hud, "blueScore", Label("BlueScore", teamScores.transform));
            Make.Set(hud, "redScore", Label("RedScore", teamScores.transform));
            Make.Set(hud, "weapons", cards);
            Make.Set(hud, "playerStats", Enumerable.Range(1, 5).Select(i => Row("Board" + i, leaderboard.transform)));
            Make.Set(hud, "endGameMessage", Label("EndGameMessage", endGame.transform));
            Make.Set(hud, "endgameBlueScore", Label("EndBlueScore", endGame.transform));
            Make.Set(hud, "endgameRedScore", Label("EndRedScore", endGame.transform));
            Make.Set(hud, "endGamePlayerStats", Enumerable.Range(1, 6).Select(i => Row("End" + i, endGame.transform)));
        }

        /// <summary>A weapon card: its toggle is named after the key, its price button Upgrade_KEY.</summary>
        private static WeaponDisplayer Card(string key, Transform parent, int index, UIController hud)
        {
            GameObject card = Make.Object("Card_" + key, parent, -300f + 200f * index, 0f);
            var displayer = Make.Add<WeaponDisplayer>(card, ("weaponKey", Enum.Parse<WeaponKey>(key)));
            GameObject price = Button("Upgrade_" + key, card.transform, displayer.OnClickUpdateWeapon, hud.OnClickUpdateWeapon);
            var toggle = Make.Add<UIToggle>(Make.Object(key, card.transform), ("group", 1));
            toggle.value = index == 0;
            Make.Set(displayer, "buttonPrice", price.GetComponent<UIButton>());
            Make.Set(displayer, "priceText", Label("Price_" + key, price.transform));
            Make.Set(displayer, "toggle", toggle);
            Make.Set(displayer, "closeImg", Make.Object("Lock_" + key, card.transform, 0f, 0f, false));
            Make.Set(displayer, "progressDamage", Make.Object("Damage_" + key, card.transform).AddComponent<UISprite>());
            Make.Set(displayer, "progressFirerate", Make.Object("Firerate_" + key, card.transform).AddComponent<UISprite>());
            Make.Set(displayer, "progressRange", Make.Object("Range_" + key, card.transform).AddComponent<UISprite>());
            return displayer;
        }

        private static UIPlayerInfo Row(string name, Transform parent)
        {
            GameObject row = Make.Object(name, parent);
            return Make.Add<UIPlayerInfo>(row, ("selector", Make.Object(name + "Selected", row.transform, 0f, 0f, false)),
                ("team", Make.Object(name + "Team", row.transform).AddComponent<UISprite>()),
                ("place", Label(name + "Place", row.transform)), ("nickname", Label(name + "Nick", row.transform)),
                ("kills", Label(name + "Kills", row.transform)), ("deaths", Label(name + "Deaths", row.transform)));
        }

        /// <summary>A stick base with its thumb (the Stick, child 0) on a collider, as NGUI needs.</summary>
        private static NguiJoystick Joystick(string side, Transform ui, float x)
        {
            GameObject stickBase = Make.Object(side + "Stick", ui, x, -160f);
            GameObject thumb = Make.Body(side + "Thumb", stickBase.transform, 0f, 0f, 100f, 100f, false, "Untagged", Layers.UI);
            return Make.Add<NguiJoystick>(stickBase, ("Stick", thumb.AddComponent<Stick>()));
        }

        /// <summary>The UI camera and the root its widgets hang from, far from the arena.</summary>
        private static Transform UiRoot()
        {
            GameObject camera = Make.Object("UICamera", null, UiX, 0f);
            camera.transform.position = new Vector3(UiX, 0f, -10f);
            camera.AddComponent<UICamera>();
            Make.Add<Camera>(camera, ("orthographicSize", Screen.height * 0.5f));
            GameObject root = Make.Object("UI Root", null, UiX, 0f);
            root.layer = Layers.UI;
            return root.transform;
        }

        private static void Arena()
        {
            GameObject arena = Make.Object("Arena");
            foreach (var (x, y, w, h) in new[] { (0f, 15.5f, 42f, 1f), (0f, -15.5f, 42f, 1f), (-20.5f, 0f, 1f, 32f), (20.5f, 0f, 1f, 32f), (-8f, 0f, 1f, 6f), (8f, 0f, 1f, 6f) })
            {
                Make.Body("Wall", arena.transform, x, y, w, h, false, "Wall", Layers.Wall);
            }
            foreach (var (x, y, w, h) in new[] { (0f, 17.5f, 46f, 1f), (0f, -17.5f, 46f, 1f), (-22.5f, 0f, 1f, 36f), (22.5f, 0f, 1f, 36f) })
            {
                Make.Body("BulletTrap", arena.transform, x, y, w, h, true, "Untagged", 0).AddComponent<BulletDestroyer>();
            }
            Make.Body("Boundary", arena.transform, 0f, 0f, 60f, 46f, true, "Untagged", 0).AddComponent<BoundaryDestroyer>();
        }

        private static Vector2 V(float x, float y)
        {
            return new Vector2(x, y);
        }

        private static Transform[] Points(string name, IEnumerable<Vector2> at)
        {
            return at.Select((p, i) => Make.Object(name + (i + 1), null, p.x, p.y).transform).ToArray();
        }

        /// <summary>BotInitializer's own Path entries; null separates one path from the next.</summary>
        private static object[] Paths(params Vector2?[] points)
        {
            Type pathType = typeof(BotInitializer).GetNestedType("Path", BindingFlags.NonPublic);
            var paths = new List<object>();
            var current = new List<Vector2>();
            foreach (var point in points.Append(null))
            {
                if (point.HasValue)
                {
                    current.Add(point.Value);
                    continue;
                }
                object path = Activator.CreateInstance(pathType, true);
                Make.Set(path, "points", Points("Waypoint", current));
                paths.Add(path);
                current = new List<Vector2>();
            }
            return paths.ToArray();
        }

        public static UILabel Label(string name, Transform parent, string text = "", float x = 0f, float y = 0f, bool active = true)
        {
            var label = Make.Object(name, parent, x, y, active).AddComponent<UILabel>();
            label.text = text;
            return label;
        }

        public static GameObject Button(string name, Transform parent, params EventDelegate.Callback[] onClick)
        {
            var button = Make.Object(name, parent).AddComponent<UIButton>();
            button.onClick.AddRange(onClick.Select(c => new EventDelegate(c)));
            return button.gameObject;
        }
    }
}
