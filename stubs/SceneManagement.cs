// Stand-in for UnityEngine.SceneManagement: the active scene's name, and LoadScene, which takes
// effect at the end of the frame. The scene's objects are built by whoever listens to sceneLoaded,
// as Unity's loader builds them from the scene file.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        private static Scene active;
        private static string pending;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            pending = sceneName;
        }

        /// <summary>
        /// Every object not kept by DontDestroyOnLoad is destroyed, then the new scene is active and
        /// sceneLoaded is raised.
        /// </summary>
        internal static bool LoadPendingScene()
        {
            if (pending == null)
            {
                return false;
            }
            foreach (GameObject go in FrameLoop.objects.Where(o => o.transform.parent is null && !o.keptOnLoad).ToArray())
            {
                FrameLoop.DestroyNow(go);
            }
            active = new Scene { name = pending };
            pending = null;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            return true;
        }

        internal static void Reset()
        {
            active = default;
            pending = null;
            sceneLoaded = null;
        }
    }
}
