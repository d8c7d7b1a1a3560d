// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component): not the engine, only
// the members the game's scripts call, doing their plain work on the objects of the scene kept by Engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the scene in Engine.objects, with Transform links for the hierarchy; some members act
    /// more simply than Unity's, as noted where they differ.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        // Copies the object with its children and components, as a new object of the scene.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = original.Copy(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(GameObject obj, float t = 0f)
        {
            // With no delay the object leaves the scene during this call, unlike Unity, which
            // destroys at the end of the current frame.
            if (t > 0f) Engine.doomed.Add(new KeyValuePair<GameObject, double>(obj, Engine.time + t));
            else obj.Remove();
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }

        // As in Unity, a destroyed object equals null and is false.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object o)
        {
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal bool kept;
        bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found) return found;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }

        /// <summary>
        /// Inactive children are searched too, unlike Unity's GetComponentInChildren, which by
        /// default returns only components on active objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.children.Count; i++)
            {
                found = transform.children[i].gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            if (found == null && transform.parent != null) found = transform.parent.gameObject.GetComponentInParent<T>();
            return found;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.Call(methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.Find(go => go.name == name && go.activeInHierarchy);
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject go = new GameObject(parent != null ? name : name + "(Clone)");
            go.tag = tag;
            go.active = active;
            go.components.Clear();
            foreach (Component c in components)
            {
                Component copy = c.Copy();
                copy.gameObject = go;
                go.components.Add(copy);
            }
            go.transform = go.GetComponent<Transform>();
            go.transform.children = new List<Transform>();
            go.transform.parent = parent;
            foreach (Transform child in transform.children) child.gameObject.Copy(go.transform);
            return go;
        }

        // Takes the object and its children out of the scene, destroyed or kept aside as a prefab.
        internal void Remove(bool destroy = true)
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.Remove(destroy);
            destroyed = destroy;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

        internal virtual Component Copy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal List<Transform> children = new List<Transform>();
        Transform parentT;

        // Translation only: a child stands at its parent's position plus its local position.
        public Vector3 position
        {
            get { return parentT == null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT == null ? value : value - parentT.position; }
        }

        public Transform parent
        {
            get { return parentT; }
            // Only the link changes, so localPosition stays and the world position moves with the
            // new parent; Unity keeps the world position by default.
            set
            {
                if (parentT != null) parentT.children.Remove(this);
                parentT = value;
                if (value != null) value.children.Add(this);
            }
        }
    }

    /// <summary>
    /// Derives from Component here, not from Transform as in Unity.
    /// </summary>
    public class RectTransform : Component
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }
}
