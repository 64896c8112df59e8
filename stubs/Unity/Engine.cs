// Stand-in for the Unity engine: only what the project calls. The frame loop the host drives, Input, Time and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // 호스트가 돌리는 프레임 루프 (Unity API 아님)
    public static class Engine
    {
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static int frame;
        static double time;

        public static void Frame(float deltaTime)
        {
            frame++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            Input.Apply();
            foreach (AudioSource source in Live<AudioSource>()) source.Advance(deltaTime);

            while (Wake(false)) { }
            while (Wake(true)) { }
            Run("Update");
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                // Only a destroyed owner ends a coroutine in this stub, while Unity also stops a
                // coroutine when its owner's GameObject is deactivated.
                if (coroutine.owner.destroyed || coroutine.frame < frame && time >= coroutine.resumeTime && !Step(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }
            Run("LateUpdate");
        }

        // 새 씬: DontDestroyOnLoad 된 것만 남긴다
        public static void Clear()
        {
            foreach (GameObject gameObject in Object.objects.ToArray())
            {
                if (!gameObject.destroyed && gameObject.transform.parent == null && !gameObject.kept) Object.Destroy(gameObject);
            }
            Input.Clear();
            coroutines.RemoveAll(c => c.owner.destroyed);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            if (Step(coroutine)) coroutines.Add(coroutine);
            return coroutine;
        }

        // 다음 yield까지 진행; 끝나면 false
        static bool Step(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext()) return false;
            coroutine.frame = frame;
            // Every other yield, WaitForEndOfFrame and a yielded Coroutine included, resumes in
            // the next frame's pass; Unity resumes WaitForEndOfFrame within the same frame and
            // waits for a yielded Coroutine to finish.
            coroutine.resumeTime = coroutine.routine.Current is WaitForSeconds wait ? time + wait.seconds : 0;
            return true;
        }

        static List<T> Live<T>() => Object.objects.ToArray().SelectMany(o => o.components).OfType<T>().ToList();

        static bool Wake(bool start)
        {
            bool any = false;
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (behaviour.destroyed || !behaviour.gameObject.activeInHierarchy) continue;
                if (start ? behaviour.awoken && !behaviour.started && behaviour.enabled : !behaviour.awoken)
                {
                    if (start) behaviour.started = true;
                    else behaviour.awoken = true;
                    // Awake and Start run here at the next Frame, not during Instantiate or
                    // AddComponent as in Unity, and OnEnable and OnDisable are never called.
                    Call(behaviour, start ? "Start" : "Awake");
                    any = true;
                }
            }
            return any;
        }

        static void Run(string method)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>())
            {
                if (!behaviour.destroyed && behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Call(behaviour, method);
                }
            }
        }

        // 가장 파생된 타입부터 이름으로 찾는다
        static void Call(MonoBehaviour behaviour, string name)
        {
            var key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type type = key.Item1; method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            // An exception from a script propagates out of Frame and skips the rest of that frame,
            // while Unity logs it and goes on with the other scripts.
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal double resumeTime;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None = 0, Alpha1 = 49, Alpha2 = 50, D = 100, F = 102, J = 106, K = 107, L = 108, S = 115 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly List<(KeyCode key, bool isDown)> queue = new List<(KeyCode, bool)>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        // 호스트용: 다음 프레임에 누르기/떼기
        public static void SetKey(KeyCode key, bool down) => queue.Add((key, down));

        internal static void Apply()
        {
            down.Clear();
            up.Clear();
            foreach (var (key, isDown) in queue)
            {
                if (isDown && held.Add(key)) down.Add(key);
                else if (!isDown && held.Remove(key)) up.Add(key);
            }
            queue.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            queue.Clear();
        }
    }
}
