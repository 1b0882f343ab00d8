// Stand-in for the Unity engine: the frame loop, coroutines, time and device input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pending = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        // One frame: Start for new behaviours, Update, coroutines, end-of-frame coroutines, destroys.
        public static void Step()
        {
            Time.NewFrame();
            Input.NewFrame();
            Flush();
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.Live && !b.started)
                {
                    b.started = true;
                    Invoke(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.Live && b.started)
                {
                    Invoke(b, "Update");
                }
            }
            Resume(false);
            Resume(true);
            Flush();
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.done |= c.owner.destroyed || !c.owner.gameObject.activeInHierarchy;
                if (!c.done && c.Ready(endOfFrame))
                {
                    c.Next();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Flush()
        {
            while (pending.Count > 0)
            {
                Object[] list = pending.ToArray();
                pending.Clear();
                foreach (Object o in list)
                {
                    o.Kill();
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        // Tests: every live object becomes null without messages.
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pending.Clear();
            Application.quitRequested = false;
            Time.Reset();
            Input.Reset();
        }

        public static void SendApplicationPause(bool pause)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.Live)
                {
                    Invoke(b, "OnApplicationPause", pause);
                }
            }
        }

        // Calls the method of that name (private too) with that many arguments; false when there is none.
        internal static bool Invoke(object target, string name, params object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name, args.Length), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                }
                methods[(type, name, args.Length)] = m;
            }
            if (m == null)
            {
                return false;
            }
            try
            {
                if (m.Invoke(target, args) is IEnumerator e)
                {
                    ((MonoBehaviour)target).StartCoroutine(e);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
            return true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        object wait;
        float until;

        // Runs up to the first yield at once, as Unity does.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            c.Next();
            if (!c.done)
            {
                EngineLoop.coroutines.Add(c);
            }
            return c;
        }

        internal void Next()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
                return;
            }
            wait = routine.Current;
            if (wait is IEnumerator inner)
            {
                wait = Start(owner, inner);
            }
            if (wait is WaitForSeconds s)
            {
                until = Time.realtimeSinceStartup + s.seconds;
            }
        }

        internal bool Ready(bool endOfFrame)
        {
            if (wait is WaitForEndOfFrame || endOfFrame)
            {
                return wait is WaitForEndOfFrame && endOfFrame;
            }
            if (wait is Coroutine c)
            {
                return c.done;
            }
            if (wait is WWW w)
            {
                return w.isDone;
            }
            return !(wait is WaitForSeconds) || Time.realtimeSinceStartup >= until;
        }
    }

    public static class Time
    {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        static float last;

        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;

        public static float deltaTime { get; private set; }

        /// <summary>
        /// Equal to deltaTime, as there is no Time.timeScale here; in Unity, deltaTime is scaled by
        /// timeScale and this one is not.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;

        internal static void NewFrame()
        {
            float now = realtimeSinceStartup;
            deltaTime = now - last;
            last = now;
        }

        internal static void Reset()
        {
            clock.Restart();
            deltaTime = last = 0;
        }
    }

    public static class Input
    {
        static HashSet<string> up = new HashSet<string>(), next = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// Any string is accepted here; Unity throws an ArgumentException for a key name it does
        /// not know.
        /// </summary>
        public static bool GetKeyUp(string name)
        {
            return up.Contains(name);
        }

        /// <summary>
        /// An unknown axis gives 0 here; Unity throws an ArgumentException for an axis that is not
        /// set up in the input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float v) ? v : 0;
        }

        // The device: the key is released in the next frame only.
        public static void SetKeyUp(string key)
        {
            next.Add(key);
        }

        // The device: the axis holds this value until changed.
        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }

        internal static void NewFrame()
        {
            up = next;
            next = new HashSet<string>();
        }

        internal static void Reset()
        {
            up.Clear();
            next.Clear();
            axes.Clear();
        }
    }
}
