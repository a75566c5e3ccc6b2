// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform). Headless: it keeps the hierarchy, copies objects on
// Instantiate and drives the lifecycle through Engine; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override string ToString() { return name; }

        /// <summary>A GameObject is copied with its whole hierarchy; an asset such as a Material is copied alone.</summary>
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            // This marks the root of any object passed in. Unity accepts only root objects, or
            // components on them, and logs a warning for anything else.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        internal virtual Object CopyAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            copy.name = name + "(Clone)";
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        bool active = true;
        Transform tr;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            tr = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(tr);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform))
                    AddComponent(t);
        }

        public Transform transform { get { return tr; } }

        /// <summary>The first active object with this name, as in Unity (the host and tests look objects up with it).</summary>
        public static GameObject Find(string name)
        {
            // Names must match whole; unlike Unity's GameObject.Find, a path with '/' separators
            // is not understood.
            return Engine.objects.Find(go => go.name == name && go.activeInHierarchy);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && active && (tr.parentTransform == null || tr.parentTransform.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && !c.destroyed)
                    return found;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        /// <summary>This object first, then its descendants depth first in child order.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (Component c in go.components)
                if (c is T t)
                    found.Add(t);
            foreach (Transform child in go.tr.children)
                Collect(child.gameObject, includeInactive, found);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        /// <summary>A component's name is its GameObject's name, so setting it renames the object.</summary>
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableSent;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>
        /// This is internal here, whereas Unity exposes lossyScale publicly; the same holds for
        /// TransformPoint and InverseTransformPoint below.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public int childCount { get { return children.Count; } }

        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRot * Vector3.Scale(localScl, p) + localPos;
            return parentTransform == null ? v : parentTransform.TransformPoint(v);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = (parentTransform == null ? p : parentTransform.InverseTransformPoint(p)) - localPos;
            v = Quaternion.Inverse(localRot) * v;
            return new Vector3(Divide(v.x, localScl.x), Divide(v.y, localScl.y), Divide(v.z, localScl.z));
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        /// <summary>Keeps the world position, rotation and scale, like Unity's one-argument form.</summary>
        public void SetParent(Transform newParent)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scl = lossyScale;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            position = pos;
            rotation = rot;
            Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
            localScl = new Vector3(Divide(scl.x, ps.x), Divide(scl.y, ps.y), Divide(scl.z, ps.z));
            Engine.ActiveChanged(gameObject, was);
        }

        /// <summary>
        /// Only direct children are searched, by exact name. Unity's Transform.Find also accepts a
        /// '/'-separated path to reach deeper descendants.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (Transform child in children)
                if (child.name == n)
                    return child;
            return null;
        }

        public Transform FindChild(string n) { return Find(n); }

        public Transform GetChild(int index) { return children[index]; }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f)
                rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// This is a plain stored value, tied neither to localPosition nor to anchors. In Unity it
        /// is derived from the position relative to the anchors, and setting it moves the
        /// transform.
        /// </summary>
        public Vector2 anchoredPosition { get; set; }
    }
}
