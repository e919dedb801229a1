// Stand-in for EZCameraShake, not its code: a shake moves the camera about its parent's origin.
using UnityEngine;

namespace EZCameraShake;

public class CameraShaker : MonoBehaviour
{
    public static CameraShaker Instance => FindObjectOfType<CameraShaker>();

    float magnitude, roughness, fadeIn, fadeOut, elapsed;

    /// <summary>
    /// Replaces the running shake, unlike EZCameraShake, which runs several shakes side by side.
    /// </summary>
    public void ShakeOnce(float magnitude, float roughness, float fadeInTime, float fadeOutTime) =>
        (this.magnitude, this.roughness, fadeIn, fadeOut, elapsed) = (magnitude, roughness, fadeInTime, fadeOutTime, 0);

    void Update()
    {
        elapsed += Time.deltaTime;
        var strength = MathF.Max(0, elapsed < fadeIn ? elapsed / fadeIn : 1 - (elapsed - fadeIn) / fadeOut);
        var jitter = new Vector3(Mathf.Sin(elapsed * roughness * 7), Mathf.Sin(elapsed * roughness * 11 + 1), 0);
        transform.localPosition = jitter * (magnitude * strength * 0.1f);
    }
}
