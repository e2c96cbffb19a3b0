// Stand-in for the game engine's API (not the engine): the frame loop, messages, coroutines, time and scenes.
// Host is not engine API: the host program registers scenes, steps frames and resets the world with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime;
        /// <summary>
        /// Each frame advances time by this fixed 0.02 seconds, unlike Unity, where
        /// unscaledDeltaTime is the real time that passed since the previous frame.
        /// </summary>
        public static float unscaledDeltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;
        internal static double scaledTime;

        public static float time { get { return (float)scaledTime; } }
    }

    public class YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int yieldedFrame;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static bool building;
        internal static bool inFrame;
        static int frameCount;
        static List<Coroutine> routines = new List<Coroutine>();
        static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static int pendingScene = -1;
        internal static AsyncOperation loading;

        public static void Frame()
        {
            inFrame = true;
            frameCount++;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.scaledTime += Time.deltaTime;
            RunStarts();
            // FixedUpdate and one physics step run exactly once per frame here, whereas Unity runs
            // them as many times as whole fixed steps fit into the elapsed game time, which can be
            // zero or several per frame.
            if (Time.timeScale > 0)
            {
                Call("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
            }
            Call("Update");
            RunCoroutines();
            if (loading != null)
            {
                // Progress rises by a fixed 0.3 per frame and is capped at 0.9 (0.3, 0.6, 0.9),
                // and the following frame marks the load done and queues the scene, so a load
                // finishes four frames after it starts; in Unity, progress follows the real
                // loading work.
                if (loading.progress < 0.9f)
                    loading.progress = Math.Min(0.9f, loading.progress + 0.3f);
                else
                {
                    loading.isDone = true;
                    pendingScene = loading.sceneIndex;
                    loading = null;
                }
            }
            foreach (KeyValuePair<Object, double> pending in destroys.Where(d => d.Value <= Time.scaledTime).ToList())
            {
                destroys.Remove(pending);
                DestroyNow(pending.Key);
            }
            inFrame = false;
            Input.EndFrame();
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadNow(index);
            }
        }

        public static void Reset()
        {
            foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToList())
                DestroyNow(o);
            objects.Clear();
            components.Clear();
            routines.Clear();
            destroys.Clear();
            pendingScene = -1;
            loading = null;
            Input.Clear();
            Time.timeScale = 1f;
        }

        internal static void LoadNow(int index)
        {
            Reset();
            SceneManager.activeIndex = index;
            building = true;
            try
            {
                SceneManager.builders[index].Value();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject o in objects.Where(o => o.transform.parent == null && o.activeInHierarchy).ToList())
                AwakeTree(o);
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().Where(b => b.awoken && !b.started).ToList())
                {
                    if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && !b.started)
                    {
                        b.started = true;
                        any = true;
                        Send(b, "Start", null);
                    }
                }
            }
        }

        static void Call(string message)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().Where(b => b.started).ToList())
            {
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                    Send(b, message, null);
            }
        }

        internal static void AwakeTree(GameObject root)
        {
            if (building)
                return;
            List<Component> tree = new List<Component>();
            Collect(root, tree);
            foreach (Component c in tree.OrderBy(c => c.serial))
                Awake(c);
        }

        static void Collect(GameObject o, List<Component> into)
        {
            if (!o.activeInHierarchy)
                return;
            into.AddRange(o.components);
            foreach (Transform child in o.transform.children)
                Collect(child.gameObject, into);
        }

        internal static void Awake(Component c)
        {
            if (c.awoken || c.destroyed)
                return;
            c.awoken = true;
            if (c is MonoBehaviour)
                Send((MonoBehaviour)c, "Awake", null);
        }

        static MethodInfo Find(Type type, string name, bool withArgument)
        {
            string key = type.FullName + "." + name + withArgument;
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (withArgument ? 1 : 0));
            }
            methods[key] = found;
            return found;
        }

        internal static void Send(MonoBehaviour target, string message, object argument)
        {
            MethodInfo method = Find(target.GetType(), message, argument != null);
            object[] arguments = argument != null ? new[] { argument } : null;
            if (method == null && argument != null)
            {
                method = Find(target.GetType(), message, false);
                arguments = null;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            if (Advance(coroutine))
                routines.Add(coroutine);
            return coroutine;
        }

        static bool Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            if (!more)
                return false;
            // Only WaitForSeconds delays a coroutine here, and any other yielded value resumes it
            // on the next frame, unlike Unity, where yielding a Coroutine or an AsyncOperation
            // waits until that finishes.
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            c.resumeAt = wait != null ? Time.scaledTime + wait.seconds - 1e-6 : 0;
            c.yieldedFrame = frameCount;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in routines.ToList())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                    routines.Remove(c);
                else if (c.yieldedFrame < frameCount && c.resumeAt <= Time.scaledTime && !Advance(c))
                    routines.Remove(c);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!obj)
                return;
            // Outside Frame, a Destroy with no delay removes the object at once, whereas Unity
            // always defers Destroy until later in the current frame.
            if (!inFrame && delay <= 0)
                DestroyNow(obj);
            else
                destroys.Add(new KeyValuePair<Object, double>(obj, Time.scaledTime + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                if (c is MonoBehaviour && c.awoken)
                    Send((MonoBehaviour)c, "OnDestroy", null);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (Transform child in go.transform.children.ToList())
                DestroyNow(child.gameObject);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour && c.awoken)
                    Send((MonoBehaviour)c, "OnDestroy", null);
                c.destroyed = true;
            }
            go.destroyed = true;
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
            components.RemoveAll(c => c.gameObject == (object)go);
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component)
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            building = wasBuilding;
            copy.name = source.name + "(Clone)";
            if (parent != null)
                copy.transform.SetParent(parent, false);
            if (position.HasValue)
                copy.transform.position = position.Value;
            if (copy.activeInHierarchy)
                AwakeTree(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component added = c is Transform && !(c is RectTransform) ? copy.transform : (Component)Activator.CreateInstance(c.GetType());
                if (added != copy.transform)
                    copy.Attach(added);
                map[c] = added;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Host).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType) || (f.Name == "children" && t == typeof(Transform)) || f.Name == "parentTransform")
                        continue;
                    // Map hands back an ordinary class instance unchanged, so a clone shares such
                    // field values with its original, unlike Unity, which serializes fields of
                    // serializable classes into independent copies.
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        f.SetValue(to, Map(f.GetValue(from), map));
                }
            }
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            UnityEvent e = value as UnityEvent;
            if (e != null)
            {
                // A listener that targets a component of the copied hierarchy is pointed at the copy's component.
                UnityEvent copy = (UnityEvent)Activator.CreateInstance(e.GetType());
                foreach (UnityAction call in e.listeners)
                    copy.listeners.Add(call.Target is Object && map.TryGetValue((Object)call.Target, out Object target)
                        ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method) : call);
                return copy;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Map(array.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Map(item, map));
                return copy;
            }
            return value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        internal static List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        internal static int activeIndex = -1;

        public static void AddScene(string name, Action build)
        {
            builders.RemoveAll(b => b.Key == name);
            builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        static int IndexOf(string name)
        {
            int index = builders.FindIndex(b => b.Key == name);
            if (index < 0)
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            return index;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(IndexOf(sceneName));
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (Host.inFrame)
                Host.pendingScene = sceneBuildIndex;
            else
                Host.LoadNow(sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Host.loading = new AsyncOperation { sceneIndex = IndexOf(sceneName) };
            return Host.loading;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeIndex >= 0 ? builders[activeIndex].Key : string.Empty, buildIndex = activeIndex };
        }
    }
}
