// Plain stand-in for Unity's UnityEngine scene objects (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour and the inspector attributes), written from what the game's scripts call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class HideInInspector : System.Attribute { }

    public class RequireComponent : System.Attribute
    {
        /// <summary>
        /// The type is ignored: unlike Unity, adding a component that carries this attribute does
        /// not add the required component.
        /// </summary>
        public RequireComponent(System.Type type) { }
    }

    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original) where T : Object
        {
            // Works only on GameObjects: any other original passes null to Copy and throws,
            // whereas Unity clones the component's whole object.
            return (GameObject.Copy(original as GameObject, null)) as T;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject go = GameObject.Copy(original as GameObject, null);
            go.transform.position = position;
            go.transform.rotation = rotation;
            return go as T;
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Accepts any string, unlike Unity, which throws when a tag is not defined.
        /// </summary>
        public string tag   = "Untagged";
        public int layer;
        public Transform transform;
        internal List<Component> components = new List<Component>();
        bool active         = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only sets the flag; unlike Unity, no OnEnable or OnDisable message is sent.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        /// <summary>
        /// Unlike Unity, which sends Awake inside AddComponent on an active object, the new
        /// behaviour is first woken on the next Engine.Step.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
            {
                if (c is T) return c as T;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>
        /// Deep copy of the object, its components and children; behaviours are not yet woken.
        /// </summary>
        internal static GameObject Copy(GameObject source, Transform parent)
        {
            GameObject go   = new GameObject(source.name);
            go.tag          = source.tag;
            go.layer        = source.layer;
            go.active       = source.active;
            go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;

            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component copy = c.Copy();
                    go.Add(copy);
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Copy(child.gameObject, go.transform);
            }
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform  { get { return gameObject.transform; } }
        public string tag           { get { return gameObject.tag; } }

        public bool CompareTag(string t) { return gameObject.tag == t; }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        /// <summary>
        /// A shallow field copy: references to objects inside the source keep pointing there,
        /// whereas Unity's Instantiate redirects them to the copy's own objects.
        /// </summary>
        internal virtual Component Copy() { return (Component)MemberwiseClone(); }
    }

    /// <summary>
    /// Keeps its pose relative to its parent, so children follow it.
    /// </summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children   = new List<Transform>();
        internal Vector3 localPosition;
        public Quaternion localRotation     = Quaternion.identity;

        public Transform parent     { get { return parentTransform; } }
        public int childCount       { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : parent.rotation.inverse * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : parent.rotation.inverse * value; }
        }

        public Vector3 forward  { get { return rotation * Vector3.forward; } }
        public Vector3 up       { get { return rotation * Vector3.up; } }

        /// <summary>
        /// Keeps the world pose.
        /// </summary>
        public void SetParent(Transform p)
        {
            Vector3 pos     = position;
            Quaternion rot  = rotation;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            position        = pos;
            rotation        = rot;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override Component Copy()
        {
            MonoBehaviour copy  = (MonoBehaviour)base.Copy();
            copy.awoken         = false;
            copy.started        = false;
            return copy;
        }

        /// <summary>
        /// Runs the routine to its first yield, then the loop moves it on once a step.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Engine.coroutines.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(this, routine));
            }
        }
    }
}
