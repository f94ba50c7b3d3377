// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): a scene load happens at the end of the
// frame: every object not kept with DontDestroyOnLoad goes, then sceneLoaded lets the start build the new scene.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static Scene active;
        static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            // Unlike Unity, whose returned operation tracks the scene load, this stub returns a
            // fresh AsyncOperation with no link to the load; the load itself still waits for
            // FinishLoad.
            return new AsyncOperation();
        }

        internal static void FinishLoad()
        {
            if (pending == null)
            {
                return;
            }
            active = new Scene(pending);
            pending = null;
            foreach (GameObject root in EngineLoop.roots.ToArray())
            {
                if (!root.keepOnLoad)
                {
                    Lifecycle.DestroyNow(root, true);
                }
            }
            Time.timeSinceLevelLoad = 0f;
            try
            {
                sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Reset()
        {
            active = default;
            pending = null;
        }
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public enum LoadSceneMode
    {
        Single
    }
}
