// Stand-in for the Unity engine (not Unity itself): scenes; builders are registered in EngineLoop.Scenes.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static string active = "";

        // Fired after a load, once the new scene is awake; every subscriber gets it, active or not.
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = active };

        // Only records the request: the load happens at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            if (sceneName == null || EngineLoop.Scenes == null || !EngineLoop.Scenes.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it is not registered");
                return;
            }
            EngineLoop.pendingScene = sceneName;
        }

        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                EngineLoop.Guard(() => handler(scene, LoadSceneMode.Single));
        }

        internal static void ClearLoaded() => sceneLoaded = null;
    }
}
