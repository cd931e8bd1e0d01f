// Stand-in for the Unity engine's object model (a plain host, no rendering or physics): objects,
// components, the hierarchy, cloning and destroying. The frame loop is in EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Objects, components and the transform hierarchy for EngineHost, with destroyed objects
    /// comparing equal to null, as in Unity. Transforms carry position and rotation but no scale.
    /// Changing active or enabled state sends no OnEnable or OnDisable, unlike Unity.
    /// </summary>
    public class Object
    {
        string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be cloned here. In Unity, instantiating a component copies its
            // whole object and returns the copied component, but this cast fails for one.
            return (T)(Object)GameObject.clone((GameObject)(Object)original);
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                // A destroyed component is only marked here and stays in its object's list, so
                // GetComponent still returns it (comparing equal to null), whereas Unity removes
                // it.
                EngineHost.destroyLater(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity applies this only to a root object and warns otherwise; here the root of the
            // given object is kept instead.
            go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.liveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool keptOnLoad;
        bool active = true;

        public Transform transform { get; private set; }

        // Joins the loaded scene. A RectTransform among the types makes a UI object.
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineHost.objects.Add(this);
            foreach (Type t in componentTypes.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(t);
            }
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || destroyed) return false;
                Transform parent = transform.parent;
                return parent == null ? !isPrefab : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                EngineHost.awake(mb);
            }
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        // The object first, then its children depth-first; only active objects.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            collect(this, found);
            return found.ToArray();
        }

        static void collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children)
            {
                collect(child.gameObject, found);
            }
        }

        public static GameObject Find(string name)
        {
            // Unity's GameObject.Find also accepts a path with slashes; here only an exact object
            // name matches.
            return EngineHost.liveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        // A copy of the object with its components and children, in the loaded scene. References
        // between the copied objects point at the copies, as Unity's cloning does.
        internal static GameObject clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = copy(original, null, map);
            root.name = original.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
            {
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is Object v && map.TryGetValue(v, out Object mapped))
                        {
                            f.SetValue(c, mapped);
                        }
                    }
                }
            }
            foreach (MonoBehaviour mb in map.Values.OfType<MonoBehaviour>().Where(m => m.gameObject.activeInHierarchy))
            {
                EngineHost.awake(mb);
            }
            return root;
        }

        static GameObject copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.active = original.active;
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            foreach (Component c in original.components.Skip(1))
            {
                Component cc = c.cloneComponent();
                cc.gameObject = go;
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.children)
            {
                copy(child.gameObject, go.transform, map);
            }
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

        internal virtual Component cloneComponent()
        {
            // Unity copies serialized fields and deep-copies their lists and arrays, but
            // MemberwiseClone copies every field shallowly, so a list held by a component is
            // shared with its copy.
            Component copy = (Component)MemberwiseClone();
            if (copy is MonoBehaviour mb)
            {
                mb.started = false;
                mb.awoken = false;
            }
            return copy;
        }

        // What the component shows on the screen, for EngineHost.screenText; null when nothing.
        internal virtual string describe() { return null; }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal bool awoken;

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.startCoroutine(this, routine); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        // A direct child by name, active or not.
        public Transform Find(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void LookAt(Vector3 target)
        {
            if (target != position)
            {
                rotation = Quaternion.LookRotation(target - position);
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        internal override Component cloneComponent() { throw new InvalidOperationException("transforms are copied with their object"); }
    }

    public class RectTransform : Transform
    {
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
    }
}
