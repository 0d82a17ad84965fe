// Stand-in for the Unity engine (not Unity itself): Object, GameObject, Component, Transform, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => EngineLoop.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => EngineLoop.Instantiate(original, parent);
        public static void Destroy(Object obj) => EngineLoop.Destroy(obj);

        // Marks the root of the target's hierarchy as surviving scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            Transform t = go.transform;
            while (t._parent != null) t = t._parent;
            t.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            foreach (Component c in EngineLoop.components)
                if (c is T t && !c.destroyed && (includeInactive || c.gameObject.activeInHierarchy)) return t;
            return null;
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var list = new List<T>();
            foreach (Component c in EngineLoop.components)
                if (c is T t && !c.destroyed && (includeInactive || c.gameObject.activeInHierarchy)) list.Add(t);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        internal bool activeFlag = true;

        public Transform transform { get; }
        /// <summary>
        /// In this stub the setter accepts any string, whereas Unity throws for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            EngineLoop.objects.Add(this);
            transform = (Transform)EngineLoop.CreateComponent(this, typeof(Transform));
        }

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy =>
            !destroyed && activeFlag && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            EngineLoop.HierarchyChanged(this, was);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => EngineLoop.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        // Self first, then children depth-first; inactive objects are skipped unless asked for.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t._parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// An undefined tag just gives null in this stub, whereas Unity throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in EngineLoop.objects)
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// Only an exact name match is found in this stub, whereas Unity's Find also accepts a path
        /// such as Parent/Child.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken, started, enabledState, buildPending;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }

        public bool CompareTag(string tag) => owner.CompareTag(tag);
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        internal virtual bool IsEnabled => true;
        // Engine callbacks; MonoBehaviour dispatches them to script methods, built-ins override.
        internal virtual void Hook(Callback cb) { }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _local;

        internal Transform() { }

        public Vector3 localPosition { get => _local; set => _local = value; }
        public Vector3 position
        {
            // In this stub a position is only the sum of the local offsets up the chain, whereas
            // Unity also applies the parents' rotation and scale.
            get => _parent == null ? _local : _parent.position + _local;
            set => _local = _parent == null ? value : value - _parent.position;
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent)) return;
            if (parent != null && parent.IsChildOf(this)) { Debug.LogError("Cannot parent a transform under its own child"); return; }
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays) position = world;
            EngineLoop.HierarchyChanged(gameObject, was);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t._parent)
                if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        // Enumerates a snapshot, so children may be destroyed or moved while iterating.
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        // Setting it calls OnEnable/OnDisable when the object is active.
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (value) EngineLoop.Activate(this); else EngineLoop.Deactivate(this);
            }
        }

        internal override bool IsEnabled => _enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutine(routine);
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);

        internal override void Hook(Callback cb) => EngineLoop.CallScript(this, cb);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            EngineLoop.FillSerializedFields(so);
            EngineLoop.CallScript(so, Callback.Awake);
            EngineLoop.CallScript(so, Callback.OnEnable);
            return so;
        }
    }
}
