// The start plays the engine's part: the prefabs a Unity project would hold, made in code.
using UnityEngine;

namespace Example
{
    public class Prefabs
    {
        public GameObject Player;
        public GameObject PlayerLabel;
        public GameObject DeathBody;
        public GameObject Bot;
        public GameObject Bullet;
        public GameObject BulletExplosion;
        public GameObject MoneyProp;
        public GameObject HealthProp;
        public GameObject PropExplosion;

        public static Prefabs Build()
        {
            var p = new Prefabs();
            Engine.BuildPrefabs(() =>
            {
                p.PlayerLabel = Make.Object("PlayerLabel");
                p.PlayerLabel.AddComponent<TextMesh>();
                var reload = Make.Object("ReloadText", p.PlayerLabel.transform, 0f, 0.5f, false).AddComponent<TextMesh>();
                var popUp = Make.Object("PopUp", p.PlayerLabel.transform, 0f, 0.8f, false).AddComponent<TextMesh>();
                Make.Add<PlayerInfoFollow>(p.PlayerLabel, ("popUpMessageTime", 1f),
                    ("healthBar", Make.Object("HealthBar", p.PlayerLabel.transform, 0f, -0.3f).transform),
                    ("reloadTextfield", reload), ("popUpText", popUp));

                p.DeathBody = Make.Object("DeathBody");
                Make.Add<DeathBodyBehavior>(p.DeathBody, ("props", new[]
                {
                    Make.Object("Body1", p.DeathBody.transform, 0f, 0f, false),
                    Make.Object("Body2", p.DeathBody.transform, 0f, 0f, false),
                    Make.Object("Body3", p.DeathBody.transform, 0f, 0f, false)
                }));

                p.BulletExplosion = Make.Object("BulletExplosion");
                p.BulletExplosion.AddComponent<Animator>();
                Make.Add<ObjectDestroyer>(p.BulletExplosion, ("lifeTime", 0.5f));

                p.Bullet = Make.Body("Bullet", null, 0f, 0f, 0.2f, 0.2f, true, "Bullet", Layers.Bullet);
                p.Bullet.AddComponent<SpriteRenderer>();
                p.Bullet.AddComponent<Rigidbody2D>();
                Make.Add<Bullet>(p.Bullet, ("maskHit", (1 << Layers.Player) | (1 << Layers.Bot) | (1 << Layers.Wall)),
                    ("bulletExplosion", p.BulletExplosion));

                p.PropExplosion = Make.Object("PropExplosion");
                p.PropExplosion.AddComponent<Animator>();
                p.MoneyProp = Prop("MoneyProp", PropType.Money, p.PropExplosion);
                p.HealthProp = Prop("HealthProp", PropType.Health, p.PropExplosion);

                p.Player = Shooter("Player", "Player", Layers.Player);
                p.Player.AddComponent<AudioSource>();
                p.Player.AddComponent<PhotonView>();
                Make.Add<PlayerController>(p.Player, ("deathBodyPrefab", p.DeathBody), ("playerUIPrefab", p.PlayerLabel),
                    ("spawnPoint", p.Player.transform.GetChild(0).gameObject), ("crosshair", Make.Object("Crosshair", p.Player.transform, 3f, 0f)),
                    ("redTeamSprite", Make.Placeholder<Sprite>("redTeamSprite")), ("blueTeamSprite", Make.Placeholder<Sprite>("blueTeamSprite")),
                    ("weaponSprite", p.Player.transform.GetChild(1).GetComponent<SpriteRenderer>()), ("wallMask", 1 << Layers.Wall));
                var blink = Make.Add<ImmortalAnim>(p.Player, ("playerSprite", p.Player.GetComponent<SpriteRenderer>()),
                    ("weaponSprite", p.Player.transform.GetChild(1).GetComponent<SpriteRenderer>()));
                blink.enabled = false;

                p.Bot = Shooter("Bot", "Bot", Layers.Bot);
                Make.Add<BotController>(p.Bot, ("maskPlayers", (1 << Layers.Player) | (1 << Layers.Bot)),
                    ("maskWalls", 1 << Layers.Wall), ("maskWalkable", 1 << Layers.Wall),
                    ("deathBodyPrefab", p.DeathBody), ("uiPrefab", p.PlayerLabel),
                    ("spawnPoint", p.Bot.transform.GetChild(0).gameObject),
                    ("weaponSprite", p.Bot.transform.GetChild(1).GetComponent<SpriteRenderer>()),
                    ("redSprite", Make.Placeholder<Sprite>("redSprite")), ("blueSprite", Make.Placeholder<Sprite>("blueSprite")));
            });
            return p;
        }

        /// <summary>A body with a muzzle (child 0) and a weapon sprite (child 1).</summary>
        private static GameObject Shooter(string name, string tag, int layer)
        {
            GameObject go = Make.Body(name, null, 0f, 0f, 1f, 1f, false, tag, layer);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Rigidbody2D>();
            go.AddComponent<AudioSource>();
            Make.Object("Muzzle", go.transform, 0.8f, 0f);
            Make.Object("Weapon", go.transform, 0.4f, 0f).AddComponent<SpriteRenderer>();
            return go;
        }

        private static GameObject Prop(string name, PropType type, GameObject explosion)
        {
            GameObject go = Make.Body(name, null, 0f, 0f, 1f, 1f, true, "Prop", Layers.Prop);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Rigidbody2D>();
            Make.Add<PropBehavior>(go, ("type", type), ("explosion", explosion));
            go.AddComponent<Rotator>();
            return go;
        }
    }
}
