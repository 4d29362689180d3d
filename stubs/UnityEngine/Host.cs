// Not Unity API: the calls with which a host program (the example, the tests) plays the engine's
// part: it steps frames, sets input, registers scenes and resources, and reads what was logged.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly List<string> Logs = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested { get; internal set; }

        // Other stand-ins empty their own state here.
        internal static event Action Resetting;
        // The other stand-ins advance here, after the scripts' Update, with the scaled and the
        // unscaled frame time.
        internal static event Action<float, float> Updating;

        static float fixedTime;

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.Write(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        /// <summary>
        /// Unlike Unity, the caller gives the frame's length instead of the clock. Fixed steps run
        /// while a whole fixedDeltaTime fits into the scaled time: at 1/60 s and 0.02 s, frame 1
        /// ends at 0.0167 and runs none, and frame 2 ends at 0.0333 and runs one at 0.02.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60)
        {
            World.inFrame = true;
            Input.BeginFrame();
            GUI.labels.Clear();
            float scaled = deltaTime * Time.timeScale;
            Time.frameCount++;
            Time.realtimeSinceStartup += deltaTime;
            float frameTime = Time.time + scaled;

            World.RunStarts();
            while (fixedTime + Time.fixedDeltaTime <= frameTime + 1e-5f && Time.fixedDeltaTime > 0f)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.time = fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                World.Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                World.RunStarts();
            }
            Time.time = frameTime;
            Time.deltaTime = scaled;

            if (Input.mouseDown) Physics2D.SendMouseDown();
            World.RunStarts();
            World.Broadcast("Update");
            if (Updating != null) Updating(scaled, deltaTime);
            World.RunInvokes();
            World.RunCoroutines();
            World.Broadcast("LateUpdate");
            World.Broadcast("OnGUI");
            World.RunDestroyQueue();
            SceneManagement.SceneManager.RunPendingLoad();
            World.inFrame = false;
        }

        public static void Run(float seconds, float deltaTime = 1f / 60)
        {
            for (float elapsed = 0f; elapsed < seconds - 1e-5f; elapsed += deltaTime) Frame(deltaTime);
        }

        public static void Reset()
        {
            World.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Resources.assets.Clear();
            SceneManagement.SceneManager.Reset();
            Physics2D.Reset();
            Random.Reset();
            Screen.Reset();
            Logs.Clear();
            Exceptions.Clear();
            GUI.labels.Clear();
            Gizmos.lines.Clear();
            QuitRequested = false;
            Application.isPlaying = true;
            AudioListener.volume = 1f;
            fixedTime = 0f;
            if (Resetting != null) Resetting();
        }

        public static void Quit()
        {
            World.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void Press(KeyCode key)
        {
            if (Input.held.Add(key)) Input.pressed.Add(key);
        }

        public static void Release(KeyCode key)
        {
            if (Input.held.Remove(key)) Input.released.Add(key);
        }

        public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }

        public static void SetMouse(Vector3 position, bool leftButton)
        {
            Input.mousePosition = position;
            if (leftButton && !Input.mouseHeld) Input.mousePressed = true;
            Input.mouseHeld = leftButton;
        }

        public static void AddScene(string name, Action build) { SceneManagement.SceneManager.scenes[name] = build; }

        public static void AddResource(string path, Object asset) { Resources.assets[path] = asset; }

        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isPrefab = true;
            return go;
        }
    }
}
