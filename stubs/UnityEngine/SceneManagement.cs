// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): a scene is built by the builder
// the host registered under its name, after everything not kept by DontDestroyOnLoad is destroyed.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }

        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }

        /// <summary>Loads over the next frames: progress stops at 0.9 until allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { sceneName = sceneName };
            Engine.pendingLoad = op;
            return op;
        }
    }
}
