// Stand-in for Unity's engine (UnityEngine.SceneManagement): the one scene the host builds in code.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = "Main", buildIndex = 0 };
        }
    }
}
