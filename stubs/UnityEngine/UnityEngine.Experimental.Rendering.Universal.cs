// Stand-in for the Universal Render Pipeline's 2D light, not the renderer: it keeps its colour.
namespace UnityEngine.Experimental.Rendering.Universal;

public class Light2D : Component
{
    public Color color = new(1, 1, 1);
}
