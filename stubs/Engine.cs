// Stand-in for the Unity engine (not Unity itself): the engine loop, script lifecycle, coroutines, Instantiate/Destroy and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Only these six messages reach scripts in this stub, whereas Unity also sends LateUpdate,
    /// FixedUpdate and others. A script that relies on those never gets them here.
    /// </summary>
    internal enum Callback { Awake, OnEnable, Start, Update, OnDisable, OnDestroy }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double waitUntil;
        internal bool done;
        internal List<Coroutine> waiters;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    // Stand-in only: drives frames, scene loads and object lifetimes for the host program.
    public static class EngineLoop
    {
        /// <summary>
        /// Each Frame advances time by a fixed 1/60 s, scaled by timeScale, whereas Unity's
        /// deltaTime is the real time the frame took.
        /// </summary>
        const float FrameTime = 1f / 60f;

        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static string pendingScene;
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static List<Component> buildList;
        static int frame;

        public static IEnumerable<GameObject> AllObjects => objects.ToArray();

        // Runs build with Awake held back, then awakens what it made in creation order.
        public static void Build(Action build)
        {
            if (buildList != null) { build(); return; }
            buildList = new List<Component>();
            try { build(); }
            finally
            {
                List<Component> built = buildList;
                buildList = null;
                foreach (Component c in built) c.buildPending = false;
                foreach (Component c in built) Activate(c);
                ProcessDestroys();
            }
        }

        public static void Frame()
        {
            frame++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.now += Time.deltaTime;
            Time.unscaledNow += FrameTime;

            foreach (Component c in components.ToArray())
                if (!c.started && c.enabledState && !c.destroyed) { c.started = true; Call(c, Callback.Start); }
            foreach (Component c in components.ToArray())
                if (c.started && c.enabledState && !c.destroyed) Call(c, Callback.Update);
            StepCoroutines();
            ProcessEndOfFrame();
            Input.EndFrame();
        }

        public static void ProcessEndOfFrame()
        {
            ProcessDestroys();
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            LoadSceneNow(name);
        }

        public static void Reset()
        {
            buildList = null;
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform._parent == null) DestroyNow(go);
            objects.Clear();
            components.Clear();
            colliders.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            pendingScene = null;
            frame = 0;
            Time.Reset();
            Input.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
            SceneManager.active = "";
            SceneManager.ClearLoaded();
            EventSystem.current = null;
            Application.quitRequested = false;
            if (Scenes == null) Scenes = new Dictionary<string, Action>(); else Scenes.Clear();
        }

        static void LoadSceneNow(string name)
        {
            if (Scenes == null || !Scenes.TryGetValue(name, out Action builder) || builder == null)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it is not registered");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform._parent == null && !go.persistent) DestroyNow(go);
            SceneManager.active = name;
            Build(builder);
            SceneManager.RaiseLoaded(new Scene { name = name });
        }

        // ---- components and lifecycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: cannot add " + type);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in rc.types)
                    if (req != null && !req.IsAbstract && !go.components.Exists(c => req.IsInstanceOfType(c)))
                        AddComponent(go, req);
            Component comp = CreateComponent(go, type);
            if (buildList != null) { comp.buildPending = true; buildList.Add(comp); }
            else Activate(comp);
            return comp;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var comp = (Component)Activator.CreateInstance(type, true);
            comp.owner = go;
            go.components.Add(comp);
            components.Add(comp);
            if (comp is Collider2D col) colliders.Add(col);
            FillSerializedFields(comp);
            return comp;
        }

        // Null serialized fields of array, List, UnityEvent, string or plain [Serializable] class type get empty values.
        internal static void FillSerializedFields(object target)
        {
            for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                    object value = EmptyValue(f.FieldType);
                    if (value != null) f.SetValue(target, value);
                }
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static object EmptyValue(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsAbstract || t.IsValueType) return null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return Activator.CreateInstance(t, true);
            bool plain = t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            return plain ? Activator.CreateInstance(t, true) : null;
        }

        // Awake once, then OnEnable, when the component is active in hierarchy (and not held back by a build).
        internal static void Activate(Component c)
        {
            if (c.destroyed || c.buildPending || !c.owner.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, Callback.Awake);
                if (c.destroyed || !c.owner.activeInHierarchy) return;
            }
            if (c.enabledState || !c.IsEnabled) return;
            c.enabledState = true;
            Call(c, Callback.OnEnable);
        }

        internal static void Deactivate(Component c)
        {
            if (!c.enabledState) return;
            c.enabledState = false;
            Call(c, Callback.OnDisable);
        }

        internal static void HierarchyChanged(GameObject go, bool was)
        {
            if (go.activeInHierarchy == was) return;
            if (was) DeactivateTree(go); else ActivateTree(go);
        }

        static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Activate(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) ActivateTree(child.gameObject);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Deactivate(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.children.ToArray()) DeactivateTree(child.gameObject);
        }

        // Runs a callback; a script's exception is logged so the loop goes on, as in Unity.
        internal static void Call(object target, Callback cb)
        {
            try
            {
                if (target is Component c) c.Hook(cb); else CallScript(target, cb);
            }
            catch (Exception e) { LogException(e); }
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { LogException(e); }
        }

        static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogError(e.GetType().Name + ": " + e.Message);
        }

        static readonly Dictionary<Type, MethodInfo[]> scriptMethods = new Dictionary<Type, MethodInfo[]>();
        static readonly string[] callbackNames = Enum.GetNames(typeof(Callback));

        internal static void CallScript(object target, Callback cb)
        {
            Type type = target.GetType();
            if (!scriptMethods.TryGetValue(type, out MethodInfo[] methods))
            {
                methods = new MethodInfo[callbackNames.Length];
                for (int i = 0; i < methods.Length; i++) methods[i] = FindScriptMethod(type, callbackNames[i]);
                scriptMethods[type] = methods;
            }
            MethodInfo m = methods[(int)cb];
            if (m == null) return;
            object result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
        }

        static MethodInfo FindScriptMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        // ---- Destroy ----

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
            if (obj is GameObject || obj is Component) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }
            else obj.destroyed = true;
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                    if (o is GameObject go) DestroyNow(go); else DestroyComponentNow((Component)o);
            }
        }

        static void DestroyNow(GameObject root)
        {
            if (root.destroyed) return;
            var all = new List<GameObject>();
            Collect(root, all);
            foreach (GameObject go in all)
                foreach (Component c in go.components.ToArray())
                {
                    Deactivate(c);
                    if (c is MonoBehaviour mb) StopCoroutines(mb);
                }
            foreach (GameObject go in all)
                foreach (Component c in go.components.ToArray())
                    if (c.awoken && !c.destroyed) Call(c, Callback.OnDestroy);
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            root.transform._parent?.children.Remove(root.transform);
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
            colliders.RemoveAll(c => c.destroyed);
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, all);
        }

        static void DestroyComponentNow(Component c)
        {
            if (c.destroyed) return;
            Deactivate(c);
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (c.awoken) Call(c, Callback.OnDestroy);
            c.destroyed = true;
            c.owner.components.Remove(c);
            components.Remove(c);
            if (c is Collider2D col) colliders.Remove(col);
        }

        // ---- Instantiate ----

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new NotSupportedException("Instantiate supports GameObjects and components only.");
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component src, Component dst)>();
            GameObject clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            if (parent != null)
            {
                clone.transform._parent = parent;
                parent.children.Add(clone.transform);
            }
            else clone.transform.localPosition = source.transform.position;
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map);
            foreach (var (_, dst) in pairs)
            {
                if (buildList != null) { dst.buildPending = true; buildList.Add(dst); }
                else Activate(dst);
            }
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag };
            go.activeFlag = src.activeFlag;
            go.transform.localPosition = src.transform.localPosition;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component copy = CreateComponent(go, c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map, pairs);
                cc.transform._parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        // Script types copy their serialized fields; stand-in types copy all their own state.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool standIn = t.Assembly == typeof(Component).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!standIn && !(IsSerialized(f) && IsSerializableType(f.FieldType))) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t);
        }

        // References into the copied hierarchy point at the copies; events are fresh; lists and arrays are new containers.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                // A cloned UnityEvent comes out empty in this stub, so persistent listeners on the
                // original are lost, whereas Unity's Instantiate copies them.
                case UnityEventBase e: return Activator.CreateInstance(e.GetType(), true);
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Remap(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) copy.Add(Remap(item, map));
                    return copy;
                // A plain [Serializable] class value is shared by the original and the clone in
                // this stub, whereas Unity's Instantiate gives the clone its own copy.
                default: return value;
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null) Stop(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (ReferenceEquals(co.owner, owner)) Stop(co);
        }

        static void Stop(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        // Runs the coroutine up to its next yield; finished nested coroutines resume their waiters at once.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); Stop(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    Stop(co);
                    if (co.waiters != null)
                        foreach (Coroutine w in co.waiters.ToArray())
                            if (!w.done && ReferenceEquals(w.wait, co)) { w.wait = null; Advance(w); }
                    return;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine inner)
                {
                    if (inner.done) continue;
                    (inner.waiters ??= new List<Coroutine>()).Add(co);
                    co.wait = inner;
                    return;
                }
                co.wait = y;
                co.waitFrame = frame;
                co.waitUntil = y is WaitForSeconds ws ? Time.now + ws.seconds
                    : y is WaitForSecondsRealtime wr ? Time.unscaledNow + wr.seconds : 0;
                return;
            }
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Stop(co); continue; }
                if (co.wait is Coroutine || co.waitFrame >= frame) continue;
                if (co.wait is WaitForSeconds && Time.now + 1e-5 < co.waitUntil) continue;
                if (co.wait is WaitForSecondsRealtime && Time.unscaledNow + 1e-5 < co.waitUntil) continue;
                Advance(co);
            }
        }
    }
}
