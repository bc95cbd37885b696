// Stand-in for the engine's scene loading: records and logs a loaded scene, then tells the behaviours a level was loaded; an unloaded scene is only logged.
using UnityEngine;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Debug.Log("Load scene " + sceneName);
            EngineHost.LoadedScenes.Add(sceneName);
            EngineHost.LevelLoaded();
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            return new AsyncOperation();
        }

        public static bool UnloadScene(string sceneName)
        {
            Debug.Log("Unload scene " + sceneName);
            return true;
        }
    }
}
