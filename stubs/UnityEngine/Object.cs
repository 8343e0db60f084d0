// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// RectTransform. Objects live in a registry; Destroy is deferred to the end of the frame; Instantiate
// copies the hierarchy and the serialized fields of each component; lifecycle methods are found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None = 0 }

    public class Object
    {
        static int s_nextId;
        internal static readonly List<Object> s_all = new List<Object>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, double due)> s_pendingDestroy = new List<(Object, double)>();
        internal int e_id;
        internal bool e_destroyed;
        internal string e_name = "";

        public Object() { Register(); }

        void Register()
        {
            e_id = -(++s_nextId);
            s_all.Add(this);
            if (this is MonoBehaviour mb) s_behaviours.Add(mb);
        }

        public string name
        {
            get => this is Component c && c.e_gameObject is not null ? c.e_gameObject.e_name : e_name;
            set { if (this is Component c && c.e_gameObject is not null) c.e_gameObject.e_name = value ?? ""; else e_name = value ?? ""; }
        }
        public override int GetHashCode() => e_id;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && e_destroyed;
        public override string ToString() => e_destroyed ? "null" : name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => o is null || o.e_destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);

        // ---- destroy
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            s_pendingDestroy.Add((obj, Time.timeAsDouble + t));
        }

        internal static void ProcessDestroys()
        {
            bool any = false;
            while (true)
            {
                double now = Time.timeAsDouble + 1e-6;
                var due = s_pendingDestroy.FindAll(p => p.due <= now);
                if (due.Count == 0) break;
                s_pendingDestroy.RemoveAll(p => p.due <= now);
                foreach (var p in due) { if (!p.obj.e_destroyed) { DestroyNow(p.obj); any = true; } }
            }
            if (any)
            {
                s_all.RemoveAll(o => o.e_destroyed);
                s_behaviours.RemoveAll(o => o.e_destroyed);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.e_destroyed) return;
            switch (obj)
            {
                case GameObject go: go.DestroyHierarchy(); break;
                case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c: c.DestroyComponent(); break;
                default: obj.e_destroyed = true; break;
            }
        }

        // ---- find
        static bool LiveInScene(Object o, bool includeInactive) => !o.e_destroyed && o switch
        {
            Component c => c.e_gameObject is not null && (includeInactive || c.e_gameObject.activeInHierarchy),
            GameObject g => includeInactive || g.activeInHierarchy,
            _ => true,
        };
        static T[] Find<T>(Type type, bool includeInactive, bool firstOnly) where T : class
        {
            var list = new List<T>();
            foreach (var o in s_all.ToArray())
                if (type.IsInstanceOfType(o) && LiveInScene(o, includeInactive)) { list.Add((T)(object)o); if (firstOnly) break; }
            return list.ToArray();
        }
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => Find<T>(typeof(T), false, false);
        public static T FindFirstObjectByType<T>() where T : Object { var a = Find<T>(typeof(T), false, true); return a.Length > 0 ? a[0] : null; }
        internal static Object[] FindAll(Type type) => Find<Object>(type, true, false);

        // ---- instantiate
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, (position, rotation));

        internal virtual Object CloneObject()
        {
            var o = (Object)MemberwiseClone();
            o.Register();
            return o;
        }

        static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.e_gameObject;
            if (srcGo is null)
            {
                var copy = original.CloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(GameObject src, GameObject dst)>();
            GameObject root = CloneObjects(srcGo, null, map, pairs);
            root.e_name = srcGo.e_name + "(Clone)";
            // components first (so references can be remapped), then their fields
            foreach (var (src, dst) in pairs)
                foreach (var c in src.m_components)
                {
                    if (c is Transform) continue;
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    dst.Attach(n);
                    if (c is Behaviour b) ((Behaviour)n).e_enabled = b.e_enabled;
                    map[c] = n;
                }
            foreach (var (src, dst) in pairs)
                foreach (var c in src.m_components)
                    if (!(c is Transform)) CopyFields(c, map[c], map, 0);
            Transform rt = root.m_transform, st = srcGo.m_transform;
            if (parent is not null) rt.Link(parent);
            if (pose.HasValue) rt.SetPositionAndRotation(pose.Value.pos, pose.Value.rot);
            else if (parent is null || worldStays) rt.SetPositionAndRotation(st.position, st.rotation);
            root.RefreshActive();
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(GameObject, GameObject)> pairs)
        {
            var dst = new GameObject(src.e_name, src.m_transform is RectTransform, false)
            { m_activeSelf = src.m_activeSelf, layer = src.layer };
            Transform s = src.m_transform, d = dst.m_transform;
            d.m_localPosition = s.m_localPosition; d.m_localRotation = s.m_localRotation; d.m_localScale = s.m_localScale;
            if (s is RectTransform sr && d is RectTransform dr)
            { dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta; dr.anchoredPosition = sr.anchoredPosition; }
            if (parent is not null) d.Link(parent);
            map[src] = dst; map[s] = d;
            pairs.Add((src, dst));
            foreach (var child in s.m_children) CloneObjects(child.e_gameObject, d, map, pairs);
            return dst;
        }

        // Unity's serialization rules: public fields, not [NonSerialized], static, const or readonly. The engine's own components keep their state in plain fields: all copied.
#pragma warning disable SYSLIB0050 // NotSerialized / Serializable are the markers the engine's serializer reads
        static readonly object NotCopied = new object();
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    // A non-public field is always skipped here, whereas Unity's Instantiate also
                    // copies private fields marked SerializeField.
                    if (!engine && (f.IsNotSerialized || !f.IsPublic)) continue;
                    object v = CopyValue(f.GetValue(src), map, depth);
                    if (!ReferenceEquals(v, NotCopied)) f.SetValue(dst, v);
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null on the copy, whereas Unity's serializer gives a null field
            // of a custom serializable class type a fresh instance.
            if (v is null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var c) ? c : uo;
            Type t = v.GetType();
            if (v is string || t.IsValueType) return v;
            if (depth >= 10) return null;
            if (t.IsArray)
            {
                if (t.GetArrayRank() != 1) return NotCopied;
                var a = (Array)v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map, depth + 1);
                    if (ReferenceEquals(e, NotCopied)) return NotCopied;
                    na.SetValue(e, i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e = CopyValue(item, map, depth + 1);
                    if (ReferenceEquals(e, NotCopied)) return NotCopied;
                    nl.Add(e);
                }
                return nl;
            }
            // The copy keeps the runtime type of the value, whereas Unity serializes such a field
            // by its declared type, so a derived-class instance comes back as the base class there
            // unless SerializeReference is used.
            if ((t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object n;
                try { n = Activator.CreateInstance(t, true); } catch { n = RuntimeHelpers.GetUninitializedObject(t); }
                CopyFields(v, n, map, depth + 1);
                return n;
            }
            return NotCopied;
        }
#pragma warning restore SYSLIB0050
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_live; // last known activeInHierarchy, for Awake

        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0, true)
        {
            foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool live)
        {
            this.name = name;
            m_transform = rect ? new RectTransform() : new Transform();
            Attach(m_transform);
            m_transform.e_awoken = true;
            m_live = live;
        }

        public Transform transform => m_transform;
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent is null || m_transform.m_parent.e_gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            RefreshActive();
        }

        // Runs Awake where activeInHierarchy became true, parent before children.
        internal void RefreshActive()
        {
            if (e_destroyed) return;
            bool now = activeInHierarchy;
            if (now == m_live) return;
            m_live = now;
            if (now) foreach (var c in m_components.ToArray()) c.Activate();
            foreach (var child in m_transform.m_children.ToArray()) child.e_gameObject.RefreshActive();
        }

        internal void Attach(Component c) { c.e_gameObject = this; m_components.Add(c); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_transform;
            if (componentType == typeof(RectTransform)) return m_transform as RectTransform ?? ReplaceTransform();
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (m_live) c.Activate();
            return c;
        }

        RectTransform ReplaceTransform()
        {
            Transform old = m_transform;
            var rt = new RectTransform { m_localPosition = old.m_localPosition, m_localRotation = old.m_localRotation, m_localScale = old.m_localScale, e_awoken = true };
            rt.e_gameObject = this;
            rt.m_parent = old.m_parent;
            if (old.m_parent is not null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            rt.m_children.AddRange(old.m_children);
            foreach (var ch in rt.m_children) ch.m_parent = rt;
            m_components[m_components.IndexOf(old)] = rt;
            m_transform = rt;
            old.e_destroyed = true;
            return rt;
        }

        // ---- component queries (classes and interfaces)
        internal void Collect(Type type, int dir, bool includeInactive, List<Component> into, bool first)
        {
            if (dir >= 0) CollectDown(this, type, includeInactive, into, first, dir > 0);
            else for (Transform t = m_transform; t is not null; t = t.m_parent)
                {
                    var g = t.e_gameObject;
                    if (!includeInactive && !g.activeInHierarchy) continue;
                    foreach (var c in g.m_components) if (!c.e_destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (first) return; }
                }
        }
        static bool CollectDown(GameObject g, Type type, bool includeInactive, List<Component> into, bool first, bool recurse)
        {
            if (recurse && !includeInactive && !g.activeInHierarchy) return false;
            foreach (var c in g.m_components) if (!c.e_destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (first) return true; }
            if (recurse) foreach (var ch in g.m_transform.m_children) if (CollectDown(ch.e_gameObject, type, includeInactive, into, first, true)) return true;
            return false;
        }
        static T One<T>(List<Component> l) => l.Count > 0 ? (T)(object)l[0] : default;
        static T[] All<T>(List<Component> l) { var a = new T[l.Count]; for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i]; return a; }
        List<Component> Q(Type t, int dir, bool inc, bool first) { var l = new List<Component>(); Collect(t, dir, inc, l, first); return l; }

        public T GetComponent<T>() => One<T>(Q(typeof(T), 0, true, true));
        public T GetComponentInChildren<T>(bool includeInactive = false) => One<T>(Q(typeof(T), 1, includeInactive, true));
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => One<Component>(Q(type, 1, includeInactive, true));
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => All<T>(Q(typeof(T), 1, includeInactive, false));
        public T GetComponentInParent<T>(bool includeInactive = false) => One<T>(Q(typeof(T), -1, includeInactive, true));

        internal void DestroyHierarchy()
        {
            var all = new List<GameObject>();
            void Walk(GameObject g) { all.Add(g); foreach (var ch in g.m_transform.m_children) Walk(ch.e_gameObject); }
            Walk(this);
            foreach (var g in all)
                foreach (var c in g.m_components.ToArray()) if (c is MonoBehaviour mb) mb.RunDestroyCallbacks();
            m_transform.Unlink();
            foreach (var g in all)
            {
                foreach (var c in g.m_components) { c.e_destroyed = true; if (c is MonoBehaviour mb) MonoBehaviour.CancelAll(mb); }
                g.e_destroyed = true;
                g.m_live = false;
            }
        }
    }

    public class Component : Object
    {
        internal GameObject e_gameObject;
        internal bool e_awoken;

        public GameObject gameObject => e_gameObject;
        public Transform transform => e_gameObject?.m_transform;

        internal virtual void Activate() => e_awoken = true;
        internal virtual void DestroyComponent()
        {
            e_gameObject?.m_components.Remove(this);
            e_destroyed = true;
        }

        public T GetComponent<T>() => e_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => e_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => e_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => e_gameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool e_enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool e_started;

        /// <summary>
        /// Only Awake runs when a behaviour goes live. This stub never calls OnEnable or OnDisable,
        /// which Unity calls whenever a behaviour or its GameObject is enabled or disabled.
        /// </summary>
        internal override void Activate()
        {
            if (!e_awoken) { e_awoken = true; EngineLoop.Call(this, "Awake"); }
        }
        internal void RunDestroyCallbacks()
        {
            if (e_awoken) EngineLoop.Call(this, "OnDestroy");
        }
        internal override void DestroyComponent()
        {
            RunDestroyCallbacks();
            CancelAll(this);
            base.DestroyComponent();
        }

        // ---- Invoke on game time
        internal sealed class Timer { public MonoBehaviour target; public string method; public double due, repeat; public long seq; public bool dead; }
        static readonly List<Timer> s_timers = new List<Timer>();
        static long s_seq;

        public void Invoke(string methodName, float time) => s_timers.Add(new Timer { target = this, method = methodName, due = Time.timeAsDouble + time, seq = ++s_seq });
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 1e-5f) { Debug.LogError("Invoke repeat rate has to be larger than 0.00001F"); return; }
            s_timers.Add(new Timer { target = this, method = methodName, due = Time.timeAsDouble + time, repeat = repeatRate, seq = ++s_seq });
        }
        public void CancelInvoke(string methodName) => Cancel(t => ReferenceEquals(t.target, this) && t.method == methodName);
        public bool IsInvoking(string methodName) => s_timers.Exists(t => !t.dead && ReferenceEquals(t.target, this) && t.method == methodName);
        static void Cancel(Predicate<Timer> p) { foreach (var t in s_timers) if (p(t)) t.dead = true; s_timers.RemoveAll(t => t.dead); }
        internal static void CancelAll(MonoBehaviour mb) => Cancel(t => ReferenceEquals(t.target, mb));

        // Each due timer fires once per frame, earliest first.
        internal static void RunTimers()
        {
            double now = Time.timeAsDouble + 1e-6;
            var due = s_timers.FindAll(t => t.due <= now);
            due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
            foreach (var t in due)
            {
                if (t.dead) continue;
                if (t.repeat > 0) t.due += t.repeat; else { t.dead = true; s_timers.Remove(t); }
                if (t.target.e_destroyed) { t.dead = true; s_timers.Remove(t); continue; }
                MethodInfo m = EngineLoop.FindMethod(t.target.GetType(), t.method);
                if (m == null) Debug.LogError($"Trying to Invoke method: {t.target.GetType().Name}.{t.method} couldn't be called.");
                else EngineLoop.Invoke(t.target, m);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = Quaternion.Normalize(value); }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 position
        {
            get => m_parent is null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = Quaternion.Normalize(m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value);
        }
        public Vector3 lossyScale => m_parent is null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

        static Vector3 Div(Vector3 v, Vector3 s) => new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
        public Vector3 TransformPoint(Vector3 position)
        {
            var p = m_localRotation * Vector3.Scale(m_localScale, position) + m_localPosition;
            return m_parent is null ? p : m_parent.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = m_parent is null ? position : m_parent.InverseTransformPoint(position);
            return Div(Quaternion.Inverse(m_localRotation) * (p - m_localPosition), m_localScale);
        }
        public Vector3 InverseTransformVector(Vector3 vector)
        {
            var v = m_parent is null ? vector : m_parent.InverseTransformVector(vector);
            return Div(Quaternion.Inverse(m_localRotation) * v, m_localScale);
        }
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        // ---- hierarchy
        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public bool IsChildOf(Transform parent) { for (var t = this; t is not null; t = t.m_parent) if (t == parent) return true; return false; }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            Unlink();
            if (p is not null) Link(p);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                m_localScale = p is null ? scale : Div(scale, p.lossyScale);
            }
            e_gameObject.RefreshActive();
        }
        internal void Link(Transform p) { m_parent = p; p.m_children.Add(this); }
        internal void Unlink() { m_parent?.m_children.Remove(this); m_parent = null; }

        // Direct children by name; "a/b" walks a path.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.m_children) if (c.name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get; set; }
    }
}
