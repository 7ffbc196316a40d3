// Stand-in for the Unity engine's player loop (Unity engine): the objects of the scene, their
// lifecycle, coroutines and the frame loop, plus the few members the host uses to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine's global state. The host advances the loop (Step), sets the pointer, provides
    /// prefabs, sets serialized fields and clears the scene; everything else is internal.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, double time)> destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<string> loadedScenes = new List<string>();
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<SceneManagement.SceneLoad> SceneLoads = new List<SceneManagement.SceneLoad>();

        /// <summary>The scenes loaded so far, in order.</summary>
        public static IReadOnlyList<string> LoadedScenes => loadedScenes;

        /// <summary>Advances the loop by the given time in frames of 1/60 s (at least one frame).</summary>
        public static void Step(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>Sets the pointer: button 0 held or not, and its screen position.</summary>
        public static void SetPointer(bool held, Vector2 position)
        {
            Input.held = held;
            Input.mousePosition = position;
        }

        /// <summary>Provides a prefab under a Resources path.</summary>
        public static void ProvidePrefab(string path, GameObject prefab)
        {
            Prefabs[path] = prefab;
        }

        /// <summary>Sets a field, public or not, as the inspector would.</summary>
        public static void SetField(object target, string fieldName, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }

        /// <summary>Empties the scene and resets time, input, prefabs, loaded assets and audio.</summary>
        public static void Clear()
        {
            foreach (GameObject go in Objects.ToList())
            {
                go.destroyed = true;
                foreach (Component component in go.components)
                {
                    component.destroyed = true;
                }
            }
            Objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            loadedScenes.Clear();
            Prefabs.Clear();
            SceneLoads.Clear();
            Physics2D.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            AudioSettings.dspTime = 0;
            QualitySettings.vSyncCount = 1;
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return Objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>())
                .Where(b => b.m_Enabled)
                .ToList();
        }

        static bool Runs(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.m_Enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>One frame: Start, FixedUpdate, physics, Update, coroutines, LateUpdate, destroys.</summary>
        static void Frame()
        {
            Time.Advance();
            Input.Advance();
            foreach (MonoBehaviour behaviour in Running().Where(b => !b.started))
            {
                if (Runs(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            // Unlike Unity, which runs FixedUpdate zero or more times per frame at the fixed
            // timestep, this runs it exactly once per frame and steps physics by the frame's
            // delta; with timeScale 0 neither runs.
            if (Time.timeScale > 0)
            {
                CallAll("FixedUpdate");
                Physics2D.Simulate(Time.deltaTime);
            }
            CallAll("Update");
            RunCoroutines();
            CallAll("LateUpdate");
            foreach (var entry in destroyQueue.Where(e => e.time <= Time.timeAsDouble + 1e-6).ToList())
            {
                destroyQueue.Remove(entry);
                DestroyNow(entry.target);
            }
            SceneManagement.SceneManager.Process();
        }

        static void CallAll(string method)
        {
            foreach (MonoBehaviour behaviour in Running())
            {
                if (Runs(behaviour) && behaviour.started)
                {
                    Call(behaviour, method);
                }
            }
        }

        internal static void LoadScene(string name)
        {
            foreach (GameObject go in Objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList())
            {
                DestroyNow(go);
            }
            // Only records the name: unlike Unity, no objects of the new scene are created.
            loadedScenes.Add(name);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message method by name if the component has it; an exception is logged as in Unity.</summary>
        internal static void Call(Component component, string name, object argument = null)
        {
            MethodInfo method = FindMethod(component.GetType(), name);
            if (method == null)
            {
                return;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new[] { argument };
            try
            {
                object result = method.Invoke(component, args);
                if (result is IEnumerator routine && component is MonoBehaviour behaviour)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Awake on first activation, then OnEnable when enabled.</summary>
        internal static void Activate(Component component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                Call(component, "Awake");
            }
            if (component is Behaviour behaviour && behaviour.m_Enabled && !component.destroyed && component.gameObject.activeInHierarchy)
            {
                Call(component, "OnEnable");
            }
        }

        /// <summary>The objects of the tree under root that are active in the hierarchy.</summary>
        internal static List<GameObject> ActiveTree(GameObject root)
        {
            var tree = new List<GameObject>();
            Tree(root, tree);
            return tree.Where(go => go.activeInHierarchy).ToList();
        }

        static void Tree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children.ToList())
            {
                Tree(child.gameObject, tree);
            }
        }

        /// <summary>Runs Awake / OnEnable / OnDisable for what a change of activation switched.</summary>
        internal static void ApplyActivation(List<GameObject> before, GameObject root)
        {
            var tree = new List<GameObject>();
            Tree(root, tree);
            foreach (GameObject go in tree)
            {
                bool was = before.Contains(go);
                if (was && !go.activeInHierarchy)
                {
                    foreach (Behaviour behaviour in go.components.OfType<Behaviour>().ToList())
                    {
                        if (behaviour.m_Enabled && behaviour.awoken)
                        {
                            Call(behaviour, "OnDisable");
                        }
                        if (behaviour is MonoBehaviour mono)
                        {
                            StopCoroutines(mono, c => true);
                        }
                    }
                }
                else if (!was && go.activeInHierarchy)
                {
                    foreach (Component component in go.components.ToList())
                    {
                        if (!go.activeInHierarchy || go.destroyed)
                        {
                            break;
                        }
                        if (!component.destroyed)
                        {
                            Activate(component);
                        }
                    }
                }
            }
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            destroyQueue.Add((target, Time.timeAsDouble + delay));
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            switch (target)
            {
                case GameObject go:
                    foreach (Transform child in go.transform.children.ToList())
                    {
                        DestroyNow(child.gameObject);
                    }
                    bool active = go.activeInHierarchy;
                    foreach (Component component in go.components.ToList())
                    {
                        DestroyComponent(component, active);
                    }
                    go.transform.parent?.children.Remove(go.transform);
                    go.destroyed = true;
                    Objects.Remove(go);
                    break;
                // Destroying a Transform does nothing here; Unity also refuses, but logs an error.
                case Transform _:
                    break;
                case Component component:
                    DestroyComponent(component, component.gameObject.activeInHierarchy);
                    component.gameObject.components.Remove(component);
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component component, bool active)
        {
            if (component.destroyed)
            {
                return;
            }
            if (component is Behaviour behaviour && behaviour.m_Enabled && active && behaviour.awoken)
            {
                Call(behaviour, "OnDisable");
            }
            if (component.awoken)
            {
                Call(component, "OnDestroy");
            }
            if (component is MonoBehaviour mono)
            {
                StopCoroutines(mono, c => true);
            }
            component.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine coroutine in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
            {
                coroutine.stopped = true;
                coroutines.Remove(coroutine);
            }
        }

        /// <summary>Runs a coroutine to its next yield and records what it waits for.</summary>
        static void Advance(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (coroutine.stopped)
            {
                return;
            }
            if (!more)
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.waitFor = null;
            coroutine.readyTime = 0;
            coroutine.readyFrame = Time.frameCount + 1;
            // Anything else that is yielded, null included, resumes on the next frame after
            // Update. Unity does this for null, but not for its other yield instructions such as
            // WaitForEndOfFrame.
            switch (coroutine.routine.Current)
            {
                case WaitForSeconds wait:
                    coroutine.readyTime = Time.timeAsDouble + wait.seconds;
                    break;
                case Coroutine other:
                    coroutine.waitFor = other;
                    break;
                case IEnumerator nested:
                    coroutine.waitFor = StartCoroutine(coroutine.owner, nested);
                    break;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.stopped || coroutine.done)
                {
                    continue;
                }
                bool ready = coroutine.waitFor != null
                    ? coroutine.waitFor.done || coroutine.waitFor.stopped
                    : Time.frameCount >= coroutine.readyFrame && Time.timeAsDouble + 1e-6 >= coroutine.readyTime;
                if (ready)
                {
                    Advance(coroutine);
                }
            }
        }

        /// <summary>Instantiate: clones the whole hierarchy, then wakes what is active.</summary>
        internal static Object Clone(Object original, (Vector3 position, Quaternion rotation)? pose)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(GameObject source, GameObject copy)>();
            GameObject root = CloneTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var entry in map.ToList())
            {
                if (entry.Key is Component from && !(from is Transform))
                {
                    Serialization.CopyFields(from, (Component)entry.Value, map);
                }
            }
            if (pose.HasValue)
            {
                root.transform.position = pose.Value.position;
                root.transform.rotation = pose.Value.rotation;
            }
            else
            {
                root.transform.position = source.transform.position;
                root.transform.rotation = source.transform.rotation;
            }
            foreach (var pair in pairs)
            {
                pair.copy.SetActiveRaw(pair.source.activeSelf);
            }
            ApplyActivation(new List<GameObject>(), root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<(GameObject, GameObject)> pairs)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActiveRaw(false);
            // Beyond the local pose, only a RectTransform's sizeDelta is copied here; Unity's
            // Instantiate also copies its other layout values, such as anchors and pivot.
            if (source.transform is RectTransform sourceRect)
            {
                var rect = (RectTransform)copy.AddComponent(typeof(RectTransform));
                rect.sizeDelta = sourceRect.sizeDelta;
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            pairs.Add((source, copy));
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map, pairs);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }
    }
}
