// Stand-in for UnityEngine's runtime services: Time, Input, Screen, Application, Debug, the coroutine yield
// instructions and SceneManager. Plain working code; the host sets the screen size and the data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        static double now, sinceLevelLoad, real;
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time => (float)now;
        public static double timeAsDouble => now;
        public static float timeSinceLevelLoad => (float)sinceLevelLoad;
        /// <summary>The host's clock, unscaled: it moves only as frames run.</summary>
        public static float realtimeSinceStartup => (float)real;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            real += dt;
            // There is no cap here, while Unity limits deltaTime to Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            now += deltaTime;
            sinceLevelLoad += deltaTime;
        }
        internal static void LevelLoaded() => sinceLevelLoad = 0;
        internal static void Reset()
        {
            now = sinceLevelLoad = real = 0;
            frameCount = 0;
            timeScale = 1f;
            deltaTime = 0f;
        }
    }

    public static class Input
    {
        /// <summary>True in the frame in which the host pressed the key.</summary>
        public static bool GetKeyDown(string name) => EngineHost.keysDown.Contains(name);
        /// <summary>
        /// These are fixed: the stub never reports touch, whatever the host.
        /// </summary>
        public static bool touchSupported => false;
        public static int touchCount => 0;
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, IPhonePlayer, Android }

    public static class Application
    {
        public static string persistentDataPath = ".";
        /// <summary>
        /// Always Android here, while Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static void OpenURL(string url) => EngineHost.Print("OpenURL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => EngineHost.Print(message?.ToString());
        public static void LogError(object message) => EngineHost.Print("Error: " + message);
        public static void LogException(Exception exception) => EngineHost.Print("Exception: " + exception);
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>A running coroutine: steps its routine and waits on what it yields.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Func<bool> waitUntil;
        internal bool endOfFrame, done;
        internal int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready() => waitUntil == null || waitUntil();

        internal void Step()
        {
            endOfFrame = false;
            waitUntil = null;
            while (!done)
            {
                if (owner.destroyed || !owner.gameObject.activeInHierarchy) { Finish(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { EngineHost.Report(e); Finish(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        double until = Time.timeAsDouble + w.seconds;
                        waitUntil = () => Time.timeAsDouble >= until;
                        return;
                    case WaitForEndOfFrame _:
                        endOfFrame = true;
                        frame = EngineHost.InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                        return;
                    case Coroutine other:
                        waitUntil = () => other.done;
                        return;
                    case AsyncOperation op:
                        waitUntil = () => op.isDone;
                        return;
                    case CustomYieldInstruction custom:
                        waitUntil = () => !custom.keepWaiting;
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    default: // null, or anything else: the next frame
                        int after = Time.frameCount + 1;
                        waitUntil = () => Time.frameCount >= after;
                        return;
                }
            }
        }

        void Finish()
        {
            done = true;
            EngineHost.Finished(this);
        }
    }

    public class AsyncOperation
    {
        internal int sceneIndex;
        public bool allowSceneActivation = true;
        public float progress { get; private set; }
        public bool isDone { get; private set; }

        // Loading goes to 0.9 over two frames; with activation allowed the scene then replaces the running one.
        internal void Tick()
        {
            if (isDone) return;
            if (progress < 0.9f) progress = progress < 0.45f ? 0.45f : 0.9f;
            else if (allowSceneActivation && EngineHost.pendingScene < 0) EngineHost.pendingScene = sceneIndex;
        }
        internal void Loaded()
        {
            progress = 1f;
            isDone = true;
            EngineHost.sceneOperations.Remove(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        internal static Scene active;
        public static Scene GetActiveScene() => active;

        /// <summary>The scene replaces the running one at the end of this frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => EngineHost.pendingScene = sceneBuildIndex;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation { sceneIndex = sceneBuildIndex };
            EngineHost.sceneOperations.Add(op);
            return op;
        }
    }
}
