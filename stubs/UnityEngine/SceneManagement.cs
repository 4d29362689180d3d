// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager and AsyncOperation: a scene is code
// that the host registers with Host.AddScene; loading one runs that code, and the scene's scripts
// are awoken once it has run, as in a loaded scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation
    {
        internal int readyFrame;

        public bool isDone { get { return Time.frameCount >= readyFrame; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingLoad;

        internal static void Reset() { scenes.Clear(); pendingLoad = null; }

        // Every object not marked DontDestroyOnLoad goes, then the scene is built; during a frame,
        // at its end.
        public static void LoadScene(string sceneName)
        {
            pendingLoad = sceneName;
            if (!World.inFrame) RunPendingLoad();
        }

        internal static void RunPendingLoad()
        {
            if (pendingLoad == null) return;
            string sceneName = pendingLoad;
            pendingLoad = null;
            foreach (GameObject go in World.objects.ToArray())
                if (!go.destroyed && go.transform.parentValue == null && !go.isPrefab && !go.dontDestroyOnLoad)
                    World.DestroyNow(go);
            World.activeScene = sceneName;
            Build(sceneName);
        }

        // Built beside the others at once; isDone turns true on the next frame.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) { LoadScene(sceneName); }
            else Build(sceneName);
            return new AsyncOperation { readyFrame = Time.frameCount + 1 };
        }

        static void Build(string sceneName)
        {
            Action build;
            if (!scenes.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            string previous = World.buildingScene;
            World.buildingScene = sceneName;
            try { build(); }
            finally { World.buildingScene = previous; }
            World.AwakenScene(sceneName);
        }
    }
}
