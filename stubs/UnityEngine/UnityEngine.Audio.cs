// Stand-in for Unity's UnityEngine.Audio, not the engine: the mixer keeps its values.
namespace UnityEngine.Audio;

public class AudioMixer : Object
{
    public readonly Dictionary<string, float> floats = new();

    public bool SetFloat(string name, float value)
    {
        floats[name] = value;
        return true;
    }
}
