// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform and the coroutine yield instructions). The lifecycle
// calls and the frames are the PlayerLoop's, in PlayerLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return Alive(a) == Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object obj ? this == obj : o == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj) => PlayerLoop.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => PlayerLoop.Destroy(obj, t);

        public static T Instantiate<T>(T original) where T : Object => PlayerLoop.Instantiate(original, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation is ignored, unlike Unity, which gives the clone that rotation.
            return PlayerLoop.Instantiate(original, position);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return PlayerLoop.SceneObjects().SelectMany(go => go.components).OfType<T>().FirstOrDefault();
        }
    }

    public enum PrimitiveType { Cube }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        // A prefab's hierarchy is outside the scene until it is instantiated.
        internal bool prefab;

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is accepted, unlike Unity, which throws for a tag not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.go = this;
            this.components.Add(transform);
            PlayerLoop.objects.Add(this);
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(type);
            }
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool inScene => !destroyed && !Root().prefab;

        GameObject Root() => transform.parent == null ? this : transform.parent.gameObject.Root();

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool wasActive = activeInHierarchy;
            if (!value && wasActive) PlayerLoop.Deactivated(this);
            active = value;
            if (value && activeInHierarchy) PlayerLoop.Activated(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            PlayerLoop.Added(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            return PlayerLoop.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.Matches(path, path.Length - 1));
        }

        bool Matches(string[] path, int i)
        {
            if (name != path[i]) return false;
            if (i == 0) return true;
            return transform.parent != null && transform.parent.gameObject.Matches(path, i - 1);
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return PlayerLoop.SceneObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Only a MeshRenderer is added; Unity's primitive also gets a mesh filter and a
            // collider.
            GameObject go = new GameObject(type.ToString(), typeof(MeshRenderer));
            go.GetComponent<MeshRenderer>().materials = new[] { new Material { name = "Default-Material" } };
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so changing it calls nothing, whereas Unity's enabled property triggers
        /// OnEnable and OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal int frame = -1;
        internal float until;
        internal bool endOfFrame;
        internal bool done;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { routine = routine };
            coroutines.Add(c);
            PlayerLoop.Step(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = PlayerLoop.Message(GetType(), methodName);
            return StartCoroutine((IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value }));
        }

        internal void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
        }
    }

    public class Transform : Component
    {
        Vector3 local, scale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => local; set => local = value; }
        public Vector3 localScale { get => scale; set => scale = value; }
        // Rotation is kept as it is set and not applied to children.
        public Vector3 eulerAngles { get; set; }

        public Vector3 lossyScale => parentTransform == null ? scale : Vector3.Scale(parentTransform.lossyScale, scale);

        public Vector3 position
        {
            get => parentTransform == null ? local : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, local);
            set
            {
                if (parentTransform == null) { local = value; return; }
                Vector3 s = parentTransform.lossyScale, d = value - parentTransform.position;
                local = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Matches a direct child's name only; Unity's Find also follows a slash-separated path
        /// down the hierarchy.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        public Transform FindChild(string name) => Find(name);

        internal void CopyFrom(Transform other)
        {
            local = other.local;
            scale = other.scale;
            eulerAngles = other.eulerAngles;
            if (this is RectTransform rect) rect.sizeDelta = ((RectTransform)other).sizeDelta;
        }

        // Joins a clone's child to its parent, its local values kept as they are.
        internal void Attach(Transform parent)
        {
            parentTransform = parent;
            parent.children.Add(this);
        }

        internal void Detach()
        {
            parentTransform?.children.Remove(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
