/*
 * Drives a booted game through its visual effects and checks what the player sees over time. It
 * covers the name label that follows the player, with its health bar and pop-up texts, and the
 * notification panel sliding in and out. It also covers props scaling in as they spawn, pooled
 * explosions, bot bodies that expire, and objects that leave the play area. Every step advances
 * game time with Host.Wait and then reads positions, scales or active flags.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EffectTests : GameTest
    {
        [Fact]
        public void LabelsFollowThePlayerWithHealthReloadAndPopUps()
        {
            Play();
            PlayerController player = Spawn();
            // Single throws unless exactly one label in the scene shows the player's name, so this
            // also proves the name is not duplicated on another label.
            PlayerInfoFollow label = UnityEngine.Object.FindObjectsOfType<PlayerInfoFollow>().Single(l => l.GetComponent<TextMesh>().text == "Ann");
            // The wait passes the respawn immunity, so the M key press costs health: 100 falls to
            // 70, which the bar shows as a scale of 70/100 = 0.7.
            Host.Wait(3.1f);
            // The label sits exactly one unit above the player.
            Assert.Equal(player.transform.position + new Vector3(0f, 1f), label.transform.position);
            Host.Key(KeyCode.M);
            Assert.Equal(0.7f, Get<Transform>(label, "healthBar").localScale.x, 3);

            player.PickUpProp(PropType.Money);
            TextMesh popUp = Get<TextMesh>(label, "popUpText");
            Assert.Equal("+ $100", popUp.text);
            Assert.True(popUp.gameObject.activeSelf);
            // The money pop-up hides itself after about a second.
            Host.Wait(1.1f);
            Assert.False(popUp.gameObject.activeSelf);

            Host.Drag("right", 0f, 100f);
            Host.Release("right");
            Host.Click("Reload");
            TextMesh reload = Get<TextMesh>(label, "reloadTextfield");
            Assert.Equal(Say("Game.Reload"), reload.text);
            Assert.True(reload.gameObject.activeSelf);
            // The reload text stays up longer than the pop-up, hiding somewhere between 1.1 and
            // 1.6 seconds.
            Host.Wait(1.6f);
            Assert.False(reload.gameObject.activeSelf);
        }

        [Fact]
        public void NotificationSlidesInAndOut()
        {
            Play();
            Transform panel = GameObject.Find("NotificationPanel").transform;
            Assert.Equal(-370f, panel.localPosition.x);
            Find<UIController>().ShowSystemMessage("Hello", 50f);
            Host.Wait(0.4f);
            Assert.Equal(0f, panel.localPosition.x, 3);
            Assert.Equal("$ +50", Text("NotificationMoney"));
            Host.Wait(1.5f);
            Assert.Equal(-370f, panel.localPosition.x, 3);
        }

        [Fact]
        public void PropsSpinEffectsAndBodiesExpireAndStraysGoAtTheBoundary()
        {
            Play();
            // A prop placed by hand still runs its spawn animation, so its scale is checked part
            // way through and again at the end.
            GameObject prop = UnityEngine.Object.Instantiate(Host.Prefabs.MoneyProp, new Vector3(0f, -12f), Quaternion.identity);
            Host.Wait(0.1f);
            Assert.InRange(prop.transform.localScale.x, 0.1f, 0.9f);
            Host.Wait(0.4f);
            Assert.Equal(Vector3.one, prop.transform.localScale);
            // After half a second of spinning the body has turned between 4 and 6 degrees.
            Assert.InRange(prop.GetComponent<Rigidbody2D>().rotation, 4f, 6f);

            GameObject explosion = DynamicObjectPool.instance.GetBulletExplosion(Vector3.zero, Quaternion.identity);
            BotController bot = Find<BotController>();
            // A shot of 200 damage kills the bot at once, deactivating it and leaving a death body
            // in the scene.
            bot.GetShot("Ann", 1, 200f);
            Assert.False(bot.gameObject.activeSelf);
            DeathBodyBehavior body = Find<DeathBodyBehavior>();
            // The pooled explosion is gone within 0.6 s, while the body is still there.
            Host.Wait(0.6f);
            Assert.False(explosion.activeSelf);
            Assert.True(body);
            Host.Wait(3f);
            // Comparing a UnityEngine.Object to bool is false once it is destroyed, so the body
            // has removed itself within 3.6 s.
            Assert.False(body);

            // At x = 40 the prop is outside the play area and is destroyed within one 0.1 s step.
            prop.transform.position = new Vector3(40f, 0f);
            Host.Wait(0.1f);
            Assert.False(prop);

            // A bullet at y = 17.5 still exists after a step. A second bullet moved out to (40,
            // 20) also still exists, so only the prop is destroyed there.
            GameObject stray = DynamicObjectPool.instance.GetBullet(new Vector3(0f, 17.5f), Quaternion.identity);
            Host.Wait(0.1f);
            Assert.True(stray);
            stray = DynamicObjectPool.instance.GetBullet(new Vector3(0f, 20f), Quaternion.identity);
            Host.Wait(0.1f);
            stray.transform.position = new Vector3(40f, 20f);
            Host.Wait(0.1f);
            Assert.True(stray);
        }
    }
}
