// Stand-in for Unity's player loop, input, time, cameras and scene loading: the host calls
// Engine.Frame for each frame and registers the scene builders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// The builders of the scenes, by name; the host registers them.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>
        /// The objects without a parent, in the order of the hierarchy.</summary>
        public static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static string sceneToLoad;
        static HashSet<(BoxCollider2D, BoxCollider2D)> pairs = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        static bool building;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static List<GameObject> Active()
        {
            return roots.ToList().SelectMany(r => r.Walk()).Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
        }

        static List<Component> ActiveComponents() { return Active().SelectMany(g => g.components).ToList(); }

        public static void Frame()
        {
            // Game time advances a fixed 1/60 second per frame whatever the real delay, unlike
            // Unity, where Time.time follows elapsed time.
            Time.time += 1f / 60;
            Input.Step();
            List<Component> starting;
            while ((starting = ActiveComponents().Where(c => c.awoken && !c.started).ToList()).Count > 0)
            {
                foreach (Component c in starting)
                {
                    c.started = true;
                    Call(c, "Start", null);
                }
            }
            Triggers();
            Camera camera = Camera.main;
            if (camera != null)
            {
                Vector3 mouse = camera.ScreenToWorldPoint(Input.mousePosition);
                // Every box containing the pointer receives OnMouseOver, unlike Unity, which sends
                // it only to the nearest collider under the mouse.
                foreach (BoxCollider2D box in ActiveComponents().OfType<BoxCollider2D>().Where(b => b.Holds(mouse)).ToList())
                    Notify(box.gameObject, "OnMouseOver", null);
            }
            // Only Update runs each frame; LateUpdate and FixedUpdate are never called here,
            // unlike Unity.
            foreach (Component c in ActiveComponents())
                if (c.started && c && c.gameObject.activeInHierarchy) Call(c, "Update", null);
            foreach (var due in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                if (due.owner) Call(due.owner, due.method, null);
            }
            foreach (var co in coroutines.ToList())
            {
                bool more = false;
                try { more = co.owner && co.routine.MoveNext(); }
                catch (Exception e) { Console.WriteLine(e); }
                if (!more) coroutines.Remove(co);
            }
            foreach (GameObject g in doomed.ToList()) Kill(g);
            doomed.Clear();
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                foreach (Transform root in roots.ToList())
                    if (!root.gameObject.keep) Kill(root.gameObject);
                building = true;
                try { scenes[scene](); }
                finally { building = false; }
                Wake();
            }
        }

        /// <summary>
        /// A fresh world, for tests: every object goes at once; prefs, input, time, Invokes and
        /// coroutines are cleared.</summary>
        public static void FreshWorld()
        {
            foreach (Transform root in roots.ToList()) Kill(root.gameObject);
            doomed.Clear();
            coroutines.Clear();
            invokes.Clear();
            pairs.Clear();
            sceneToLoad = null;
            PlayerPrefs.DeleteAll();
            Time.time = 0;
            Input.mousePosition = new Vector3(0, 0, 0);
            Input.mouseButton = false;
            Input.Step();
        }

        /// <summary>
        /// Awake, once, for every component that is active in the hierarchy; held back while a
        /// scene is being built.</summary>
        internal static void Wake()
        {
            if (building) return;
            foreach (GameObject g in Active())
            {
                foreach (Component c in g.components.ToList())
                {
                    if (!c.awoken && g.activeInHierarchy)
                    {
                        c.awoken = true;
                        Call(c, "Awake", null);
                    }
                }
            }
        }

        /// <summary>
        /// Calls the method of that name on every component of the active objects, and says so
        /// where none has it.</summary>
        internal static void Send(IEnumerable<GameObject> targets, string method, object value)
        {
            if (!Notify(targets, method, value)) Console.WriteLine("SendMessage " + method + " has no receiver!");
        }

        static bool Notify(GameObject target, string method, object value) { return Notify(new[] { target }, method, value); }

        static bool Notify(IEnumerable<GameObject> targets, string method, object value)
        {
            bool received = false;
            foreach (GameObject g in targets.Where(g => g.activeInHierarchy).ToList())
                foreach (Component c in g.components.ToList()) received |= Call(c, method, value);
            return received;
        }

        static bool Call(Component c, string method, object value)
        {
            var key = (c.GetType(), method);
            if (!methods.TryGetValue(key, out MethodInfo info))
            {
                for (Type t = key.Item1; info == null && t != null; t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                methods[key] = info;
            }
            if (info == null) return false;
            try { info.Invoke(c, info.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (Exception e) { Console.WriteLine(e.InnerException ?? e); }
            return true;
        }

        /// <summary>
        /// Sends OnTriggerExit2D for the pairs of boxes that no longer overlap, then
        /// OnTriggerEnter2D for new ones. A pair whose box is gone or inactive is dropped silently.</summary>
        static void Triggers()
        {
            var boxes = ActiveComponents().OfType<BoxCollider2D>().ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            // Any two overlapping active boxes count as touching, with no Rigidbody2D or isTrigger
            // needed, unlike Unity, which reports a trigger pair only when a Rigidbody2D is
            // present and one of the colliders is a trigger.
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if (boxes[i].Overlaps(boxes[j])) now.Add(pairs.Contains((boxes[j], boxes[i])) ? (boxes[j], boxes[i]) : (boxes[i], boxes[j]));
            foreach (var (a, b) in pairs.Where(p => !now.Contains(p)).ToList())
            {
                if (a && b && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                {
                    Notify(a.gameObject, "OnTriggerExit2D", b);
                    Notify(b.gameObject, "OnTriggerExit2D", a);
                }
            }
            foreach (var (a, b) in now.Where(p => !pairs.Contains(p)).ToList())
            {
                Notify(a.gameObject, "OnTriggerEnter2D", b);
                Notify(b.gameObject, "OnTriggerEnter2D", a);
            }
            pairs = now;
        }

        static void Kill(GameObject g)
        {
            if (g.destroyed) return;
            Transform t = g.transform;
            (t.parent == null ? roots : t.parent.children).Remove(t);
            foreach (Transform part in t.Walk())
            {
                foreach (Component c in part.gameObject.components)
                {
                    // OnDestroy is called on every component, even one that never woke, unlike
                    // Unity, which calls it only for objects that were once active.
                    Call(c, "OnDestroy", null);
                    c.destroyed = true;
                }
                part.destroyed = part.gameObject.destroyed = true;
            }
        }

        /// <summary>
        /// Copies the hierarchy with its components' public and [SerializeField] fields; a
        /// reference into the copied hierarchy points to the copy, any other stays.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original.transform, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                // Instances of plain serializable classes held in fields, such as each Sound in an
                // array, are shared with the original rather than copied as Unity does.
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
            }
            Wake();
            return copy;
        }

        static GameObject CopyTree(Transform from, Transform parent, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.gameObject.name) { tag = from.gameObject.tag, activeSelf = from.gameObject.activeSelf };
            to.transform.SetParent(parent, false);
            to.transform.localPosition = from.localPosition;
            to.transform.localScale = from.localScale;
            to.transform.localEulerAngles = from.localEulerAngles;
            to.transform.rotation = from.rotation;
            map[from.gameObject] = to;
            map[from] = to.transform;
            foreach (Component c in from.gameObject.components)
            {
                var added = (Component)Activator.CreateInstance(c.GetType());
                added.gameObject = to;
                to.components.Add(added);
                map[c] = added;
            }
            foreach (Transform child in from.children) CopyTree(child, to.transform, map);
            return to;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object copy)) return copy;
            if (value is Array array)
            {
                var copied = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) copied.SetValue(Remap(array.GetValue(i), map), i);
                return copied;
            }
            return value;
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }

    /// <summary>
    /// The host sets mousePosition and whether the left button is held.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButton;
        public static bool multiTouchEnabled;
        static bool held, down, up;

        internal static void Step()
        {
            down = mouseButton && !held;
            up = !mouseButton && held;
            held = mouseButton;
        }

        /// <summary>
        /// The button name is ignored and every name reports the single mouse button, unlike
        /// Unity's named input buttons.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return down; }
        public static bool GetButtonUp(string buttonName) { return up; }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Returns the first active Camera whatever its tag, unlike Unity, which looks for the
        /// MainCamera tag.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        /// <summary>
        /// One screen pixel is one world unit.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return new Vector3(position.x, position.y, transform.position.z + position.z); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Runs at the end of the frame.</summary>
        public static void LoadScene(string sceneName) { Engine.sceneToLoad = sceneName; }
    }
}
