// Stand-in for the Unity engine (not Unity itself): objects, hierarchy, behaviours and their messages,
// coroutines and Invoke, in plain code. Host (Host.cs) runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static void Destroy(Object o) { if (o != null) Host.pendingDestroy.Add(o); }
        public static void DestroyImmediate(Object o) { if (o != null) Host.DestroyNow(o); }
        /// <summary>
        /// In this stub, a call on a child marks its root as kept, unlike Unity, which only keeps
        /// root objects and warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { var go = o as GameObject ?? (o as Component)?.gameObject; if (go != null) go.transform.root.gameObject.keep = true; }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = Instantiate(original);
            var t = copy as GameObject != null ? ((GameObject)(Object)copy).transform : ((Component)(Object)copy).transform;
            // The rotation argument is ignored here, unlike Unity, which applies it to the copy.
            t.position = position;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal bool activeSelfFlag = true, keep;
        internal List<Component> components = new List<Component>();
        public Transform transform { get; internal set; }
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every new object gets a RectTransform in this stub, unlike Unity, which gives a
            // plain Transform outside UI. Casts to RectTransform succeed only here.
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            Host.roots.Add(this);
        }
        internal GameObject(string name, bool bare) { this.name = name; }

        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            Host.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Host.Register(c);
            return c;
        }
        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Split('/');
                foreach (var r in Host.roots.ToList())
                    if (r.name == parts[0] && r.activeInHierarchy && r.transform.Find(string.Join("/", parts.Skip(1))) is Transform t && t.gameObject.activeInHierarchy) return t.gameObject;
                return null;
            }
            foreach (var r in Host.roots.ToList())
            {
                var found = FindIn(r.transform, name);
                if (found != null) return found;
            }
            return null;
        }
        static GameObject FindIn(Transform t, string name)
        {
            if (!t.gameObject.activeSelfFlag || t.gameObject.destroyed) return null;
            if (t.gameObject.name == name) return t.gameObject;
            foreach (var c in t.children.ToList()) { var f = FindIn(c, name); if (f != null) return f; }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual void Cloned(Dictionary<Object, Object> map) { }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Quaternion rotation { get => new Quaternion { eulerAngles = eulerAngles }; set => eulerAngles = value.eulerAngles; }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 s = _parent.lossyScale, d = value - _parent.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this); else Host.roots.Remove(gameObject);
            _parent = p;
            if (p != null) p.children.Add(this); else if (!gameObject.destroyed) Host.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            Host.ActivationChanged(gameObject, was);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.gameObject.destroyed);
                if (t == null) return null;
            }
            return t;
        }

        public void Rotate(float x, float y, float z) => eulerAngles = eulerAngles + new Vector3(x, y, z);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 offsetMin, offsetMax;
        /// <summary>
        /// Here rect has its corner at zero and the size of sizeDelta, unlike Unity, where it sits
        /// around the pivot and its size also depends on the anchors.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject.activeInHierarchy && awoken) Host.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
        internal bool awoken, started;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Host.coroutines.Add(co);
            co.Step();
            return co;
        }
        public void Invoke(string method, float delay) => Host.invokes.Add(new Host.Invocation { owner = this, method = method, due = Time.time + delay });
        public void CancelInvoke() => Host.invokes.RemoveAll(i => i.owner == this);
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class AsyncOperation : YieldInstruction
    {
        internal System.Threading.Tasks.Task task;
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal int resumeFrame;
        internal object waitingOn;
        internal bool done;

        internal bool Ready()
        {
            if (waitingOn is Coroutine c) return c.done;
            // This blocks until the task ends, unlike Unity, which keeps running frames while the
            // operation loads.
            if (waitingOn is AsyncOperation op) { op.task?.Wait(); return true; }
            if (waitingOn is WWW w) { w.task.Wait(); return true; }
            return Time.frameCount >= resumeFrame && Time.time >= resumeAt - 1e-4f;
        }

        internal void Step()
        {
            waitingOn = null;
            while (stack.Count > 0)
            {
                if (owner == null || !owner.gameObject.activeInHierarchy) { done = true; return; }
                var top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                resumeFrame = Time.frameCount + 1;
                resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0;
                waitingOn = y is Coroutine || y is AsyncOperation || y is WWW ? y : null;
                return;
            }
            done = true;
        }
    }

    /// <summary>Copies a prefab's hierarchy with its components, pointing fields inside the tree at the copies.</summary>
    static class Cloner
    {
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original)
        {
            var go = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = Copy(go.transform, null, map);
            foreach (var pair in map.ToList())
                if (pair.Value is Component c) { Remap(c, map); c.Cloned(map); }
            Host.roots.Add(copy.gameObject);
            copy.position = go.transform.position;
            copy.localScale = go.transform.lossyScale;
            foreach (var pair in map.ToList()) if (pair.Value is Component c && c is not Transform) Host.Register(c);
            return map[original];
        }

        static Transform Copy(Transform t, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the original name, unlike Unity, which appends "(Clone)".
            var go = new GameObject(t.gameObject.name, true) { tag = t.gameObject.tag, activeSelfFlag = t.gameObject.activeSelfFlag };
            map[t.gameObject] = go;
            foreach (var c in t.gameObject.components.Where(c => !c.destroyed))
            {
                var cc = (Component)memberwise.Invoke(c, null);
                cc.gameObject = go;
                if (cc is Behaviour b) { b.awoken = false; b.started = false; }
                go.components.Add(cc);
                map[c] = cc;
            }
            var nt = (Transform)map[t];
            go.transform = nt;
            nt.children = new List<Transform>();
            nt._parent = parent;
            parent?.children.Add(nt);
            foreach (var child in t.children) Copy(child, nt, map);
            return nt;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "<gameObject>k__BackingField" || f.Name == "_parent" || f.Name == "children") continue;
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out var m)) f.SetValue(c, m);
                }
        }
    }
}
