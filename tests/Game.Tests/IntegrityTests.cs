/*
 * Checks the game's guards around its data and input. Changed weapon stats are caught by a hash
 * comparison and recorded in prefs after a timer. Health is held in encrypted form in memory, and
 * picked-up props are removed from the room's recorded list. Stick input stops reaching the axes
 * after Unlisten, and each drag moves the stick by the step since the previous drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Acme.Joys;
using Acme.Obscured;
using Example;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class IntegrityTests : GameTest
    {
        [Fact]
        public void ChangedWeaponStatsMarkThePlayerThroughCompareTimer()
        {
            Play();
            // With stats untouched for 5.5 s the pref is still 0, and after one stat changes it
            // reads 1 within 5 s.
            Host.Wait(5.5f);
            Assert.Equal(0f, PlayerPrefs.GetFloat("FUNNY"));
            HashComparer comparer = ServiceProvider.GetHashComparer();
            List<Weapon> weapons = ServiceProvider.GetSettings().weaponSystem.weapons;
            Assert.True(comparer.CompareAll(weapons));

            // Changing one fire-rate entry is enough to make CompareAll report a mismatch.
            weapons[0].firerateProgress[2] = 0.01f;
            Assert.False(comparer.CompareAll(weapons));
            Host.Wait(5f);
            Assert.Equal(1f, PlayerPrefs.GetFloat("FUNNY"));
        }

        [Fact]
        public void HealthIsKeptEncryptedAndComesBackExactly()
        {
            ObscuredFloat health = 73.25f;
            byte[] plain = BitConverter.GetBytes(73.25f);
            // Reinterprets the struct's own memory as raw bytes, so what is checked is what the
            // field really holds.
            byte[] held = MemoryMarshal.AsBytes(MemoryMarshal.CreateReadOnlySpan(ref health, 1)).ToArray();
            // Each start index from 0 to Length - 4 is tried as a 4-byte window, and none of them
            // may equal the plain bytes of the float.
            Assert.DoesNotContain(Enumerable.Range(0, held.Length - 3), i => held.Skip(i).Take(4).SequenceEqual(plain));
            Assert.Equal(73.25f, (float)health);
            Assert.Equal(73.25f, ObscuredFloat.Decrypt(health.GetEncrypted()));
            // A default struct, never assigned, still decodes to 0.
            Assert.Equal(0f, (float)default(ObscuredFloat));
        }

        [Fact]
        public void PickingUpOneRecordedPropKeepsTheOthersInAnyLocale()
        {
            Play();
            PlayerController player = Spawn();
            // Each entry is an "x,y" pair, with "|" between entries. Touching (0, 12) picks up
            // both props, so "0,12" and "0,12.5" are removed from their lists and the rest is kept
            // as written.
            PhotonNetwork.room.SetCustomProperties(new Hashtable { { "propHAttr", "0,12|12,0|-12,0" }, { "propMAttr", "0,12.5|12,0" } });
            GameObject prop = UnityEngine.Object.Instantiate(Host.Prefabs.HealthProp, new Vector3(0f, 12f), Quaternion.identity);
            GameObject money = UnityEngine.Object.Instantiate(Host.Prefabs.MoneyProp, new Vector3(0f, 12.5f), Quaternion.identity);
            // Only the movement runs under de-DE, where the comma is the decimal separator. The
            // expected strings show that the entries are matched and rewritten the same way there.
            InCulture("de-DE", () =>
            {
                player.transform.position = new Vector3(0f, 12f);
                Host.Wait(0.1f);
            });
            // Both props are destroyed, so their bool conversions are false.
            Assert.False(prop || money);
            Assert.Equal("12,0|-12,0", PhotonNetwork.room.CustomProperties["propHAttr"]);
            Assert.Equal("12,0", PhotonNetwork.room.CustomProperties["propMAttr"]);
        }

        [Fact]
        public void AStickNoLongerFeedsTheAxesOnceUnlistened()
        {
            Play();
            PlayerAxis axis = Get<PlayerAxis>(Find<GameController>(), "playerAxis");
            Host.Drag("left", 100f, 0f);
            // A 100-pixel drag to the right gives full forward deflection.
            Assert.Equal(1f, axis.forward.Value, 3);
            Host.Release("left");
            Assert.Equal(0f, axis.forward.Value);

            // The private joystick is taken from the UI controller; after Unlisten, drags no
            // longer change the axis.
            Get<NguiJoystick>(Find<UIController>(), "leftJoystick").Unlisten();
            Host.Drag("left", 100f, 0f);
            Assert.Equal(0f, axis.forward.Value);
        }

        [Fact]
        public void EachDragMovesTheStickByTheStepSinceThePreviousOne()
        {
            Play();
            PlayerAxis axis = Get<PlayerAxis>(Find<GameController>(), "playerAxis");
            Host.Drag("left", 0f, -100f);
            // A 100-pixel drag down gives full negative sideways deflection.
            Assert.Equal(-1f, axis.sideways.Value, 3);
            Host.Drag("left", 0f, 20f);
            // A +20 step after that full deflection leaves the value between 0.5 and 0.6.
            Assert.InRange(axis.sideways.Value, 0.5f, 0.6f);
        }
    }
}
