// Stand-in for the Unity engine: Object, GameObject, Component, MonoBehaviour, coroutines and the frame loop (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            Object o = other as Object;
            return (object)o != null && this == o;
        }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        // Instantiate: only prefabs obtained from Resources can be copied; their builder makes the copy.
        public static Object Instantiate(Object original) { return Clone(original, null, false, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, true, position, rotation); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity); }

        static Object Clone(Object original, Transform parent, bool worldStays, bool place, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject prefab = comp != null ? comp.gameObject : original as GameObject;
            // Only prefabs loaded through Resources can be copied here, and anything else,
            // including an object already in the scene, throws; Unity's Instantiate copies any
            // object.
            if (prefab == null || prefab.prefabBuilder == null)
                throw new NotSupportedException("Instantiate: only prefabs loaded from Resources can be copied (" + original.name + ")");
            GameObject go;
            Engine.building++;
            // The copy is rebuilt by the registered builder. Changes made at run time to the
            // loaded prefab or its components are not carried over, whereas Unity copies the
            // original's current state.
            try { go = prefab.prefabBuilder(); }
            finally { Engine.building--; }
            go.name = prefab.name + "(Clone)";
            Transform t = go.transform;
            if (parent != null)
            {
                t.SetParentNoRefresh(parent, worldStays);
                if (place) { t.position = position; t.rotation = rotation; }
            }
            else
            {
                if (place) { t.position = position; t.rotation = rotation; }
                go.inScene = true;
                Engine.roots.Add(go);
            }
            Engine.Refresh(go);
            // Returns the first component of the original's type on the copy. When the prefab
            // holds several components of that type, this can differ from Unity, which returns the
            // copy of the exact component passed in.
            if (comp != null) return go.GetComponent(comp.GetType());
            return go;
        }

        // Destroyed at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.pendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool inScene;
        internal Func<GameObject> prefabBuilder;
        Transform _transform;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object gets a RectTransform here, whereas in Unity a plain GameObject gets a
            // Transform.
            _transform = new RectTransform();
            _transform.gameObject = this;
            this.components.Add(_transform);
            if (Engine.building == 0) { inScene = true; Engine.roots.Add(this); }
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue) return false;
                Transform p = _transform.parentValue;
                return (object)p == null ? inScene : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.Refresh(this);
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType)) return _transform;
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null) Engine.behaviours.Add(b);
            Engine.RefreshComponent(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in _transform.children.ToArray())
            {
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }
        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents(type));
            foreach (Transform child in _transform.children.ToArray()) child.gameObject.CollectInChildren(type, includeInactive, list);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren(typeof(T), false).Cast<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        // Calls methodName (private too) on every component of this object that has it.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                MethodInfo m = Engine.FindMessage(c.GetType(), methodName, value != null);
                // A component without the method is skipped silently, whereas Unity's default
                // SendMessage logs an error when no component receives the message.
                if (m == null) continue;
                Engine.Call(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
            }
        }
    }

    public class Component : Object
    {
        GameObject _gameObject;
        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool awoken, isOn, started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!destroyed) Engine.RefreshComponent(this);
            }
        }
        public bool isActiveAndEnabled { get { return isOn; } }

        // Engine-side hooks for the engine's own behaviours (Animator); scripts use messages instead.
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineAdvance(float dt) { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, this)) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.coroutines.ToArray()) if (ReferenceEquals(co.owner, this)) co.Stop();
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal int lastStepFrame;
        internal double waitUntil = double.NegativeInfinity;
        internal Coroutine waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Stop()
        {
            done = true;
            Engine.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // The Unity player's side: the frame loop, input from the host, the scene's roots.
    public static class Engine
    {
        internal static int building;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> messageCache = new Dictionary<(Type, string, bool), MethodInfo>();

        public static IReadOnlyList<GameObject> RootObjects { get { return roots.Where(g => !g.destroyed).ToList(); } }

        public static void Reset()
        {
            foreach (GameObject g in roots.ToArray()) DestroyNow(g);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            building = 0;
            Resources.Clear();
            Time.ResetState();
            Input.ResetState();
            Application.quitRequested = false;
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// One frame here runs Start, Update, coroutines and engine behaviours only. Unlike Unity's
        /// frame loop, it never sends FixedUpdate or LateUpdate.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();

            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.destroyed || !b.isOn || b.started) continue;
                b.started = true;
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb == null) continue;
                MethodInfo m = FindMessage(b.GetType(), "Start", false);
                if (m == null) continue;
                object r = Call(b, m, null);
                if (r is IEnumerator e && b.isOn) mb.StartCoroutine(e);
            }

            // A behaviour enabled during this pass has its first Update in the next frame.
            foreach (Behaviour b in behaviours.Where(b => b.isOn).ToArray())
            {
                if (b.destroyed || !b.isOn || !b.started || !(b is MonoBehaviour)) continue;
                MethodInfo m = FindMessage(b.GetType(), "Update", false);
                if (m != null) Call(b, m, null);
            }

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.lastStepFrame == Time.frameCount) continue;
                if (co.owner.destroyed) { co.Stop(); continue; }
                if (co.waitingOn != null)
                {
                    if (!co.waitingOn.done) continue;
                    co.waitingOn = null;
                }
                if (Time.timeD + 1e-6 < co.waitUntil) continue;
                Step(co);
            }

            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b.isOn) b.EngineAdvance(Time.deltaTime);

            foreach (Object obj in pendingDestroy.ToArray()) DestroyNow(obj);
            pendingDestroy.Clear();

            Input.EndFrame();
        }

        // The player quitting: OnApplicationQuit to every active behaviour.
        public static void Quit()
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b.isOn) Message(b, "OnApplicationQuit");
        }

        public static void SetMouse(float x, float y) { Input.mousePosition = new Vector3(x, y, 0f); }
        public static void SetMouseButton(int button, bool held) { Input.SetButton(button, held); }
        public static void PressKey(KeyCode key) { Input.PressKey(key); }
        public static void RaiseSceneLoaded() { UnityEngine.SceneManagement.SceneManager.RaiseLoaded(); }

        // Runs a coroutine up to its next yield and records what it waits for.
        internal static void Step(Coroutine co)
        {
            co.lastStepFrame = Time.frameCount;
            co.waitUntil = double.NegativeInfinity;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); more = false; }
            if (co.done) return;
            if (!more) { co.Stop(); return; }
            object y = co.routine.Current;
            if (y is WaitForSeconds w) co.waitUntil = Time.timeD + w.seconds;
            else if (y is Coroutine c) co.waitingOn = c;
            else if (y is IEnumerator e)
            {
                Coroutine inner = co.owner.StartCoroutine(e);
                co.waitingOn = inner;
            }
        }

        internal static MethodInfo FindMessage(Type type, string name, bool allowOneParam)
        {
            var key = (type, name, allowOneParam);
            if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && found == null) found = m;
                    if (n == 1 && allowOneParam) { found = m; break; }
                }
                if (found != null) break;
            }
            messageCache[key] = found;
            return found;
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
            return null;
        }

        static void Message(Behaviour b, string name)
        {
            if (!(b is MonoBehaviour)) return;
            MethodInfo m = FindMessage(b.GetType(), name, false);
            if (m != null) Call(b, m, null);
        }

        // Brings every behaviour of go and its children in line with activeInHierarchy and enabled:
        // Awake once, OnEnable / OnDisable on changes, coroutines stopped on deactivation.
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray()) RefreshComponent(c);
            if (!go.activeInHierarchy)
                foreach (Coroutine co in coroutines.ToArray())
                    if (ReferenceEquals(co.owner.gameObject, go)) co.Stop();
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void RefreshComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.destroyed) return;
            GameObject go = b.gameObject;
            if (!b.awoken && go.activeInHierarchy)
            {
                b.awoken = true;
                Message(b, "Awake");
            }
            bool on = !b.destroyed && b.enabled && go.activeInHierarchy;
            if (on && !b.isOn)
            {
                b.isOn = true;
                b.EngineEnable();
                Message(b, "OnEnable");
            }
            else if (!on && b.isOn)
            {
                b.isOn = false;
                b.EngineDisable();
                Message(b, "OnDisable");
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                DisableTree(go);
                DestroyTree(go);
                Transform p = go.transform.parentValue;
                if ((object)p != null) p.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Transform) { DestroyNow(((Transform)obj).gameObject); }
            else if (obj is Component c)
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.isOn) { b.isOn = false; b.EngineDisable(); Message(b, "OnDisable"); }
                if (b != null && b.awoken) Message(b, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (b != null) behaviours.Remove(b);
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
            else obj.destroyed = true;
        }

        static void DisableTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && b.isOn) { b.isOn = false; b.EngineDisable(); Message(b, "OnDisable"); }
            foreach (Transform child in go.transform.children.ToArray()) DisableTree(child.gameObject);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && b.awoken) Message(b, "OnDestroy");
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is Behaviour b) behaviours.Remove(b);
            }
            foreach (Coroutine co in coroutines.ToArray()) if (ReferenceEquals(co.owner.gameObject, go)) co.Stop();
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
        }
    }
}
