// Stand-in for the Unity engine: objects, components, the frame loop and coroutines.
// Host is not Unity's: it plays the engine's part (scene load, frames, touches) and keeps
// what the engine was asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        // What the engine was asked for: triggers, sounds, scenes, ads, analytics, scores, logs.
        public static List<string> Asked = new List<string>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Action> animationEvents = new List<Action>();
        internal static bool loaded;
        internal static int frame;

        // A new scene on a new device: no objects, no saved data, no ads, no scores.
        public static void Reset()
        {
            Asked.Clear(); objects.Clear(); behaviours.Clear(); animationEvents.Clear();
            loaded = false; frame = 0;
            PlayerPrefs.DeleteAll();
            Random.InitState(0);
            Advertisements.Advertisement.ready.Clear();
            Social.scores.Clear();
        }

        // One frame: scene load at the first, then Start, FixedUpdate, physics, Update, coroutines, animation events.
        public static void Step(float deltaTime, params Touch[] touches)
        {
            Time.deltaTime = deltaTime;
            Input.touches = touches;
            frame++;
            if (!loaded)
            {
                loaded = true;
                foreach (var go in objects.ToList())
                    go.Wake();
            }
            foreach (var b in Live(b => b.awake && !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            // FixedUpdate runs exactly once per Step whatever deltaTime is, while Unity runs it
            // zero or more times a frame on a fixed timestep.
            foreach (var b in Live(b => b.started)) b.Send("FixedUpdate");
            foreach (var go in objects.ToList())
            {
                // Bodies only move by velocity times deltaTime, with no gravity or collisions,
                // unlike Unity's 2D physics.
                var body = go.GetComponent<Rigidbody2D>();
                if (body != null && go.activeInHierarchy)
                    go.transform.position += (Vector3)(body.velocity * deltaTime);
            }
            foreach (var b in Live(b => b.started)) b.Send("Update");
            foreach (var b in Live(b => true))
                foreach (var c in b.coroutines.ToList())
                    if (b.coroutines.Contains(c) && c.frame < frame && c.Resume(deltaTime))
                        b.coroutines.Remove(c);
            var events = animationEvents.ToList();
            animationEvents.Clear();
            events.ForEach(e => e());
        }

        static List<MonoBehaviour> Live(Func<MonoBehaviour, bool> when)
        {
            return behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy && when(b)).ToList();
        }
    }

    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject can be cloned here: a component passed as original leaves source
            // null and the next line throws, whereas Unity clones the component's object and
            // returns the copied component.
            var source = original as GameObject;
            var clone = new GameObject(source.name + "(Clone)") { tag = source.tag, active = source.active };
            clone.transform.position = position;
            var map = new Dictionary<object, object> { { source, clone }, { source.transform, clone.transform } };
            // Only this object's own components are copied, never its children, unlike Unity,
            // which clones the whole hierarchy below the original.
            foreach (var c in source.components)
            {
                var copy = (Component)c.MemberwiseClone();
                copy.gameObject = clone;
                if (copy is MonoBehaviour b)
                {
                    b.awake = b.started = b.onEnableSent = false;
                    b.coroutines = new List<Coroutine>();
                    Host.behaviours.Add(b);
                }
                clone.components.Add(copy);
                map[c] = copy;
            }
            // references to the original's own parts point at the clone's
            foreach (var copy in clone.components)
                for (var t = copy.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(copy);
                        if (v != null && map.TryGetValue(v, out var mapped))
                            f.SetValue(copy, mapped);
                        else if (v is ICollection && v.GetType().IsGenericType)
                            f.SetValue(copy, Activator.CreateInstance(v.GetType(), v)); // lists are the clone's own
                    }
            if (Host.loaded) clone.Wake();
            return clone as T;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate<Object>(original, position, rotation);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal bool active = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Host.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour b) Host.behaviours.Add(b);
            if (Host.loaded) Wake();
            return c;
        }

        public void SetActive(bool value)
        {
            if (value == active) return;
            var before = Family().Where(g => g.activeInHierarchy).ToList();
            active = value;
            if (value)
            {
                if (Host.loaded) Wake();
                return;
            }
            foreach (var b in before.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.onEnableSent))
            {
                b.onEnableSent = false;
                b.Send("OnDisable");
                b.StopAllCoroutines();
            }
        }

        // This object and those below it.
        IEnumerable<GameObject> Family()
        {
            return Host.objects.Where(g => g == this || g.transform.IsChildOf(transform));
        }

        // Awake (once) and OnEnable for the scripts now active in the hierarchy.
        internal void Wake()
        {
            foreach (var g in Family().ToList())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!g.activeInHierarchy) break;
                    if (!b.awake)
                    {
                        b.awake = true;
                        b.Send("Awake");
                    }
                    if (g.activeInHierarchy && !b.onEnableSent)
                    {
                        b.onEnableSent = true;
                        b.Send("OnEnable");
                    }
                }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        public Vector3 localPosition;

        public Vector3 position
        {
            // The world position is the parent's plus the local offset, with no rotation or scale
            // applied, unlike Unity's transform.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        // Like Unity's, setting the parent keeps the world position.
        public Transform parent
        {
            get { return parentTransform; }
            set { var p = position; parentTransform = value; position = p; }
        }

        public bool IsChildOf(Transform other)
        {
            for (var t = parent; t != null; t = t.parent)
                if (t == other) return true;
            return false;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting this sends neither OnEnable nor OnDisable in this stub, unlike Unity; Step only
        /// skips a disabled script.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started, onEnableSent;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal void Send(string message)
        {
            for (var t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(this, null);
                    return;
                }
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            if (!c.Resume(0)) coroutines.Add(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void StopAllCoroutines() { coroutines.Clear(); }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int frame;
        float wait;

        // Runs to the next yield once its wait is over; true when it has finished.
        internal bool Resume(float deltaTime)
        {
            wait -= deltaTime;
            if (wait > 1e-4f) return false;
            frame = Host.frame;
            if (!routine.MoveNext()) return true;
            // Any yielded value other than WaitForSeconds, a Coroutine included, just waits one
            // frame here, whereas Unity waits for a yielded coroutine to finish.
            wait = routine.Current is WaitForSeconds w ? w.seconds : 0;
            return false;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Asked.Add("log: " + message); }
        public static void LogError(object message) { Host.Asked.Add("error: " + message); }
    }
}
