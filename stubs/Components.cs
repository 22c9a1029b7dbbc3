// Stand-in for the Unity engine's built-in components and services (UnityEngine): Camera,
// colliders and Physics.Raycast, renderers and materials, Animator, Light, audio, text assets
// and Resources, Input, Time, Random, Debug, GUI and Screen. Own code from Unity's documented
// behaviour; nothing is drawn or heard, each keeps what it was told so that it can be read.
//
// Camera's screen mapping is a plain one: a screen point (x, y, depth) is the camera's position
// plus right times (x - Screen.width / 2) / PIXELS_PER_UNIT, plus up times
// (y - Screen.height / 2) / PIXELS_PER_UNIT, plus forward times depth; WorldToScreenPoint is its
// exact inverse.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Keeps Unity's components and services as plain records that store what they are told;
    /// Camera.main and Physics.Raycast read the engine stub's behaviour and object lists.
    /// </summary>
    public class Camera : Behaviour
    {
        public const float PIXELS_PER_UNIT = 100f;

        /// <summary>
        /// Never read here, so unlike Unity's perspective camera it does not change the screen
        /// mapping.
        /// </summary>
        public float fieldOfView = 60f;

        // The first enabled camera on an active object.
        public static Camera main
        {
            get
            {
                // Unlike Unity, which needs the MainCamera tag, any tag passes here.
                foreach (Behaviour b in Engine.behaviours)
                {
                    if (b is Camera && b.isActiveAndEnabled)
                        return (Camera)b;
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            return transform.position + transform.right * ((p.x - Screen.width / 2f) / PIXELS_PER_UNIT)
                + transform.up * ((p.y - Screen.height / 2f) / PIXELS_PER_UNIT) + transform.forward * p.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 d = world - transform.position;
            return new Vector3(Vector3.Dot(d, transform.right) * PIXELS_PER_UNIT + Screen.width / 2f,
                Vector3.Dot(d, transform.up) * PIXELS_PER_UNIT + Screen.height / 2f, Vector3.Dot(d, transform.forward));
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class MeshCollider : Collider
    {
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance);
        }

        // Hits the enabled BoxColliders of active objects; the box is taken in the object's local
        // space, so its position, rotation and scale count. Gives the nearest hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float nearest = maxDistance;
            bool found = false;
            foreach (GameObject go in Engine.objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled)
                        continue;
                    Vector3 o = go.transform.InverseTransformPoint(origin) - box.center;
                    Vector3 d = go.transform.InverseTransformPoint(origin + direction) - box.center - o;
                    // As Unity, a ray that starts inside a collider does not hit it.
                    if (Math.Abs(o.x) <= box.size.x / 2 && Math.Abs(o.y) <= box.size.y / 2 && Math.Abs(o.z) <= box.size.z / 2)
                        continue;
                    float enter = 0, exit = float.MaxValue;
                    if (!Slab(o.x, d.x, box.size.x / 2, ref enter, ref exit) || !Slab(o.y, d.y, box.size.y / 2, ref enter, ref exit)
                        || !Slab(o.z, d.z, box.size.z / 2, ref enter, ref exit) || enter > nearest)
                        continue;
                    nearest = enter;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + direction * enter, distance = enter, collider = box };
                }
            }
            return found;
        }

        private static bool Slab(float o, float d, float half, ref float enter, ref float exit)
        {
            if (Math.Abs(d) < 1e-9f)
                return o >= -half && o <= half;
            float t1 = (-half - o) / d, t2 = (half - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { name = "Material"; }

        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        private Material assigned;
        private bool copied;

        public bool enabled = true;

        // As in Unity, reading gives this renderer's own copy of the assigned material, made on the
        // first read after an assignment.
        public Material material
        {
            get
            {
                if (!copied)
                    assigned = assigned == null ? new Material() : new Material(assigned);
                copied = true;
                return assigned;
            }
            set { assigned = value; copied = false; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public string playedState;
        public List<string> triggers = new List<string>();

        public void Play(string stateName) { playedState = stateName; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept; the length, channels, frequency and stream arguments are ignored.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying;
        public List<AudioClip> played = new List<AudioClip>();
        public List<float> playedVolumes = new List<float>();

        public void Play()
        {
            // Stays true until Stop, since a clip here never ends as Unity's does.
            isPlaying = true;
            played.Add(clip);
            playedVolumes.Add(volume);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            played.Add(oneShot);
            playedVolumes.Add(volume * volumeScale);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        // A text asset is the file Resources/<path>.txt beside the program.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            // Unity's Resources.Load loads any asset type; here any other type gives null.
            if (typeof(T) != typeof(TextAsset) || !File.Exists(file))
                return null;
            return (T)(Object)new TextAsset(File.ReadAllText(file));
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        /// <summary>
        /// Fixed seed, so every run repeats the same numbers, unlike Unity's seeding at startup.
        /// </summary>
        private static System.Random generator = new System.Random(1);

        internal static void Reset() { generator = new System.Random(1); }

        /// <summary>
        /// Excludes 1, while Unity's Random.value and float Range include their maximum.
        /// </summary>
        public static float value { get { return (float)generator.NextDouble(); } }

        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

        public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static List<string> messages = new List<string>();

        public static void Log(object message) { Write(message); }
        public static void LogWarning(object message) { Write(message); }
        public static void LogError(object message) { Write(message); }

        private static void Write(object message)
        {
            messages.Add(message == null ? "Null" : message.ToString());
            Console.WriteLine(message);
        }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        public static List<(Rect rect, Texture texture, Color color)> drawn = new List<(Rect rect, Texture texture, Color color)>();

        public static void DrawTexture(Rect position, Texture image) { drawn.Add((position, image, color)); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed size, unlike Unity's Screen, which reports the real display and cannot be set.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }
}
