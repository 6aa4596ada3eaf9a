// Stand-in for the Unity engine's player loop, which does not run here: not the real engine.
// The host (example/) builds the scene's objects and calls Engine.RunFrames; each frame runs
// Start/Update, the coroutines on a game clock, and prints the Texts that changed (the renderer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<Text> changed = new List<Text>();

        /// <summary>每帧的游戏时钟步长（秒），不睡眠</summary>
        public static float Step = 0.1f;
        public static int FrameCount { get; private set; }
        /// <summary>渲染输出：默认标准输出</summary>
        public static Action<string> Render = Console.WriteLine;

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; ++i) Frame();
        }

        public static void Frame()
        {
            FrameCount++;
            // Unlike Unity, the clock advances by exactly Step each frame whatever real time has
            // passed, so WaitForSeconds(1) with Step 0.1 resumes after ten frames.
            Time.time += Step;
            foreach (var b in Behaviours())
            {
                if (!b.isActiveAndEnabled) continue;
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                    if (!b.isActiveAndEnabled) continue;
                }
                Call(b, "Update");
            }
            foreach (var co in _coroutines.ToArray()) co.Tick();
            _coroutines.RemoveAll(c => c.stopped);
            Flush();
        }

        /// <summary>清空场景与时钟（测试之间用）</summary>
        public static void Clear()
        {
            foreach (var go in roots.ToArray()) go.DestroyTree();
            roots.Clear();
            _coroutines.Clear();
            changed.Clear();
            Time.time = 0;
            FrameCount = 0;
        }

        private static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (var go in roots.ToArray()) Collect(go, list);
            return list;
        }

        private static void Collect(GameObject go, List<Behaviour> list)
        {
            if (!go.active) return;
            list.AddRange(go.components.OfType<Behaviour>());
            foreach (var c in go.transform.children.ToArray()) Collect(c.gameObject, list);
        }

        internal static void Flush()
        {
            foreach (var t in changed.ToArray())
                if (t && t.gameObject.activeInHierarchy && t.shown != t.text)
                {
                    t.shown = t.text;
                    Render(t.gameObject.Path + ": " + t.text);
                }
            changed.Clear();
        }

        internal static void Call(Behaviour b, string method)
        {
            for (var t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try
                {
                    // An IEnumerator Start or Update has its enumerator discarded here, so none of
                    // its body runs, whereas Unity runs such a Start as a coroutine.
                    m.Invoke(b, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            co.Tick();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines) if (co.owner == owner) co.stopped = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator _routine;
        private object _wait;
        private int _frame = -1;
        internal bool stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            _routine = routine;
        }

        // 走到下一个 yield（每帧至多一步）
        internal void Tick()
        {
            if (stopped || !Ready()) return;
            try
            {
                stopped = !_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                stopped = true;
            }
            if (stopped) return;
            if (_routine.Current is WaitForSeconds w) w.until = Time.time + w.seconds;
            _wait = _routine.Current;
            _frame = Engine.FrameCount;
        }

        // 等待条件：null 为下一帧，WaitForSeconds 为游戏时钟，WWW 为请求完成
        private bool Ready()
        {
            switch (_wait)
            {
                case WaitForSeconds w: return Time.time >= w.until - 1e-4f;
                case WWW www: return www.isDone;
                // Any other yielded value, a nested Coroutine included, waits just one frame here,
                // whereas Unity waits for a yielded Coroutine to finish.
                default: return _frame != Engine.FrameCount;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime => Engine.Step;
    }
}
