// Stand-in for Unity's UnityEngine.SceneManagement, not the engine: a load takes effect at the frame's end.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name;
}

public static class SceneManager
{
    public static void LoadScene(string sceneName) => Host.pending = sceneName;
    public static Scene GetActiveScene() => new() { name = Host.scene };
}
