// Stand-in for UnityEngine's object model: objects, game objects, components, transforms, behaviours and coroutines (Unity is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed_;

        public string name { get; set; }

        // A destroyed object counts as null.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed_;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// This is a plain reference comparison, so a destroyed object does not equal null here,
        /// while Unity's Equals treats a destroyed object as equal to null, as its == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        // Takes effect at once: the object compares equal to null from here on.
        public static void Destroy(Object obj)
        {
            // Unity defers destruction to the end of the frame, so there the object stays non-null
            // until then. A Transform is skipped silently here, while Unity logs an error.
            if (!obj) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Transform) return;
            else if (obj is Component c)
            {
                c.Release();
                c.gameObject_?.components_.Remove(c);
            }
            else obj.destroyed_ = true;
        }

        // Clones a game object with its components and children (given a component, clones its
        // game object and returns the matching component). Assets such as meshes and materials are
        // shared, not copied.
        public static T Instantiate<T>(T original) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject_;
            if (source == null)
            {
                // This is a shallow copy that shares whatever the object's fields refer to, while
                // Unity makes a full copy of an asset such as a material.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, null, map);
            clone.name = source.name + "(Clone)";
            var behaviours = new List<MonoBehaviour>();
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    var to = (Component)pair.Value;
                    CopyFields(from, to, map);
                    to.OnCloned();
                    if (to is MonoBehaviour mb) behaviours.Add(mb);
                }
            }
            foreach (MonoBehaviour mb in behaviours) mb.Attached();
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.active_ = source.active_;
            clone.layer = source.layer;
            clone.transform.CopyLocal(source.transform, parent);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component c in source.components_)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject_ = clone;
                clone.components_.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children_)
            {
                CloneTree(child.gameObject_, clone.transform, map);
            }
            return clone;
        }

        // Components copy all their state. References into the cloned hierarchy are pointed at
        // the clones.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Every field is copied, private unserialized ones too, while Unity copies only
            // serialized fields. Lists and arrays are shared between original and clone, and the
            // objects inside them are not pointed at the clones.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour)) continue;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    f.SetValue(to, value);
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components_ = new List<Component>();
        internal bool active_ = true;
        readonly Transform transform_;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform_ = new Transform { gameObject_ = this };
            components_.Add(transform_);
            Player.objects_.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => transform_;

        public int layer { get; set; }

        public bool activeSelf => active_;

        internal bool activeInHierarchy => active_ && (transform_.parent_ == null || transform_.parent_.gameObject_.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active_ == value) return;
            bool before = activeInHierarchy;
            active_ = value;
            if (before != activeInHierarchy) ActiveChanged(value);
        }

        void ActiveChanged(bool nowActive)
        {
            foreach (Component c in components_.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb) continue;
                if (nowActive) mb.Activate();
                else mb.Deactivate();
            }
            foreach (Transform child in transform_.children_.ToArray())
            {
                if (child.gameObject_.active_) child.gameObject_.ActiveChanged(nowActive);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject_ = this;
            components_.Add(c);
            if (c is MonoBehaviour mb) mb.Attached();
            return c;
        }

        // First component assignable to T, else null.
        public T GetComponent<T>()
        {
            foreach (Component c in components_)
            {
                if (c is T found && !c.destroyed_) return found;
            }
            return default(T);
        }

        // This object's components, then its children's, depth first in child order.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            Collect(result, includeInactive);
            return result.ToArray();
        }

        void Collect<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in components_)
            {
                if (c is T found && !c.destroyed_) result.Add(found);
            }
            foreach (Transform child in transform_.children_)
            {
                child.gameObject_.Collect(result, includeInactive);
            }
        }

        // A live, active object with this name, else null.
        public static GameObject Find(string name)
        {
            // Matches the whole name only, while Unity also accepts a path such as Parent/Child.
            foreach (GameObject go in Player.objects_)
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        internal void DestroyNow()
        {
            if (destroyed_) return;
            foreach (Transform child in transform_.children_.ToArray()) child.gameObject_.DestroyNow();
            foreach (Component c in components_.ToArray()) c.Release();
            transform_.parent_?.children_.Remove(transform_);
            transform_.parent_ = null;
            destroyed_ = true;
            Player.objects_.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject gameObject_;

        public GameObject gameObject => gameObject_;

        public Transform transform => gameObject_?.transform;

        public T GetComponent<T>() => gameObject_ != null ? gameObject_.GetComponent<T>() : default(T);

        internal virtual void Release() { destroyed_ = true; }

        // Called on a component made by Instantiate after its fields were copied.
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        bool enabled_ = true;

        public bool enabled
        {
            get => enabled_;
            set
            {
                if (enabled_ == value) return;
                enabled_ = value;
                EnabledChanged();
            }
        }

        internal virtual void EnabledChanged() { }
    }

    // Messages (Awake, OnEnable, Start, Update, OnGUI, OnDisable, OnDestroy) are found by name,
    // whatever their accessibility, and sent as section 4.2 of unity.md describes; the frame pump
    // is UnityEngine.StandIn.Player.
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken_;
        internal bool started_;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even on an inactive game object, while Unity logs an error and
            // does not start it.
            var co = new Coroutine(this, routine);
            Player.coroutines_.Add(co);
            co.Resume();
            return co;
        }

        internal bool running => !destroyed_ && enabled && gameObject_ != null && gameObject_.activeInHierarchy;

        // Added to a game object (new, AddComponent or Instantiate).
        internal void Attached()
        {
            Player.behaviours_.Add(this);
            if (gameObject_.activeInHierarchy) Activate();
        }

        internal void Activate()
        {
            if (!awoken_)
            {
                awoken_ = true;
                Send("Awake");
            }
            if (enabled) Send("OnEnable");
        }

        internal void Deactivate()
        {
            if (awoken_ && enabled) Send("OnDisable");
        }

        internal override void EnabledChanged()
        {
            if (!awoken_ || gameObject_ == null || !gameObject_.activeInHierarchy) return;
            Send(enabled ? "OnEnable" : "OnDisable");
        }

        internal override void Release()
        {
            if (destroyed_) return;
            if (awoken_)
            {
                if (running) Send("OnDisable");
                Send("OnDestroy");
            }
            destroyed_ = true;
            Player.behaviours_.Remove(this);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages_ = new Dictionary<(Type, string), MethodInfo>();

        internal void Send(string message)
        {
            MethodInfo m = FindMessage(GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                // The exception reaches whatever caused the message, such as AddComponent,
                // SetActive or the frame pump, while Unity logs an exception from a message and
                // carries on.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static MethodInfo FindMessage(Type type, string message)
        {
            if (messages_.TryGetValue((type, message), out MethodInfo m)) return m;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
            }
            messages_[(type, message)] = m;
            return m;
        }
    }

    // Handle of a running coroutine. Yielding null (or any other value) waits a frame; yielding
    // an IEnumerator runs it as a nested coroutine; yielding a Coroutine or an AsyncOperation
    // waits until it is finished.
    public sealed class Coroutine
    {
        readonly MonoBehaviour owner_;
        readonly Stack<IEnumerator> stack_ = new Stack<IEnumerator>();
        object waitFor_;
        internal bool done_;
        internal int frame_;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            owner_ = owner;
            stack_.Push(routine);
        }

        internal bool alive => !done_ && owner_;

        internal bool ready =>
            waitFor_ is AsyncOperation op ? op.isDone :
            waitFor_ is Coroutine co ? co.done_ :
            true;

        // Runs until the next yield.
        internal void Resume()
        {
            frame_ = Player.FrameCount;
            waitFor_ = null;
            try
            {
                while (stack_.Count > 0)
                {
                    IEnumerator top = stack_.Peek();
                    if (!top.MoveNext())
                    {
                        stack_.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        stack_.Push(nested);
                        continue;
                    }
                    waitFor_ = top.Current;
                    return;
                }
                done_ = true;
            }
            catch
            {
                done_ = true;
                throw;
            }
        }
    }

    // Local position, rotation and scale under an optional parent; position and rotation read and
    // write world values. Enumerates its direct children.
    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal readonly List<Transform> children_ = new List<Transform>();
        Vector3 localPosition_;
        Quaternion localRotation_ = Quaternion.identity_;
        Vector3 localScale_ = new Vector3(1f, 1f, 1f);

        public Vector3 position
        {
            get => parent_ == null ? localPosition_ : parent_.TransformPoint(localPosition_);
            set => localPosition_ = parent_ == null ? value : parent_.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent_ == null ? localRotation_ : Quaternion.Mul(parent_.rotation, localRotation_);
            set => localRotation_ = parent_ == null ? value.Valid : Quaternion.Mul(Quaternion.Inverse(parent_.rotation), value);
        }

        public Vector3 eulerAngles
        {
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localScale
        {
            get => localScale_;
            set => localScale_ = value;
        }

        public Transform parent
        {
            get => parent_;
            set => SetParent(value);
        }

        public int childCount => children_.Count;

        // Keeps the world position, rotation and scale.
        public void SetParent(Transform parent)
        {
            if (parent == parent_) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            parent_?.children_.Remove(this);
            parent_ = parent;
            parent?.children_.Add(this);
            localScale_ = parent == null ? scale : Divide(scale, parent.lossyScale);
            rotation = rot;
            position = pos;
        }

        // By angle degrees about the local axis.
        public void Rotate(Vector3 axis, float angle)
        {
            localRotation_ = Quaternion.Mul(localRotation_, Quaternion.AxisAngle(axis, angle));
        }

        // By angle degrees about the world axis.
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            // relativeTo is ignored and the rotation is always about the world axis. Only
            // Space.World exists here, while Unity also rotates about the local axis for
            // Space.Self.
            rotation = Quaternion.Mul(Quaternion.AxisAngle(axis, angle), rotation);
        }

        // Along the object's own axes.
        public void Translate(Vector3 translation)
        {
            position = position + Quaternion.Rotate(rotation, translation);
        }

        public IEnumerator GetEnumerator() => children_.ToArray().GetEnumerator();

        internal Vector3 lossyScale => parent_ == null ? localScale_ : Multiply(parent_.lossyScale, localScale_);

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPosition_ + Quaternion.Rotate(localRotation_, Multiply(localScale_, p));
            return parent_ == null ? q : parent_.TransformPoint(q);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parent_ != null) p = parent_.InverseTransformPoint(p);
            return Divide(Quaternion.Rotate(Quaternion.Inverse(localRotation_), p - localPosition_), localScale_);
        }

        internal void CopyLocal(Transform source, Transform parent)
        {
            localPosition_ = source.localPosition_;
            localRotation_ = source.localRotation_;
            localScale_ = source.localScale_;
            parent_ = parent;
            parent?.children_.Add(this);
        }

        static Vector3 Multiply(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
    }

    public enum Space
    {
        World,
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public static class Time
    {
        // Set by the frame pump (UnityEngine.StandIn.Player.Step).
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        // Settable by the host; read by the project's static initialisers.
        public static int width { get; set; } = 480;
        public static int height { get; set; } = 320;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        // Directory for data kept across runs (created when read, as Unity's exists); settable by
        // the host or a test.
        static string persistentDataPath_ = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UnityPlayer");
        public static string persistentDataPath
        {
            get { System.IO.Directory.CreateDirectory(persistentDataPath_); return persistentDataPath_; }
            set { persistentDataPath_ = value; }
        }
    }
}
