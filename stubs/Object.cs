// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour): plain headless objects with the messages, Instantiate and lifecycle that
// the scripts use. No renderer, no physics engine, no editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        static Object Live(Object o) { return o is null || o.destroyed ? null : o; }

        /// <summary>
        /// A destroyed object counts as null, as in Unity.</summary>
        public static implicit operator bool(Object o) { return Live(o) != null; }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(Live(a), Live(b)); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static GameObject Instantiate(GameObject original) { return Engine.Clone(original); }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.Clone(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject is destroyed; a component passed here is ignored, unlike Unity,
            // which removes that component.
            if (obj is GameObject g) Engine.doomed.Add(g);
        }

        /// <summary>
        /// A component argument throws here because of the cast, whereas Unity applies the call to
        /// the component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { ((GameObject)obj).keep = true; }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Active().SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform = new Transform();
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            Engine.roots.Add(transform);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Wake();
        }

        public T AddComponent<T>() where T : Component
        {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            components.Add(component);
            Engine.Wake();
            return component;
        }

        /// <summary>
        /// The transform is not in components, so GetComponent&lt;Transform&gt; gives null here,
        /// unlike Unity.
        /// </summary>
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        /// <summary>
        /// Inactive descendants are included, unlike Unity's default, which skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() { return transform.Walk().SelectMany(t => t.gameObject.components.OfType<T>()).ToArray(); }

        public static GameObject Find(string name) { return Engine.Active().FirstOrDefault(g => g.name == name); }

        /// <summary>
        /// An undefined tag just gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Active().Where(g => g.tag == tag).ToArray(); }

        public void SendMessage(string methodName, object value = null) { Engine.Send(new[] { this }, methodName, value); }

        /// <summary>
        /// The object, then each of its parents.</summary>
        public void SendMessageUpwards(string methodName, object value = null)
        {
            var chain = new List<GameObject>();
            for (Transform t = transform; t != null; t = t.parent) chain.Add(t.gameObject);
            Engine.Send(chain, methodName, value);
        }

        /// <summary>
        /// The object, then all of its descendants.</summary>
        public void BroadcastMessage(string methodName) { Engine.Send(transform.Walk().Select(t => t.gameObject), methodName, null); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool awoken, started;

        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
        public void SendMessageUpwards(string methodName, object value = null) { gameObject.SendMessageUpwards(methodName, value); }
        public void BroadcastMessage(string methodName) { gameObject.BroadcastMessage(methodName); }
    }

    /// <summary>
    /// World position composes the parents' positions and scales; rotations are kept, not composed.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;
        public Quaternion rotation;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        internal Vector3 lossyScale { get { return parent == null ? localScale : Scaled(new Vector3(0, 0, 0), parent.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return parent == null ? localPosition : Scaled(parent.position, parent.lossyScale, localPosition); }
            set { localPosition = parent == null ? value : Over(value - parent.position, parent.lossyScale); }
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            (this.parent == null ? Engine.roots : this.parent.children).Remove(this);
            this.parent = parent;
            (parent == null ? Engine.roots : parent.children).Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                localScale = parent == null ? worldScale : Over(worldScale, parent.lossyScale);
            }
        }

        /// <summary>
        /// This transform and all below it, in hierarchy order.</summary>
        internal List<Transform> Walk()
        {
            var all = new List<Transform> { this };
            foreach (Transform child in children) all.AddRange(child.Walk());
            return all;
        }

        /// <summary>
        /// origin + scale * v, per axis.</summary>
        static Vector3 Scaled(Vector3 origin, Vector3 scale, Vector3 v) { return new Vector3(origin.x + scale.x * v.x, origin.y + scale.y * v.y, origin.z + scale.z * v.z); }
        static Vector3 Over(Vector3 a, Vector3 b) { return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z); }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs to the first yield at once; each "yield return null" resumes in the next frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // The yielded value is ignored and every routine resumes on the next frame, so a
            // WaitForSeconds lasts one frame here, unlike Unity.
            if (routine.MoveNext()) Engine.coroutines.Add((this, routine));
        }

        public void Invoke(string methodName, float time) { Engine.invokes.Add((this, methodName, Time.time + time)); }
    }
}
