// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component,
// Behaviour, MonoBehaviour, coroutine yields and the inspector attributes. Own code, written from
// the game's calls and Unity's documented behaviour; the frame loop itself is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.ScheduleDestroy(obj, t);
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Only the name is returned, whereas Unity's Object.ToString adds the type name in
        /// parentheses after it.
        /// </summary>
        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal Engine.SceneData ownScene;
        private bool active = true;

        public Transform transform { get; internal set; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            ownScene = Engine.SceneForNewObject();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public SceneManagement.Scene scene
        {
            get { return new SceneManagement.Scene(transform.root.gameObject.ownScene); }
        }

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
                Engine.ActivityChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return transform.ReplaceWith((Transform)Activator.CreateInstance(type, true));

            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.FillSerializedFields(c);
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                Engine.behaviours.Add(b);
                if (activeInHierarchy)
                    Engine.Wake(b);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T)
                    return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (!c.destroyed && c is T)
                    found.Add((T)(object)c);
            }
            return found.ToArray();
        }

        // The object itself first, then its children depth first.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
                return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children.ToArray())
                Collect(child, includeInactive, found);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                    continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                    return c;
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>(bool includeInactive = false) { return gameObject.GetComponentInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return !destroyed && isEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time); }

        public void CancelInvoke() { Engine.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }

        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

        public void StopAllCoroutines() { Engine.StopCoroutines(this); }

        /// <summary>
        /// Writes straight to the console, whereas Unity's print sends the message to the Unity
        /// log, as Debug.Log does.
        /// </summary>
        public static void print(object message) { Console.WriteLine(message); }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        /// <summary>
        /// The height is ignored here, whereas Unity's SpaceAttribute keeps it in a readonly height
        /// field.
        /// </summary>
        public SpaceAttribute(float height = 8f) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is ignored here, whereas Unity's HeaderAttribute keeps it in a readonly
        /// header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
