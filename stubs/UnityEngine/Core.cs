// Stand-in for the Unity engine: objects, components, behaviours and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = string.Empty;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        public static void Destroy(Object obj) => EngineHost.ScheduleDestroy(obj);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            T clone = Cloner.Clone(original);
            Cloner.TransformOf(clone).SetParent(parent, false);
            return clone;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = Cloner.Clone(original);
            Transform t = Cloner.TransformOf(clone);
            if (parent != null) t.SetParent(parent, false);
            t.position = position;
            // This sets the local rotation, so under a turned parent the result differs from
            // Unity, which treats this argument as the world rotation.
            t.localRotation = rotation;
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object
            => EngineHost.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool isActive = true;

        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        /// <summary>Pass typeof(RectTransform) among the types to make a UI object.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineHost.objects.Add(this);
            foreach (Type type in types.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        public GameObject() : this("New Game Object") { }

        public bool activeSelf => isActive;
        public bool activeInHierarchy => isActive && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        /// <summary>
        /// Only the flag changes here: OnEnable comes at the next EngineHost.Step and OnDisable is
        /// never sent. Unity calls them inside SetActive.
        /// </summary>
        public void SetActive(bool value) => isActive = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Awake is never called, and OnEnable waits for the next Step. Unity's AddComponent
            // runs both before it returns.
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) EngineHost.behaviours.Add(behaviour);
            return component;
        }

        /// <summary>Calls the named method (any visibility) on every behaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A message that no behaviour handles is dropped silently. By default, Unity's
            // SendMessage logs an error when nothing receives it.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                if (value == null) EngineHost.Call(behaviour, methodName);
                else EngineHost.Call(behaviour, methodName, value);
            }
        }

        /// <summary>
        /// By name: the first active object. By path "A/B/C": A is an active root, the rest is
        /// found as Transform.Find does.
        /// </summary>
        public static GameObject Find(string name)
        {
            int slash = name.IndexOf('/');
            if (slash < 0) return EngineHost.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            GameObject root = EngineHost.objects.FirstOrDefault(g => g.transform.parent is null && g.activeInHierarchy && g.name == name.Substring(0, slash));
            Transform found = root?.transform.Find(name.Substring(slash + 1));
            return found?.gameObject;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it calls nothing at once. Unity's property runs
        /// OnEnable or OnDisable on the change; here only OnEnable follows, at the next Step.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started, wasEnabled;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        /// <summary>Starts the named coroutine method, private ones included.</summary>
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)EngineHost.Call(this, methodName));

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.coroutines.Where(c => c.owner == this)) c.done = true;
        }

        public void Invoke(string methodName, float time) => EngineHost.invokes.Add(new EngineHost.PendingInvoke(this, methodName, Time.time + time));
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localEuler;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position, worldAngles = eulerAngles;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) { position = world; eulerAngles = worldAngles; }
        }

        // Parents here only turn about y, so a parent's world rotation is taken as its yaw alone.
        float ParentYaw => parentTransform?.eulerAngles.y ?? 0f;

        /// <summary>World position: the parent's world position plus the local one turned by the parent's yaw (no scale).</summary>
        public Vector3 position
        {
            get => (parentTransform?.position ?? Vector3.zero) + TurnY(localPosition, ParentYaw);
            set => localPosition = TurnY(value - (parentTransform?.position ?? Vector3.zero), -ParentYaw);
        }

        public Vector3 localEulerAngles
        {
            get => localEuler;
            set => localEuler = new Vector3(Mathf.Repeat(value.x, 360f), Mathf.Repeat(value.y, 360f), Mathf.Repeat(value.z, 360f));
        }

        /// <summary>World angles: the local ones turned by the parent's yaw.</summary>
        public Vector3 eulerAngles
        {
            get => new Vector3(localEuler.x, Mathf.Repeat(localEuler.y + ParentYaw, 360f), localEuler.z);
            set => localEulerAngles = value - new Vector3(0f, ParentYaw, 0f);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => localEulerAngles = localEuler + new Vector3(xAngle, yAngle, zAngle);

        static Vector3 TurnY(Vector3 v, float yaw)
        {
            float y = yaw * Mathf.Deg2Rad;
            return new Vector3(v.x * MathF.Cos(y) + v.z * MathF.Sin(y), v.y, -v.x * MathF.Sin(y) + v.z * MathF.Cos(y));
        }

        /// <summary>Turns a direction by the world roll, then pitch, then yaw, as Unity applies Euler angles.</summary>
        public Vector3 TransformDirection(Vector3 d)
        {
            Vector3 euler = eulerAngles;
            float z = euler.z * Mathf.Deg2Rad, x = euler.x * Mathf.Deg2Rad;
            var r = new Vector3(d.x * MathF.Cos(z) - d.y * MathF.Sin(z), d.x * MathF.Sin(z) + d.y * MathF.Cos(z), d.z);
            r = new Vector3(r.x, r.y * MathF.Cos(x) - r.z * MathF.Sin(x), r.y * MathF.Sin(x) + r.z * MathF.Cos(x));
            return TurnY(r, euler.y);
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude < 1e-10f) return;
            float yaw = MathF.Atan2(d.x, d.z) * Mathf.Rad2Deg;
            float pitch = -MathF.Asin(Math.Clamp(d.y / d.magnitude, -1f, 1f)) * Mathf.Rad2Deg;
            eulerAngles = new Vector3(pitch, yaw, 0f);
        }

        /// <summary>Walks a path of child names; inactive children are found too.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current is null) return null;
            }
            return current;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// These are three independent fields here. In Unity they are linked through the anchors,
        /// so setting sizeDelta also moves offsetMin and offsetMax.
        /// </summary>
        public Vector2 offsetMin, offsetMax, sizeDelta;

        public Vector2 anchoredPosition
        {
            // This is just the local position. Unity's anchoredPosition also depends on the
            // anchors and the pivot.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored, so AddComponent does not add it the way Unity does.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order) { }
    }
}
