// Stand-in for the Unity engine's player loop, time, coroutines and logging. The host part (the
// example, the tests) calls EngineLoop.RunFrame once a frame; everything else follows the engine's
// order: Start, FixedUpdate per 0.02 s of scaled time with a physics step, Update, coroutines,
// LateUpdate, then the frame's destroys. Written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static List<Transform> roots = new List<Transform>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static int suspendCallbacks;
        internal static int frame;
        static float sFixedAccumulator;
        static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();

        /// <summary>Exceptions thrown by callbacks, logged and kept so a run can be checked.</summary>
        public static List<Exception> exceptions = new List<Exception>();

        /// <summary>Empties the scene, the time, the input and the stand-ins' state.</summary>
        public static void Reset()
        {
            roots.Clear();
            pendingDestroy.Clear();
            afterFrame.Clear();
            exceptions.Clear();
            suspendCallbacks = 0;
            frame = 0;
            sFixedAccumulator = 0f;
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Screen.Reset();
            QualitySettings.Reset();
            foreach (Action a in resetHooks) a();
        }

        /// <summary>Other stand-ins register their own reset here.</summary>
        public static List<Action> resetHooks = new List<Action>();

        /// <summary>Other stand-ins that need a per-frame step (Steam's callbacks) register here.</summary>
        public static List<Action> frameHooks = new List<Action>();

        public static void RunFrame(float unscaledDelta)
        {
            frame++;
            Time.Advance(unscaledDelta);

            foreach (Action a in frameHooks) Guard(a);

            RunStarts();

            // Every whole fixedDeltaTime of scaled time in the accumulator runs one FixedUpdate
            // pass and one physics step, with no upper limit; Unity caps how much time one frame
            // may feed in with Time.maximumDeltaTime, so a long frame here can run more steps than
            // it would there.
            sFixedAccumulator += Time.deltaTime;
            while (sFixedAccumulator >= Time.fixedDeltaTime)
            {
                sFixedAccumulator -= Time.fixedDeltaTime;
                // Only deltaTime switches to fixedDeltaTime inside the step; Time.time keeps the
                // frame's value in this stub, while Unity returns the fixed-step time from
                // Time.time during FixedUpdate.
                Time.inFixedStep = true;
                foreach (Behaviour b in LiveBehaviours()) Call(b, "FixedUpdate");
                Guard(() => Physics.Step(Time.fixedDeltaTime));
                Time.inFixedStep = false;
            }

            foreach (Behaviour b in LiveBehaviours()) if (b.started) Call(b, "Update");
            RunCoroutines();
            foreach (Behaviour b in LiveBehaviours()) if (b.started) Call(b, "LateUpdate");

            Input.EndFrame();
            FlushDestroys();

            Action[] after = afterFrame.ToArray();
            afterFrame.Clear();
            foreach (Action a in after) Guard(a);
        }

        /// <summary>Work for the end of this frame, such as a scene load.</summary>
        internal static List<Action> afterFrame = new List<Action>();

        static void RunStarts()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (Behaviour b in LiveBehaviours())
                {
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    again = true;
                    Call(b, "Start");
                }
            }
        }

        static void RunCoroutines()
        {
            List<Coroutine> all = new List<Coroutine>();
            foreach (GameObject go in AllSceneObjects())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour) all.AddRange(((MonoBehaviour)c).coroutines);
            foreach (Coroutine c in all)
            {
                if (c.done || c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) continue;
                if (!Ready(c)) continue;
                Step(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.wait is WaitForSeconds) return Time.time >= c.waitUntil;
            if (c.wait is WaitForSecondsRealtime) return Time.unscaledTime >= c.waitUntil;
            if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
            // Any other yielded value, null included, resumes on the next frame's coroutine pass
            // after Update; Unity gives yields such as WaitForFixedUpdate and WaitForEndOfFrame
            // their own points in the frame, which this stub does not.
            return c.waitUntil < frame;
        }

        /// <summary>Runs a coroutine to its next yield.</summary>
        internal static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.wait = y;
                if (y is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
                else if (y is WaitForSecondsRealtime) c.waitUntil = Time.unscaledTime + ((WaitForSecondsRealtime)y).seconds;
                else c.waitUntil = frame;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.owner.coroutines.Remove(c);
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform r in roots.ToArray()) AddTree(r, list);
            return list;
        }
        static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform c in t.children) AddTree(c, list);
        }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in AllSceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Behaviour && ((Behaviour)c).enabled && !c.destroyed) list.Add((Behaviour)c);
            return list;
        }

        /// <summary>Enabled behaviours under go that are active in the hierarchy.</summary>
        internal static List<Behaviour> LiveBehaviours(GameObject go)
        {
            List<Behaviour> list = new List<Behaviour>();
            if (go == null) return list;
            foreach (Behaviour b in go.transform.GetComponentsInChildren<Behaviour>(true))
                if (b.enabled && b.gameObject.activeInHierarchy) list.Add(b);
            return list;
        }

        internal static void Activated(Behaviour b)
        {
            // Returns early for a disabled behaviour, so in this stub Awake waits until the
            // behaviour is enabled on an active object; Unity calls Awake on a disabled script
            // too, as long as its GameObject is active.
            if (suspendCallbacks > 0 || b.enabledNow || !b.isActiveAndEnabled) return;
            b.enabledNow = true;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            Call(b, "OnEnable");
        }

        internal static void Deactivated(Behaviour b)
        {
            if (!b.enabledNow) return;
            b.enabledNow = false;
            Call(b, "OnDisable");
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && !mb.gameObject.activeInHierarchy) mb.StopAllCoroutines();
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Behaviour b in LiveBehaviours(go)) Deactivated(b);
                foreach (MonoBehaviour mb in go.transform.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                Transform t = go.transform;
                if (t.parentValue != null) t.parentValue.children.Remove(t); else roots.Remove(t);
                MarkDestroyed(t);
                return;
            }
            Component c = (Component)o;
            if (c is Transform) { DestroyNow(c.gameObject); return; }
            if (c is Behaviour) Deactivated((Behaviour)c);
            if (c is MonoBehaviour) ((MonoBehaviour)c).StopAllCoroutines();
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        static void MarkDestroyed(Transform t)
        {
            t.gameObject.destroyed = true;
            foreach (Component c in t.gameObject.components) c.destroyed = true;
            foreach (Transform ch in t.children) MarkDestroyed(ch);
        }

        static void FlushDestroys()
        {
            List<Object> list = new List<Object>(pendingDestroy);
            pendingDestroy.Clear();
            foreach (Object o in list) DestroyNow(o);
        }

        internal static void Call(Behaviour b, string method)
        {
            Type t = b.GetType();
            string key = t.FullName + "." + method;
            MethodInfo m;
            if (!sMethods.TryGetValue(key, out m))
            {
                for (Type tt = t; tt != null && m == null && tt != typeof(Behaviour); tt = tt.BaseType)
                    m = tt.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                sMethods[key] = m;
            }
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, null);
                if (r is IEnumerator && b is MonoBehaviour) ((MonoBehaviour)b).StartCoroutine((IEnumerator)r);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.Log("Exception: " + e);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        internal static bool inFixedStep;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : unscaledDeltaTime * timeScale; } }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            time += dt * timeScale;
        }

        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public static class Debug
    {
        /// <summary>Where log lines go; the host may point it elsewhere.</summary>
        public static Action<string> sink = Console.WriteLine;
        public static void Log(object message) { sink(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the line in the Scene view for the
        /// given duration.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float duration = 0f) { }
    }
}
