// Stand-in for Unity's player loop and Time: a simulated clock, the frame (Start, FixedUpdate with
// the physics step, Update, coroutines, LateUpdate, then destruction and scene loads at the end of
// the frame) and the message calls. FrameLoop is not a Unity API: the start and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        internal static double unscaledNow;
        internal static bool inFixedStep;
        private static float frameDelta;
        private static float unscaledFrameDelta;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Inside FixedUpdate this still reads the frame's clock, whereas Unity returns
        /// Time.fixedTime there.
        /// </summary>
        public static float time => (float)now;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime => unscaledFrameDelta;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float length)
        {
            unscaledFrameDelta = length;
            frameDelta = length * timeScale;
            now += frameDelta;
            unscaledNow += length;
            frameCount++;
        }

        internal static void Reset()
        {
            now = unscaledNow = 0;
            frameDelta = unscaledFrameDelta = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class FrameLoop
    {
        /// <summary>
        /// Seconds of real time one frame stands for.
        /// </summary>
        public const float FrameLength = 1f / 60f;

        /// <summary>
        /// Exceptions thrown by scripts. As in Unity, each is logged and the frame goes on.
        /// </summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static double fixedAccumulator;

        /// <summary>
        /// Runs one frame.
        /// </summary>
        public static void Step()
        {
            // Each frame moves the clock by exactly FrameLength times timeScale, whereas Unity
            // measures the real time since the last frame; at a time scale of 0.5 one frame here
            // moves Time.time by 1/120 s.
            Time.BeginFrame(FrameLength);
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled && !behaviour.gameObject.destroyQueued)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }

            // At a time scale of 0 no fixed step runs.
            fixedAccumulator += Time.deltaTime;
            // No cap limits how many fixed steps one frame catches up, unlike Unity's
            // Time.maximumDeltaTime; at a time scale of 5 a 1/60 s frame adds about 0.083 s, which
            // runs four steps of 0.02 s and leaves the rest in the accumulator.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }

            Broadcast("Update");
            RunCoroutines();
            Broadcast("LateUpdate");

            FlushDestroyQueue();
            if (SceneManager.LoadPendingScene())
            {
                FlushDestroyQueue();
            }
        }

        /// <summary>
        /// Runs frames for that many seconds of real time.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds / FrameLength); i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Destroys every object and restarts the clock, for a fresh run in the same process.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent is null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            Errors.Clear();
            fixedAccumulator = 0;
            Time.Reset();
            Physics2D.Reset();
            SceneManager.Reset();
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled)
                {
                    Call(behaviour, message);
                }
            }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name);
                }
                messages[(type, name)] = method;
            }
            return method;
        }

        /// <summary>
        /// Calls a message method found by name at any access level; a script's exception is
        /// logged and kept in Errors.
        /// </summary>
        internal static void Call(Component component, string name, object argument = null)
        {
            if (!(component is MonoBehaviour) || component.destroyed)
            {
                return;
            }
            MethodInfo method = FindMessage(component.GetType(), name);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                behaviours.Add(behaviour);
            }
            Physics2D.Register(component);
        }

        /// <summary>
        /// Awake the first time its object is active, then OnEnable while it is enabled.
        /// </summary>
        internal static void Wake(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Call(behaviour, "OnEnable");
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (nowActive)
                {
                    Wake(component);
                }
                else if (component is MonoBehaviour behaviour && behaviour.awoken && behaviour.enabled)
                {
                    Call(behaviour, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    ActivationChanged(child.gameObject, nowActive);
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!obj)
            {
                return;
            }
            MarkQueued(obj);
            destroyQueue.Add(obj);
        }

        private static void MarkQueued(Object obj)
        {
            obj.destroyQueued = true;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children)
                {
                    MarkQueued(child.gameObject);
                }
            }
        }

        private static void FlushDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in queued)
                {
                    DestroyNow(obj);
                }
            }
        }

        /// <summary>
        /// Destroys an object with its children at once: OnDisable and OnDestroy on each script that
        /// woke.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                bool wasActive = go.activeInHierarchy;
                foreach (Component component in go.components.ToArray())
                {
                    RemoveComponent(component, wasActive);
                }
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component component)
            {
                RemoveComponent(component, component.gameObject.activeInHierarchy);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void RemoveComponent(Component component, bool wasActive)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (behaviour.awoken)
                {
                    if (wasActive && behaviour.enabled)
                    {
                        Call(behaviour, "OnDisable");
                    }
                    Call(behaviour, "OnDestroy");
                }
                behaviours.Remove(behaviour);
            }
            component.destroyed = true;
            Physics2D.Unregister(component);
        }

        /// <summary>
        /// Runs the routine to its first yield at once.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            if (Advance(coroutine))
            {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        /// <summary>
        /// Runs to the next yield and notes what it waits for; false when the routine has ended.
        /// </summary>
        private static bool Advance(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
            coroutine.frame = Time.frameCount;
            switch (coroutine.routine.Current)
            {
                case WaitForSeconds wait:
                    coroutine.realtime = false;
                    coroutine.resumeAt = Time.now + wait.seconds;
                    break;
                case WaitForSecondsRealtime wait:
                    coroutine.realtime = true;
                    coroutine.resumeAt = Time.unscaledNow + wait.seconds;
                    break;
                // Any other yielded value, null included, resumes on the next frame after Update;
                // in Unity a yielded coroutine is waited on until it ends, and WaitForFixedUpdate
                // resumes after the next fixed step.
                default:
                    coroutine.realtime = false;
                    coroutine.resumeAt = double.MinValue;
                    break;
            }
            return true;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                // Only destruction ends a coroutine here, while Unity also stops a script's
                // coroutines when its GameObject is deactivated.
                if (coroutine.owner.destroyed)
                {
                    coroutines.Remove(coroutine);
                    continue;
                }
                double now = coroutine.realtime ? Time.unscaledNow : Time.now;
                if (coroutine.frame == Time.frameCount || now < coroutine.resumeAt - 1e-9)
                {
                    continue;
                }
                if (!Advance(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }
        }
    }
}
