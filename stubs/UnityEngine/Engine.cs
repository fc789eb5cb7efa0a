// Stand-in for Unity's player loop and its static services (Time, Input, Cursor, Screen, Application,
// Debug, SceneManager): a plain engine written for this project. `Engine` is the host's side of it:
// the host registers scene builders, loads a scene and runs frames with the input it scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        // シーン名からシーンを組み立てる処理（ホストが登録する）
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        // シーンにあるオブジェクト（ヒエラルキー）
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float wait, int frame)> routines =
            new List<(MonoBehaviour, IEnumerator, float, int)>();
        static int frameCount;

        // 全てを破棄して初期状態に戻す
        public static void Reset()
        {
            foreach (var o in objects.ToArray()) DestroyNow(o);
            routines.Clear();
            doomed.Clear();
            Input.held.Clear();
            Time.timeScale = 1;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Application.quitRequested = false;
            SceneManager.pending = null;
            SceneManager.active = "";
        }

        // シーンを読み込む：残すもの以外を破棄して、登録された組み立てを行う
        public static void Load(string sceneName)
        {
            foreach (var o in objects.Where(o => !o.transform.parent && !o.kept).ToArray()) DestroyNow(o);
            SceneManager.active = sceneName;
            if (scenes.TryGetValue(sceneName, out var build)) build();
        }

        // シーンから外してプレハブにする
        public static void Prefab(GameObject prefab)
        {
            objects.Remove(prefab);
            foreach (var child in prefab.transform.children) Prefab(child.gameObject);
        }

        // 1フレーム進める。held は押されているボタンとキーの名前
        public static void Frame(float frameTime, params string[] held)
        {
            Input.before = new HashSet<string>(Input.held);
            Input.held = new HashSet<string>(held);
            Time.deltaTime = frameTime * Time.timeScale;

            List<MonoBehaviour> unstarted;
            while ((unstarted = Behaviours().Where(b => !b.started).ToList()).Count > 0)
                foreach (var b in unstarted) { b.started = true; Call(b, "Start"); }

            var live = Behaviours().ToList();
            var animators = objects.SelectMany(o => o.components).OfType<Animator>().ToList();  // 作られたフレームの次から動く
            // FixedUpdate runs exactly once per frame here, before triggers and Update. Unity runs
            // it on its own fixed timestep, zero or several times a frame.
            foreach (var b in live) Call(b, "FixedUpdate");
            Physics.Triggers();
            foreach (var b in live.Where(b => b.enabled)) Call(b, "Update");

            for (int i = 0; i < routines.Count; i++)
            {
                var r = routines[i];
                if (!r.owner || r.frame == frameCount) continue;
                r.wait -= Time.deltaTime;
                routines[i] = r;
                if (r.wait > 1e-5f) continue;
                if (Advance(ref r)) routines[i] = r; else routines.RemoveAt(i--);
            }
            routines.RemoveAll(r => !r.owner);

            foreach (var a in animators.Where(a => a.enabled && a)) a.Step();

            foreach (var o in doomed.ToArray()) DestroyNow(o);
            doomed.Clear();
            frameCount++;
            if (SceneManager.pending != null)
            {
                var next = SceneManager.pending;
                SceneManager.pending = null;
                Load(next);
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.ToArray().SelectMany(o => o.components.ToArray()).OfType<MonoBehaviour>().Where(b => b.enabled && b);

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = (owner, routine, 0f, 0);
            if (Advance(ref r)) routines.Add(r);
        }

        static bool Advance(ref (MonoBehaviour owner, IEnumerator routine, float wait, int frame) r)
        {
            if (!r.routine.MoveNext()) return false;
            r.wait = r.routine.Current is WaitForSeconds w ? w.seconds : 0;
            r.frame = frameCount;
            return true;
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // スクリプトのメソッドを、アクセス修飾子に関わらず呼び出す
        internal static void Call(object target, string name, object arg = null)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal static void DestroyNow(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                objects.Remove(go);
                foreach (var c in go.components) c.destroyed = true;
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                go.transform.parent = null;
            }
            else if (obj is Component c) c.gameObject.components.Remove(c);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static HashSet<string> held = new HashSet<string>(), before = new HashSet<string>();
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && !before.Contains(buttonName);
        /// <summary>
        /// Keys are looked up by name in the same held set as buttons, so holding "Escape" counts
        /// as the key. Unity reads keys apart from its virtual buttons.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here. Unity reports the actual screen or window size.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    public static class Application
    {
        // ホストに終了を知らせる
        public static bool quitRequested;
        /// <summary>
        /// Only sets a flag for the host. Unity's Application.Quit shuts the player down.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        internal static string pending, active = "";
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => new Scene { name = active };
    }
}
