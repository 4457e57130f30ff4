// Stand-in for Unity's engine (UnityEngine.SceneManagement): the one scene the host builds in code.
namespace UnityEngine.SceneManagement
{
    /// <summary>The scripts only name the namespace; the host builds the one scene.</summary>
    public static class SceneManager
    {
    }
}
