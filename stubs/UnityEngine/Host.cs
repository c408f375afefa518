// Stand-in for the game engine's player loop (UnityEngine). The public members here are the few
// that only the host uses (example/ and the tests): register a scene builder, run one frame, give
// a click, list the scene's objects, quit requested, and reset between tests. The rest is the loop
// itself: scene loads, Awake/Start/Update/OnDestroy, coroutines, deferred destruction and time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static double clock, levelStart;
        internal static long frame;
        internal static int pendingScene = -1;
        static int building;
        static Vector3? pendingClick;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        /// <summary>A prefab is kept out of the scene: not found, started or updated.</summary>
        public static void MakePrefab(GameObject gameObject) => gameObject.prefab = true;

        /// <summary>One left click at this screen position in the next frame.</summary>
        public static void Click(Vector3 screenPosition) => pendingClick = screenPosition;

        /// <summary>The active objects of the loaded scene, in creation order.</summary>
        public static IEnumerable<GameObject> SceneObjects() => objects.Where(o => o.InScene && o.activeInHierarchy).ToList();

        public static IEnumerable<Component> Components(GameObject gameObject) => gameObject.components;

        public static void Reset()
        {
            foreach (GameObject gameObject in objects.ToList())
                DestroyNow(gameObject);
            coroutines.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            PlayerPrefs.values.Clear();
            clock = levelStart = 0;
            Time.timeScale = 1;
            pendingScene = -1;
            pendingClick = null;
            QuitRequested = false;
        }

        public static void RunFrame()
        {
            if (pendingScene >= 0)
                LoadScene();
            Input.click = pendingClick;
            Input.mousePosition = pendingClick ?? Input.mousePosition;
            pendingClick = null;

            List<MonoBehaviour> unstarted;
            while ((unstarted = Behaviours().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in unstarted)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                // Behaviours have no enabled flag here, so each awoken behaviour of an active
                // scene object gets Update, whereas Unity skips a disabled behaviour.
                if (behaviour.gameObject.activeInHierarchy)
                    Call(behaviour, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.owner == null || !coroutine.owner.gameObject.activeInHierarchy)
                    coroutine.done = true;
                else if (!coroutine.done && frame >= coroutine.resumeFrame && clock >= coroutine.resumeAt)
                    Step(coroutine);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (GameObject gameObject in destroyQueue.ToList())
                DestroyNow(gameObject);
            destroyQueue.Clear();

            Input.click = null;
            frame++;
            clock += Time.deltaTime;
        }

        static List<MonoBehaviour> Behaviours() =>
            SceneObjects().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList();

        static void LoadScene()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject root in objects.Where(o => o.transform.parent == null && !o.kept && !o.prefab).ToList())
                DestroyNow(root);
            levelStart = clock;
            building++;
            scenes[index]();
            building--;
            foreach (GameObject gameObject in objects.ToList())
                Awaken(gameObject);
        }

        static void DestroyNow(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform.children.ToList())
                DestroyNow(child.gameObject);
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken))
                Call(behaviour, "OnDestroy");
            gameObject.destroyed = true;
            objects.Remove(gameObject);
        }

        /// <summary>Calls Awake once on each behaviour of an active object in the scene and below it.</summary>
        internal static void Awaken(GameObject gameObject)
        {
            if (building > 0 || !gameObject.InScene || !gameObject.activeInHierarchy)
                return;
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
            }
            foreach (Transform child in gameObject.transform.children.ToList())
                Awaken(child.gameObject);
        }

        /// <summary>
        /// A Start declared to return IEnumerator is only invoked here, and its enumerator is
        /// dropped, so its body never runs; Unity runs such a Start as a coroutine.
        /// </summary>
        static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                info?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>Runs a coroutine to its next yield and notes when it resumes.</summary>
        internal static void Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    coroutine.done = true;
                    return;
                }
                coroutine.resumeFrame = frame + 1;
                // Only WaitForSeconds delays by time. Any other yielded value, a Coroutine
                // included, resumes the routine in the next frame, whereas Unity waits for a
                // yielded Coroutine to finish.
                coroutine.resumeAt = coroutine.routine.Current is WaitForSeconds wait ? clock + wait.seconds : clock;
            }
            catch (Exception e)
            {
                coroutine.done = true;
                Debug.LogError(e);
            }
        }

        /// <summary>Copies an object with its children; references inside the copy point to the copies.</summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<object, object> copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            building++;
            GameObject copy = CopyTree(original, original.name + "(Clone)", copies);
            building--;
            foreach (KeyValuePair<object, object> pair in copies)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, copies);
            }
            return copy;
        }

        static GameObject CopyTree(GameObject original, string name, Dictionary<object, object> copies)
        {
            GameObject copy = new GameObject(name) { tag = original.tag, active = original.active };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component component in original.components.Skip(1))
            {
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType());
                componentCopy.gameObject = copy;
                copy.components.Add(componentCopy);
                copies[component] = componentCopy;
            }
            foreach (Transform child in original.transform.children)
                CopyTree(child.gameObject, child.gameObject.name, copies).transform.SetParent(copy.transform);
            return copy;
        }

        static void CopyFields(object original, object copy, Dictionary<object, object> copies)
        {
            for (Type type = original.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.Attributes.HasFlag(FieldAttributes.NotSerialized))
                        field.SetValue(copy, CopyValue(field.GetValue(original), copies));
                }
            }
        }

        static object CopyValue(object value, Dictionary<object, object> copies)
        {
            if (value != null && copies.TryGetValue(value, out object copy))
                return copy;
            if (value is Array array && array.Rank == 1)
            {
                Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    arrayCopy.SetValue(CopyValue(array.GetValue(i), copies), i);
                return arrayCopy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    listCopy.Add(CopyValue(item, copies));
                return listCopy;
            }
            // Any other reference, such as a plain class instance, is shared by the original and
            // the copy; Unity gives the copy its own instance of a serializable class field.
            return value;
        }
    }
}
