/*
 * Test base that starts every case in a freshly booted game with its own preferences file. It
 * captures console output and fails the case if the engine logged any error. The constructor
 * points PlayerPrefs at a unique temp file and redirects Console into Output. It fixes the random
 * seed before booting, and Dispose undoes all of this. Protected helpers start a match, spawn the
 * player and find objects. Others read UI labels, reach private fields and methods by reflection,
 * and run steps under another culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Boots the game from scene 0 through the start's builders, with clean prefs and what is
    /// printed kept in Output; a test fails if any behaviour threw.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Captured before redirection so Dispose can restore the real console.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        protected readonly StringWriter Output = new StringWriter();
        /// <summary>
        /// A new Guid per fixture instance gives each case its own prefs file, so saved values
        /// never leak between cases.
        /// </summary>
        protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid() + ".prefs");

        protected GameTest()
        {
            // Set before Host.Boot so the booted game reads and writes this file.
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Prefs);
            Console.SetOut(Output);
            // A fixed seed keeps random choices, such as names and teams, the same on every run.
            UnityEngine.Random.InitState(7);
            Host.Boot();
        }

        public void Dispose()
        {
            Console.SetOut(console);
            File.Delete(Prefs);
            // Runs after the case body, so an error thrown inside any game behaviour fails the
            // case even when its own assertions passed.
            Assert.Empty(Engine.Errors);
        }

        /// <summary>
        /// Click returns false when the button is missing or not shown, and the 0.5 s wait lets the
        /// game scene load.
        /// </summary>
        protected static void Play(string mode = "TDM", string name = "Ann")
        {
            Host.Type(name);
            Assert.True(Host.Click("Play" + mode));
            Host.Wait(0.5f);
        }

        /// <summary>
        /// The player object exists only after the Respawn click and a short wait, so Find runs
        /// last.
        /// </summary>
        protected static PlayerController Spawn()
        {
            Assert.True(Host.Click("Respawn"));
            Host.Wait(0.1f);
            return Find<PlayerController>();
        }

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>A label's text, shown or not.</summary>
        protected static string Text(string label)
        {
            // GameObject.Find sees only active objects, so the label is looked up with Child
            // instead. If nothing matches, Child returns null and GetComponent throws.
            return Child(GameObject.Find("UI Root").transform, label).GetComponent<UILabel>().text;
        }

        private static Transform Child(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                // Depth-first search: a child whose name matches is returned, otherwise its
                // subtree is searched before the next sibling, so the first match in tree order
                // wins.
                Transform found = parent.GetChild(i).name == name ? parent.GetChild(i) : Child(parent.GetChild(i), name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        protected static bool Shown(string name)
        {
            // True only while the object is active, because GameObject.Find skips inactive
            // objects.
            return GameObject.Find(name) != null;
        }

        protected static string Say(string key)
        {
            return ServiceProvider.GetLanguageManager().GetTextValue(key);
        }

        protected static T Get<T>(object target, string field)
        {
            // DeclaredOnly limits each lookup to one type, so the loop walks up the base types to
            // reach private fields declared on a parent class.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    // The cast unboxes the value, so T must be the field's exact type; no
                    // user-defined conversion is applied here.
                    return (T)f.GetValue(target);
                }
            }
            // The exception message is the field name that was not found on the type or any base
            // type.
            throw new ArgumentException(field);
        }

        /// <summary>Runs the steps with that culture's number format, then puts the previous one back.</summary>
        protected static void InCulture(string culture, Action steps)
        {
            CultureInfo previous = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            try
            {
                steps();
            }
            finally
            {
                CultureInfo.CurrentCulture = previous;
            }
        }

        protected static object Call(object target, string method, params object[] args)
        {
            // Static methods and private methods of base classes are not searched, and if the name
            // is overloaded GetMethod throws AmbiguousMatchException.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        protected static float Health(PlayerController player)
        {
            // The field is read as ObscuredFloat, and its implicit conversion to float on return
            // yields the plain value.
            return Get<Acme.Obscured.ObscuredFloat>(player, "health");
        }
    }
}
