// Stand-in for Unity's UnityEngine.Video, not the engine: no video plays; the scene gives its length.
namespace UnityEngine.Video;

public class VideoPlayer : Component
{
    public double length;
    public void Stop() { }
}
