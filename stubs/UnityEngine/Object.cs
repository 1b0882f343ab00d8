// Stand-in for the Unity engine: objects, GameObjects, components and the engine messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID()
        {
            return id;
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Reference identity only, so a destroyed object does not Equals null here while == calls
        /// it null; Unity's Equals compares the way == does.
        /// </summary>
        public override bool Equals(object o)
        {
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Builds every object of the template first, then wakes the active ones.
        public static Object Instantiate(Object original)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            // Only a GameObject can be cloned here, since the cast throws for anything else; Unity
            // also clones components and other objects.
            GameObject g = ((GameObject)original).Clone(null);
            g.name += "(Clone)";
            if (g.self)
            {
                g.Changed(true);
            }
            return g;
        }

        // Deferred to the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                EngineLoop.pending.Add(obj);
            }
        }

        /// <summary>
        /// Does nothing here; Unity marks the object to survive scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal virtual void Kill()
        {
            destroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool scene;
        internal bool self = true;

        public Transform transform { get; }

        public GameObject(string name) : this(name, true)
        {
        }

        // scene false: a template (prefab) that gets no messages and is not found.
        internal GameObject(string name, bool scene)
        {
            this.name = name;
            this.scene = scene;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (scene)
            {
                EngineLoop.objects.Add(this);
            }
        }

        public bool activeSelf => self;

        public bool activeInHierarchy => self && (transform.p == null || transform.p.gameObject.activeInHierarchy);

        public static GameObject Find(string name)
        {
            return EngineLoop.objects.Find(g => g.name == name && g.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = Add(componentType);
            if (c is MonoBehaviour b && scene && activeInHierarchy)
            {
                b.Wake();
            }
            return c;
        }

        internal Component Add(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (scene && c is MonoBehaviour b)
            {
                EngineLoop.behaviours.Add(b);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            self = value;
            if (was != activeInHierarchy)
            {
                Changed(!was);
            }
        }

        // Runs Awake/OnEnable or OnDisable down the part of the hierarchy whose state changed.
        internal void Changed(bool on)
        {
            if (!scene)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    if (on)
                    {
                        b.Wake();
                    }
                    else if (b.awoken && b.enabled)
                    {
                        EngineLoop.Invoke(b, "OnDisable");
                    }
                }
            }
            foreach (Transform t in transform.children.ToArray())
            {
                if (t.gameObject.self)
                {
                    t.gameObject.Changed(on);
                }
            }
        }

        public void SendMessage(string methodName, object value)
        {
            bool hit = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    hit |= EngineLoop.Invoke(c, methodName, value) || EngineLoop.Invoke(c, methodName);
                }
            }
            if (!hit)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject g = new GameObject(name) { self = self };
            if (parent != null)
            {
                g.transform.Link(parent);
            }
            g.transform.localPosition = transform.localPosition;
            g.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                if (!(c is Transform))
                {
                    // The clone gets a new component of each type with default fields; Unity
                    // copies serialized field values into the clone.
                    g.Add(c.GetType());
                }
            }
            foreach (Transform t in transform.children)
            {
                t.gameObject.Clone(g.transform);
            }
            return g;
        }

        internal override void Kill()
        {
            if (destroyed)
            {
                return;
            }
            foreach (Component c in components.ToArray())
            {
                c.Kill();
            }
            foreach (Transform t in transform.children.ToArray())
            {
                t.gameObject.Kill();
            }
            destroyed = transform.destroyed = true;
            transform.p?.children.Remove(transform);
            EngineLoop.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal override void Kill()
        {
            // Destroying a Transform alone is silently ignored here; Unity refuses it with an
            // error.
            if (!(this is Transform))
            {
                destroyed = true;
                gameObject.components.Remove(this);
            }
        }
    }

    public sealed class Transform : Component
    {
        internal Transform p;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public int childCount => children.Count;

        public Transform parent
        {
            get { return p; }
            set
            {
                bool was = gameObject.activeInHierarchy;
                // Link keeps localPosition and localScale, so the world position moves with the
                // new parent; Unity's parent setter keeps the world position and changes the local
                // one.
                Link(value);
                if (was != gameObject.activeInHierarchy)
                {
                    gameObject.Changed(!was);
                }
            }
        }

        internal void Link(Transform to)
        {
            p?.children.Remove(this);
            p = to;
            to?.children.Add(this);
        }

        // "a/b": a child named a, then its child named b.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }
    }

    public class MonoBehaviour : Component
    {
        bool on = true;
        internal bool awoken, started;

        internal bool Live => !destroyed && awoken && on && gameObject.activeInHierarchy;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on != value)
                {
                    on = value;
                    if (awoken && !destroyed && gameObject.activeInHierarchy)
                    {
                        EngineLoop.Invoke(this, value ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                EngineLoop.Invoke(this, "Awake");
            }
            if (on && !destroyed && gameObject.activeInHierarchy)
            {
                EngineLoop.Invoke(this, "OnEnable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.coroutines.ForEach(c => c.done |= c.owner == this && c.routine == routine);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.coroutines.ForEach(c => c.done |= c.owner == this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal override void Kill()
        {
            if (destroyed)
            {
                return;
            }
            if (awoken)
            {
                if (on && gameObject.activeInHierarchy)
                {
                    EngineLoop.Invoke(this, "OnDisable");
                }
                EngineLoop.Invoke(this, "OnDestroy");
            }
            StopAllCoroutines();
            base.Kill();
        }
    }
}
