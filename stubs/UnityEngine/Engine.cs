// Stand-in for the Unity engine: the host's side, not Unity API. It runs the life cycle by
// reflection (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy),
// coroutines and delayed destruction on simulated time, trigger messages and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of simulated time a frame lasts.</summary>
        public const float FrameTime = 0.02f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        private static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly List<Exception> errors = new List<Exception>();
        private static int? pendingScene;

        internal static bool buildingPrefabs;
        internal static int suspended;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>The name of the loaded scene.</summary>
        public static string SceneName { get; private set; }

        /// <summary>Exceptions thrown by behaviours: logged and swallowed, as Unity does.</summary>
        public static IReadOnlyList<Exception> Errors { get { return errors; } }

        public static void RegisterScene(int index, string name, Action build)
        {
            scenes[index] = (name, build);
        }

        /// <summary>Builds prefab assets: objects made in build are never awake nor in a scene.</summary>
        public static void BuildPrefabs(Action build)
        {
            buildingPrefabs = true;
            try
            {
                build();
            }
            finally
            {
                buildingPrefabs = false;
            }
        }

        /// <summary>Destroys every object, kept ones too, and starts the clock again.</summary>
        public static void Reset()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null).ToArray())
            {
                DestroyNow(go);
            }
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            pressed.Clear();
            keysDown.Clear();
            errors.Clear();
            pendingScene = null;
            SceneName = null;
            Physics2D.Clear();
            Time.Reset();
        }

        /// <summary>Holds a key down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>
        /// Every frame lasts exactly FrameTime and runs FixedUpdate once, followed by one physics
        /// step; in Unity, frames vary in length and FixedUpdate runs on its own fixed step, zero
        /// or more times per frame.
        /// </summary>
        public static void Frame()
        {
            Time.Advance(FrameTime);
            keysDown.Clear();
            keysDown.UnionWith(pressed);
            pressed.Clear();

            foreach (var b in Behaviours())
            {
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            Each("FixedUpdate");
            Physics2D.Step();
            Each("Update");
            RunCoroutines();
            Each("LateUpdate");
            EndOfFrame();
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.ToArray().Where(go => !go.destroyed);
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();
        }

        private static void Each(string method)
        {
            foreach (var b in Behaviours())
            {
                if (b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    Call(b, method);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            if (!go.isPrefab)
            {
                objects.Add(go);
            }
        }

        private static MethodInfo Find(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        /// <summary>Calls a message method if the behaviour has one; an exception is logged.</summary>
        internal static void Call(MonoBehaviour target, string name, object argument = null)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void LogError(Exception e)
        {
            errors.Add(e);
        }

        private static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform.children.ToArray())
            {
                foreach (var x in Tree(child.gameObject))
                {
                    yield return x;
                }
            }
        }

        /// <summary>Awake and OnEnable for every behaviour of the tree that is now active.</summary>
        internal static void Activate(GameObject root)
        {
            if (suspended > 0 || root.isPrefab || !root.activeInHierarchy)
            {
                return;
            }
            foreach (var go in Tree(root).ToArray())
            {
                foreach (var b in go.components.OfType<Behaviour>().ToArray())
                {
                    if (!go.activeInHierarchy)
                    {
                        break;
                    }
                    if (b.destroyed)
                    {
                        continue;
                    }
                    var mb = b as MonoBehaviour;
                    if (!b.awoken)
                    {
                        b.awoken = true;
                        if (mb != null)
                        {
                            Call(mb, "Awake");
                        }
                    }
                    if (b.enabled && !b.onEnableCalled && go.activeInHierarchy)
                    {
                        b.onEnableCalled = true;
                        if (mb != null)
                        {
                            Call(mb, "OnEnable");
                        }
                    }
                }
            }
        }

        /// <summary>OnDisable and the end of coroutines for a tree that is no longer active.</summary>
        internal static void Deactivate(GameObject root)
        {
            foreach (var go in Tree(root).ToArray())
            {
                foreach (var b in go.components.OfType<Behaviour>().ToArray())
                {
                    Disable(b);
                    if (b is MonoBehaviour mb)
                    {
                        StopCoroutines(mb);
                    }
                }
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (b.onEnableCalled)
            {
                b.onEnableCalled = false;
                if (b is MonoBehaviour mb)
                {
                    Call(mb, "OnDisable");
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner))
            {
                c.stopped = true;
            }
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                c.stopped = true;
                return;
            }
            c.resumeFrame = Time.frameCount + 1;
            // Only WaitForSeconds is read: any other yielded value resumes on the next frame after
            // Update, whereas Unity waits for a yielded coroutine to finish and resumes
            // WaitForEndOfFrame only after the frame is rendered.
            c.resumeAt = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        private static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.stopped = true;
                }
                if (!c.stopped && Time.frameCount >= c.resumeFrame && Time.time >= c.resumeAt - 1e-4f)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.stopped);
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            destroys.Add((target, Time.time + delay));
        }

        private static void EndOfFrame()
        {
            var due = destroys.Where(d => d.time <= Time.time + 1e-4f).ToList();
            destroys.RemoveAll(d => due.Contains(d));
            foreach (var d in due)
            {
                DestroyNow(d.target);
            }
            if (pendingScene.HasValue)
            {
                int index = pendingScene.Value;
                pendingScene = null;
                LoadNow(index);
            }
        }

        private static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject; Unity refuses to
                // destroy a Transform and logs an error instead.
                if (c is Transform)
                {
                    DestroyNow(c.gameObject);
                    return;
                }
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b is MonoBehaviour mb)
                    {
                        StopCoroutines(mb);
                        if (b.awoken)
                        {
                            Call(mb, "OnDestroy");
                        }
                    }
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            if (target is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                foreach (var x in Tree(go).ToArray())
                {
                    foreach (var b in x.components.OfType<MonoBehaviour>().Where(b => b.awoken))
                    {
                        Call(b, "OnDestroy");
                    }
                    foreach (var comp in x.components)
                    {
                        comp.destroyed = true;
                    }
                    x.destroyed = true;
                    objects.Remove(x);
                }
                go.transform.parent?.children.Remove(go.transform);
                return;
            }
            target.destroyed = true;
        }

        internal static void LoadScene(int index)
        {
            // An unregistered index throws here, and an unknown name throws from First in the
            // overload below; Unity logs an error for a scene it cannot load and does not throw.
            if (!scenes.ContainsKey(index))
            {
                throw new ArgumentException("Scene " + index + " is not registered.");
            }
            pendingScene = index;
        }

        internal static void LoadScene(string name)
        {
            LoadScene(scenes.First(s => s.Value.name == name).Key);
        }

        private static void LoadNow(int index)
        {
            foreach (var go in SceneObjects().Where(o => o.transform.parent == null && !o.keepOnLoad).ToArray())
            {
                DestroyNow(go);
            }
            var before = new HashSet<GameObject>(objects);
            SceneName = scenes[index].name;
            suspended++;
            try
            {
                scenes[index].build();
            }
            finally
            {
                suspended--;
            }
            foreach (var go in objects.Where(o => !before.Contains(o) && o.transform.parent == null).ToArray())
            {
                Activate(go);
            }
        }
    }
}
