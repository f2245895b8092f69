// Stand-in for Unity's services, assets and plain components: log, prefs, files, JSON (handed on
// to Newtonsoft.Json), web requests, sound (printed, as the sound device's stand-in), colliders,
// UI and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    /// <summary>
    /// Kept in memory.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key) { return values.TryGetValue(key, out int value) ? value : 0; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
    }

    public static class Application
    {
        /// <summary>
        /// A folder that exists; the host may set it.</summary>
        public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "persistentDataPath")).FullName;
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint) { return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None); }

        /// <summary>
        /// Lists and arrays are replaced; fields that the text lacks are kept.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        }
    }

    /// <summary>
    /// Starts an HTTP GET at once; as in the engine, it is not done before the next frame.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task<string> request;
        readonly float started = Time.time;

        public WWW(string url) { request = client.GetStringAsync(url, cancel.Token); }

        /// <summary>
        /// Cancels the request if it still runs.</summary>
        public void Dispose() { cancel.Cancel(); cancel.Dispose(); }

        public bool isDone { get { return Time.time > started && request.IsCompleted; } }
        public string error { get { return request.IsCompleted && !request.IsCompletedSuccessfully ? request.Exception?.GetBaseException().Message ?? "canceled" : null; } }
        public string text { get { return request.Result; } }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class Texture : Object { }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }
        public override string ToString() { return string.Join(" ", bools.Select(b => b.Key + "=" + b.Value)); }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume;

        public void Play() { Console.WriteLine("play " + clip.name); }
        public void Stop() { Console.WriteLine("stop " + clip.name); }
    }

    public class SpriteRenderer : Component
    {
        public Color color;
    }

    public class Collider2D : Component { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size;

        /// <summary>
        /// The world box: offset and size scaled by the object's world scale; z is ignored.</summary>
        (float x, float y, float w, float h) Box()
        {
            Vector3 scale = transform.lossyScale, p = transform.position;
            return (p.x + offset.x * scale.x, p.y + offset.y * scale.y, Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y));
        }

        /// <summary>
        /// Touching edges do not overlap.</summary>
        internal bool Overlaps(BoxCollider2D other)
        {
            var (a, b) = (Box(), other.Box());
            return Math.Abs(a.x - b.x) < (a.w + b.w) / 2 && Math.Abs(a.y - b.y) < (a.h + b.h) / 2;
        }

        internal bool Holds(Vector3 point)
        {
            var a = Box();
            return Math.Abs(point.x - a.x) <= a.w / 2 && Math.Abs(point.y - a.y) <= a.h / 2;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }

    public class ContextMenuAttribute : Attribute
    {
        public ContextMenuAttribute(string itemName) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class RawImage : Component
    {
        public Texture texture;
    }
}
