// Stand-in for the Unity engine's host side: the player loop that Unity runs for a game. It
// keeps the live objects, sends the lifecycle messages by name, runs Invoke and coroutines,
// loads the scenes that the host registered by build index, and turns a player's press and
// release of an object into OnMouseDown and OnMouseUp. Own code from Unity's documented
// behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs the stub player loop from static state: Step applies queued scene loads, then sends
    /// Start, Update, due Invokes, coroutine steps, LateUpdate and OnGUI, and ends with delayed
    /// destroys and scene unloads. Messages go by reflection through Send, and a scene must be
    /// registered with RegisterScene before LoadScene or a queued load builds it.
    /// </summary>
    public static class Engine
    {
        internal class SceneData
        {
            public string name;
            public int buildIndex;
            public bool loaded;
            public bool unloading;
        }

        private class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public long order;
        }

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float wakeTime;
            public int frame;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static SceneData building;
        internal static SceneData hidden = new SceneData { name = "", buildIndex = -1, loaded = true };

        private static Dictionary<int, KeyValuePair<string, Action>> registered = new Dictionary<int, KeyValuePair<string, Action>>();
        private static List<KeyValuePair<int, LoadSceneMode>> pendingLoads = new List<KeyValuePair<int, LoadSceneMode>>();
        private static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        private static List<Invocation> invocations = new List<Invocation>();
        private static List<Routine> routines = new List<Routine>();
        private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static long invokeOrder;
        private static int frame;
        private static GameObject pressed;

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            registered[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        // Loads the first scene at once, as the host does when the game starts.
        public static void LoadScene(int buildIndex)
        {
            SceneData scene = Build(buildIndex);
            SceneManager.active = scene;
            SceneManager.RaiseLoaded(scene, LoadSceneMode.Single);
        }

        internal static void QueueLoad(int buildIndex, LoadSceneMode mode)
        {
            pendingLoads.Add(new KeyValuePair<int, LoadSceneMode>(buildIndex, mode));
        }

        private static SceneData Build(int buildIndex)
        {
            KeyValuePair<string, Action> entry = registered[buildIndex];
            SceneData scene = new SceneData { name = entry.Key, buildIndex = buildIndex };
            SceneManager.loaded.Add(scene);
            SceneData outer = building;
            building = scene;
            try { entry.Value(); }
            finally { building = outer; }
            scene.loaded = true;
            return scene;
        }

        internal static SceneData SceneForNewObject()
        {
            return building ?? SceneManager.active ?? hidden;
        }

        public static void Run(float seconds, float frameTime = 1f / 60)
        {
            for (float passed = 0; passed < seconds - frameTime / 2; passed += frameTime)
                Step(frameTime);
        }

        // One frame of the player loop.
        public static void Step(float seconds = 1f / 60)
        {
            frame++;
            Time.deltaTime = seconds;
            Time.time += seconds;

            List<KeyValuePair<int, LoadSceneMode>> loads = new List<KeyValuePair<int, LoadSceneMode>>(pendingLoads);
            pendingLoads.Clear();
            foreach (KeyValuePair<int, LoadSceneMode> load in loads)
            {
                if (load.Value == LoadSceneMode.Single)
                {
                    foreach (SceneData other in SceneManager.loaded.ToArray())
                        UnloadNow(other);
                }
                SceneData scene = Build(load.Key);
                if (load.Value == LoadSceneMode.Single)
                    SceneManager.active = scene;
                SceneManager.RaiseLoaded(scene, load.Value);
            }

            // Unlike Unity's loop, no FixedUpdate, physics or collision messages are sent in a
            // frame.
            RunStarts();
            SendToAll("Update");
            RunInvokes();
            RunRoutines();
            SendToAll("LateUpdate");
            GUI.drawn.Clear();
            SendToAll("OnGUI");
            EndOfFrame();
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (!b.started && b.awoken && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        any = true;
                        Send(b, "Start");
                    }
                }
            }
        }

        private static void SendToAll(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && b.isActiveAndEnabled)
                    Send(b, message);
            }
        }

        private static void RunInvokes()
        {
            long limit = invokeOrder;
            while (true)
            {
                Invocation next = null;
                foreach (Invocation i in invocations)
                {
                    if (i.order < limit && i.time <= Time.time && (next == null || i.time < next.time))
                        next = i;
                }
                if (next == null)
                    return;
                invocations.Remove(next);
                if (!next.target.destroyed)
                    Send(next.target, next.method);
            }
        }

        private static void RunRoutines()
        {
            foreach (Routine r in routines.ToArray())
            {
                // Routines stop here only when the owner is destroyed; Unity also stops them when
                // the owner's object is deactivated, which ActivityChanged does not do here.
                if (r.owner.destroyed)
                    routines.Remove(r);
                else if (r.frame < frame && r.wakeTime <= Time.time && routines.Contains(r))
                    Advance(r);
            }
        }

        private static void Advance(Routine r)
        {
            if (!r.steps.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            // Any yielded value other than WaitForSeconds, a nested coroutine included, resumes on
            // the next frame; Unity instead waits for a yielded coroutine to finish.
            WaitForSeconds wait = r.steps.Current as WaitForSeconds;
            r.frame = frame;
            r.wakeTime = wait == null ? 0 : Time.time + wait.seconds;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine r = new Routine { owner = owner, steps = steps };
            routines.Add(r);
            Advance(r);
            // The returned Coroutine is a fresh object not linked to the routine.
            return new Coroutine();
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            routines.RemoveAll(r => r.owner == owner);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invocations.Add(new Invocation { target = target, method = method, time = Time.time + time, order = invokeOrder++ });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invocations.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invocations.Exists(i => i.target == target && i.method == method);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void EndOfFrame()
        {
            foreach (KeyValuePair<Object, float> entry in pendingDestroys.ToArray())
            {
                if (entry.Value <= Time.time + 1e-5f)
                {
                    pendingDestroys.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
            foreach (SceneData scene in SceneManager.loaded.ToArray())
            {
                if (scene.unloading)
                    UnloadNow(scene);
            }
        }

        private static void UnloadNow(SceneData scene)
        {
            foreach (GameObject obj in objects.ToArray())
            {
                if (obj.transform.parent == null && obj.ownScene == scene)
                    DestroyNow(obj);
            }
            scene.loaded = false;
            SceneManager.loaded.Remove(scene);
            if (SceneManager.active == scene)
                SceneManager.active = SceneManager.loaded.Count > 0 ? SceneManager.loaded[0] : null;
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                Behaviour b = c as Behaviour;
                if (b != null && b.awoken)
                {
                    if (b.isActiveAndEnabled)
                        Send(b, "OnDisable");
                    Send(b, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                behaviours.Remove(b);
                return;
            }

            List<GameObject> tree = new List<GameObject>();
            Gather(go.transform, tree);
            foreach (GameObject member in tree)
            {
                foreach (Behaviour b in member.GetComponents<Behaviour>())
                {
                    if (b.awoken && b.isActiveAndEnabled)
                        Send(b, "OnDisable");
                }
            }
            foreach (GameObject member in tree)
            {
                foreach (Behaviour b in member.GetComponents<Behaviour>())
                {
                    if (b.awoken)
                        Send(b, "OnDestroy");
                }
            }
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
            foreach (GameObject member in tree)
            {
                member.destroyed = true;
                foreach (Component c in member.components)
                {
                    c.destroyed = true;
                    if (c is Behaviour)
                        behaviours.Remove((Behaviour)c);
                }
                objects.Remove(member);
            }
        }

        private static void Gather(Transform t, List<GameObject> tree)
        {
            tree.Add(t.gameObject);
            foreach (Transform child in t.children)
                Gather(child, tree);
        }

        // Awake once, then OnEnable when enabled; on an object that became active in hierarchy.
        internal static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.destroyed)
                Send(b, "OnEnable");
        }

        internal static void ActivityChanged(GameObject go, bool nowActive)
        {
            List<GameObject> tree = new List<GameObject>();
            GatherActive(go.transform, tree);
            foreach (GameObject member in tree)
            {
                foreach (Behaviour b in member.GetComponents<Behaviour>())
                {
                    if (nowActive)
                        Wake(b);
                    else if (b.awoken && b.enabled)
                        Send(b, "OnDisable");
                }
            }
        }

        // The object and the descendants that are active in themselves.
        private static void GatherActive(Transform t, List<GameObject> tree)
        {
            tree.Add(t.gameObject);
            foreach (Transform child in t.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    GatherActive(child, tree);
            }
        }

        // Unity fills these fields when it loads a scene: an array, a List or a string left null.
        internal static void FillSerializedFields(Component c)
        {
            // Unity also fills a null field of a serializable class type with a new instance; this
            // stub leaves such fields null.
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.GetValue(c) != null)
                        continue;
                    Type type = f.FieldType;
                    if (type.IsArray)
                        f.SetValue(c, Array.CreateInstance(type.GetElementType(), 0));
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(c, Activator.CreateInstance(type));
                    else if (type == typeof(string))
                        f.SetValue(c, "");
                }
            }
        }

        // Finds a parameterless method by name in the class or its bases, public or not.
        internal static void Send(Behaviour b, string name)
        {
            string key = b.GetType().FullName + "." + name;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = b.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Unity picks the pressed object by casting a ray from the camera at the mouse; here the
        /// caller names the object and no ray is cast.
        /// </summary>
        public static void Press(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || !HasEnabledCollider(go))
                return;
            pressed = go;
            SendMouse(go, "OnMouseDown");
        }

        // As Unity, OnMouseUp goes to the object that took the press even if its collider is off.
        public static void Release(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || (!HasEnabledCollider(go) && !ReferenceEquals(go, pressed)))
                return;
            pressed = null;
            SendMouse(go, "OnMouseUp");
        }

        private static bool HasEnabledCollider(GameObject go)
        {
            foreach (Collider c in go.GetComponents<Collider>())
            {
                if (c.enabled)
                    return true;
            }
            return false;
        }

        private static void SendMouse(GameObject go, string message)
        {
            foreach (Behaviour b in go.GetComponents<Behaviour>())
            {
                if (b.isActiveAndEnabled)
                    Send(b, message);
            }
        }

        // Clears everything between runs, so that runs do not see each other.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            registered.Clear();
            pendingLoads.Clear();
            pendingDestroys.Clear();
            invocations.Clear();
            routines.Clear();
            building = null;
            hidden = new SceneData { name = "", buildIndex = -1, loaded = true };
            pressed = null;
            frame = 0;
            SceneManager.Reset();
            Time.time = 0;
            Time.deltaTime = 0;
            Input.mousePosition = Vector3.zero;
            Input.touchCount = 0;
            GUI.color = Color.white;
            GUI.drawn.Clear();
            Debug.messages.Clear();
            Random.Reset();
            Analytics.Analytics.events.Clear();
            AI.NavMesh.removeAllCount = 0;
            EventSystems.EventSystem.current = null;
            LeanTween.Reset();
        }
    }
}
