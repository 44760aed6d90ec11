// The start plays the engine's part: it boots the game, runs the frames and delivers what a
// player does (clicks, typing, touches on the sticks, keys), then prints what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Acme.Joys;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Host
    {
        private static readonly Dictionary<string, UICamera.MouseOrTouch> touches = new Dictionary<string, UICamera.MouseOrTouch>();

        public const string Commands = "click NAME, type TEXT, drag left|right X Y, release left|right, key K, wait SECONDS, "
            + "network off|on, room DM|TDM RED|BLUE [X,Y|X,Y], player join|leave NAME, show, quit";

        public static Assets Assets { get; private set; }
        public static Prefabs Prefabs { get; private set; }

        /// <summary>Everything from nothing: assets, prefabs, scenes; then the boot scene and the menu.</summary>
        public static void Boot()
        {
            Engine.Reset();
            PhotonServer.Reset();
            touches.Clear();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Assets = Assets.Load();
            Prefabs = Prefabs.Build();
            PhotonNetwork.PrefabCache[Prefabs.Player.name] = Prefabs.Player;
            Engine.RegisterScene(0, "Boot", () => Scenes.Boot(Assets));
            Engine.RegisterScene(1, "Menu", () => Scenes.Menu(Assets));
            Engine.RegisterScene(2, "Game", () => Scenes.Game(Assets, Prefabs));
            SceneManager.LoadScene(0);
            Wait(0.1f);
        }

        /// <summary>Runs one typed command; null means quit.</summary>
        public static string Execute(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return string.Empty;
            }
            string rest = words.Length > 1 ? words[1] : string.Empty;
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words[0])
                {
                    case "click":
                        return Click(rest) ? "clicked " + rest : "nothing to click: " + rest;
                    case "type":
                        return Type(rest) ? "typed " + rest : "no text field here";
                    case "drag":
                        return Drag(args[0], Number(args[1]), Number(args[2])) ? "dragging " + args[0] : "no stick: " + args[0];
                    case "release":
                        return Release(args[0]) ? "released " + args[0] : "no stick held: " + args[0];
                    case "key":
                        Key(Enum.Parse<KeyCode>(rest, true));
                        return "pressed " + rest;
                    case "wait":
                        Wait(Number(rest));
                        return "waited " + rest + " s";
                    case "network":
                        Application.internetReachability = args[0] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                        return "network " + args[0];
                    case "room":
                        HoldRoom(args[0], args[1], args.Length > 2 ? args[2] : string.Empty);
                        return "Host holds a " + args[0] + " room on " + args[1];
                    case "player":
                        return Player(args[0], args[1]);
                    case "show":
                        return Show();
                    case "quit":
                        return null;
                    default:
                        return "unknown command: " + words[0] + " (" + Commands + ")";
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                return "bad arguments for " + words[0] + ": " + rest;
            }
        }

        /// <summary>Another player, Host, holds a ready room of that mode, on that team, with those health props.</summary>
        public static Room HoldRoom(string mode, string team, string healthProps)
        {
            var ready = new ExitGames.Client.Photon.Hashtable { { "roomReady", true }, { "GAME_TYPE", mode }, { "RefTime", 0f },
                { "RED", 0f }, { "BLUE", 0f }, { "propHAttr", healthProps } };
            return PhotonServer.HoldRoom(null, "Host", ready, 6, new ExitGames.Client.Photon.Hashtable { { "Team", team } });
        }

        /// <summary>Another player joins or leaves the local player's room.</summary>
        public static string Player(string action, string name)
        {
            if (action == "join")
            {
                if (PhotonNetwork.room == null)
                {
                    return "not in a room";
                }
                PhotonServer.AddPlayer(name);
                Engine.Frame();
                return name + " joined";
            }
            if (action != "leave")
            {
                return "player join|leave NAME";
            }
            PhotonPlayer leaver = PhotonNetwork.playerList.FirstOrDefault(p => !p.IsLocal && p.NickName == name);
            if (leaver == null)
            {
                return "no player " + name + " in the room";
            }
            PhotonServer.RemovePlayer(leaver);
            Engine.Frame();
            return name + " left";
        }

        private static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>Clicks an active button or toggle by name, as NGUI would.</summary>
        public static bool Click(string name)
        {
            GameObject target = GameObject.Find(name);
            if (target == null || (target.GetComponent<UIButton>() == null && target.GetComponent<UIToggle>() == null))
            {
                return false;
            }
            target.SendMessage("OnClick");
            Engine.Frame();
            return true;
        }

        public static bool Type(string text)
        {
            var field = UnityEngine.Object.FindObjectOfType<UIInput>();
            if (field == null)
            {
                return false;
            }
            field.value = text;
            Engine.Frame();
            return true;
        }

        /// <summary>Touches a stick (left or right) and drags it to X, Y screen pixels from its centre.</summary>
        public static bool Drag(string side, float x, float y)
        {
            Stick stick = Thumb(side);
            if (stick == null)
            {
                return false;
            }
            Camera camera = GameObject.Find("UICamera").GetComponent<Camera>();
            UICamera.currentCamera = camera;
            UICamera.currentTouchID = side == "left" ? 0 : 1;
            float unit = 2f * camera.orthographicSize / Screen.height;
            Vector3 centre = stick.transform.parent.position - camera.transform.position;
            var screen = new Vector2(centre.x / unit + Screen.width * 0.5f, centre.y / unit + Screen.height * 0.5f);
            if (!touches.ContainsKey(side))
            {
                touches[side] = new UICamera.MouseOrTouch { pos = screen };
                UICamera.currentTouch = touches[side];
                UICamera.lastWorldPosition = stick.transform.position;
                stick.gameObject.SendMessage("OnPress", true);
            }
            UICamera.currentTouch = touches[side];
            touches[side].pos = screen + new Vector2(x, y);
            stick.gameObject.SendMessage("OnDrag", new Vector2(x, y));
            Engine.Frame();
            return true;
        }

        public static bool Release(string side)
        {
            Stick stick = Thumb(side);
            if (stick == null || !touches.ContainsKey(side))
            {
                return false;
            }
            UICamera.currentTouchID = side == "left" ? 0 : 1;
            UICamera.currentTouch = touches[side];
            touches.Remove(side);
            stick.gameObject.SendMessage("OnPress", false);
            Engine.Frame();
            return true;
        }

        private static Stick Thumb(string side)
        {
            string name = side == "left" ? "LeftThumb" : side == "right" ? "RightThumb" : null;
            GameObject thumb = name == null ? null : GameObject.Find(name);
            return thumb == null ? null : thumb.GetComponent<Stick>();
        }

        public static void Key(KeyCode key)
        {
            Engine.PressKey(key);
            Engine.Frame();
        }

        public static void Wait(float seconds)
        {
            Engine.Run(seconds);
        }

        /// <summary>The active labels, texts and name field, the mixer, and where the players, bots, props, bodies and explosions are.</summary>
        public static string Show()
        {
            var text = new StringBuilder("scene " + Engine.SceneName + "\n");
            foreach (var window in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.EndsWith("Window")))
            {
                text.Append("  " + window.name + " open\n");
            }
            foreach (var label in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.text.Length > 0))
            {
                text.Append("  " + label.name + ": " + label.text.Replace("\n", " / ") + "\n");
            }
            foreach (var field in UnityEngine.Object.FindObjectsOfType<UIInput>())
            {
                text.Append("  name field: " + field.value + "\n");
            }
            if (Assets.Mixer.GetFloat("MusicVol", out float music) && Assets.Mixer.GetFloat("SoundVol", out float sound))
            {
                text.Append("  mixer MusicVol " + music + ", SoundVol " + sound + "\n");
            }
            foreach (var mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(m => m.text.Length > 0))
            {
                var info = mesh.GetComponent<PlayerInfoFollow>();
                string health = info == null ? string.Empty : " health " + Math.Round(info.transform.GetChild(2).localScale.x * 100f, 2).ToString(CultureInfo.InvariantCulture) + "%";
                text.Append((info == null ? "  text " : "  label ") + mesh.text + health + "\n");
            }
            foreach (var player in UnityEngine.Object.FindObjectsOfType<PlayerController>())
            {
                text.Append("  player " + player.photonView.owner.NickName + " (" + player.Team + ") at " + player.transform.position + "\n");
            }
            foreach (var bot in UnityEngine.Object.FindObjectsOfType<BotController>())
            {
                text.Append("  bot " + bot.nickname + " (" + bot.Team + ") at " + bot.transform.position + "\n");
            }
            foreach (var prop in UnityEngine.Object.FindObjectsOfType<PropBehavior>())
            {
                text.Append("  prop " + prop.type + " at " + prop.transform.position + " turned " + prop.transform.rotation.eulerAngles.z.ToString("F0") + "\n");
            }
            foreach (var body in UnityEngine.Object.FindObjectsOfType<DeathBodyBehavior>())
            {
                text.Append("  death body at " + body.transform.position + "\n");
            }
            foreach (var explosion in UnityEngine.Object.FindObjectsOfType<Animator>())
            {
                text.Append("  " + explosion.name.Replace("(Clone)", string.Empty) + " at " + explosion.transform.position + "\n");
            }
            return text.ToString().TrimEnd();
        }
    }
}
