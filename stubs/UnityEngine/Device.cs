// Stand-in for the Unity engine: touches, screen, camera, 2D physics, sprites, animators, lines,
// sound and saved player data. Nothing is drawn or heard: each keeps what it was asked to show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    // An orthographic camera looking down the z axis.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect { get { return Screen.width / (float)Screen.height; } }

        public static Camera main
        {
            get { return Host.objects.Where(g => g.CompareTag("MainCamera") && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * Screen.width, ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * Screen.height, p.z);
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
    }

    public static class Physics2D
    {
        // The box collider that holds the point, the one made last first (it lies on top).
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var box = Host.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<BoxCollider2D>())
                .LastOrDefault(b => b != null && Math.Abs(origin.x - b.transform.position.x) <= b.size.x / 2 && Math.Abs(origin.y - b.transform.position.y) <= b.size.y / 2);
            return new RaycastHit2D { collider = box };
        }
    }

    // A blank placeholder made in code: only a name and a size.
    public class Sprite : Object
    {
        public Bounds bounds;
        public Sprite(string name, Vector2 size) { this.name = name; bounds = new Bounds(Vector3.zero, size); }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier = 1f;
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    // Keeps the triggers asked of it; a function attached to a trigger is called on the object's
    // scripts after that frame's Update, as an animation clip's event is.
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public List<string> triggers = new List<string>();
        Dictionary<string, string> events = new Dictionary<string, string>();

        public void AddEvent(string trigger, string functionName) { events[trigger] = functionName; }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Host.Asked.Add(gameObject.name + ": " + name);
            if (events.TryGetValue(name, out var function))
                Host.animationEvents.Add(() =>
                {
                    if (gameObject.activeInHierarchy)
                        foreach (var b in gameObject.components.OfType<MonoBehaviour>())
                            b.GetType().GetMethod(function, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
                });
        }
    }

    // A silent placeholder.
    public class AudioClip : Object
    {
        public float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { Host.Asked.Add("sound " + clip.name); }
    }

    // Saved player data, kept in memory.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) { return ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static void DeleteAll() { ints.Clear(); }
    }
}
