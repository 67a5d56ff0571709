// Stand-in for UnityEngine.SceneManagement: the active scene's name, set when Engine.LoadScene runs.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string activeSceneName = string.Empty;

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeSceneName };
        }
    }
}
