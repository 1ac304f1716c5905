// Stand-in for Unity's Animator (parameters, host-set clip events), Animation, ParticleSystem, SpriteRenderer, Sprite, Camera,
// AudioSource, AudioClip, PlayerPrefs (a JSON file), Input, KeyCode, Application, Debug and inspector attributes. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        public class ClipEvent
        {
            public string parameter;
            public float interval;
            public bool repeat;
            public string method;
            public GameObject target;
            public string unless;
            [NonSerialized] public float elapsed;
            [NonSerialized] public bool fired;
        }

        public List<ClipEvent> clipEvents = new List<ClipEvent>();
        [NonSerialized] Dictionary<string, object> parameters;

        Dictionary<string, object> Parameters
        {
            get { return parameters ?? (parameters = new Dictionary<string, object>()); }
        }

        public void SetBool(string name, bool value) { Parameters[name] = value; }
        public void SetInteger(string name, int value) { Parameters[name] = value; }
        /// <summary>
        /// The trigger stays true until SetBool clears it, since nothing here consumes it the way a
        /// Unity transition would.
        /// </summary>
        public void SetTrigger(string name) { Parameters[name] = true; }

        public bool GetBool(string name)
        {
            // A name never set gives false without the warning Unity logs for an unknown
            // parameter; GetInteger likewise gives 0 silently.
            return Parameters.TryGetValue(name, out object v) && v is bool b && b;
        }

        public int GetInteger(string name)
        {
            return Parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        }

        /// <summary>Host side: while boolParam is true (and the state that the bool unless names has not taken over), every interval seconds.</summary>
        public void AddRepeatEvent(string boolParam, float interval, string method, GameObject target = null, string unless = null)
        {
            clipEvents.Add(new ClipEvent { parameter = boolParam, interval = interval, repeat = true, method = method, target = target, unless = unless });
        }

        public void AddOnceEvent(string boolParam, float delay, string method, GameObject target = null)
        {
            clipEvents.Add(new ClipEvent { parameter = boolParam, interval = delay, repeat = false, method = method, target = target });
        }

        /// <summary>
        /// Stands in for state machine playback: an event counts time only while its bool is true
        /// and its unless bool is not, so with interval 0.5 and 0.2-second frames it fires on the
        /// third frame and keeps 0.1 toward the next, and a once event waits until its bool goes
        /// false before it can fire again.
        /// </summary>
        protected internal override void EngineUpdate()
        {
            foreach (ClipEvent e in clipEvents.ToArray())
            {
                if (!GetBool(e.parameter) || e.unless != null && GetBool(e.unless))
                {
                    e.elapsed = 0;
                    e.fired = false;
                    continue;
                }
                if (e.fired)
                {
                    continue;
                }
                e.elapsed += Time.deltaTime;
                if (e.elapsed + 1e-4f < e.interval)
                {
                    continue;
                }
                e.elapsed -= e.interval;
                e.fired = !e.repeat;
                GameObject receiver = ReferenceEquals(e.target, null) ? gameObject : e.target;
                if (receiver != null)
                {
                    receiver.SendMessage(e.method);
                }
            }
        }
    }

    public class Animation : Behaviour
    {
        [field: NonSerialized] public string lastPlayed { get; private set; }

        /// <summary>
        /// Nothing is played: the name is recorded and logged and true is returned even for a clip
        /// Unity could not find.
        /// </summary>
        public bool Play(string animation)
        {
            lastPlayed = animation;
            Debug.Log("[animation] " + name + ": " + animation);
            return true;
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startSize = 1;
        [field: NonSerialized] public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Sprite : Object
    {
        public static Sprite Create(string name)
        {
            return new Sprite { name = name };
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect = 16f / 9f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
        };
        static string filePath = "playerprefs.prefs";
        static Store store;

        public static string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                store = null;
            }
        }

        static Store Values
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(filePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(filePath), options) : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            return Values.floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ints.ContainsKey(key) || Values.floats.ContainsKey(key) || Values.strings.ContainsKey(key);
        }

        /// <summary>
        /// Each Set writes the whole file at once, while Unity keeps changes in memory until Save
        /// or quitting.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Remove(key);
            Values.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            Values.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Values.strings[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(filePath, JsonSerializer.Serialize(Values, options));
        }

        static void Remove(string key)
        {
            Values.ints.Remove(key);
            Values.floats.Remove(key);
            Values.strings.Remove(key);
        }
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        /// <summary>
        /// Settable and defaulting to Android here; in Unity it is read-only and reports the
        /// platform the game runs on.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string LastOpenedURL { get; set; }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Only records and prints the address; no browser or handler is opened.
        /// </summary>
        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Console.WriteLine("[url] " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message == null ? "Null" : message.ToString());
        }

        /// <summary>
        /// Draws nothing here, unlike Unity, which shows the line in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip)
        {
            this.tooltip = tooltip;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
