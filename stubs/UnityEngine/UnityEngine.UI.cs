// Stand-in for Unity's UnityEngine.UI, not the engine: the members that the game and its scenes use.
namespace UnityEngine.UI;

public class Text : Component
{
    public string text = "";
}

public class Slider : Component
{
    float current;
    public Action<float> onValueChanged;

    public float value
    {
        get => current;
        set
        {
            if (current == value) return;
            current = value;
            onValueChanged?.Invoke(value);
        }
    }
}
