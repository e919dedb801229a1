using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class U10PS_DissolveOverTime : MonoBehaviour
{
    public float speed = 0.5f;
    MeshRenderer meshRenderer;
    private float t = 0;
    
    // Start is called before the first frame update
    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update ()
    {
        // Only the first material's cutoff is changed, then the array is assigned back to the
        // renderer.
        Material[] materials = meshRenderer.materials;
        // Cutoff swings between -1 and 1. With speed 0.5 one cycle takes 2π/0.5 ≈ 12.6 seconds.
        materials[0].SetFloat ("_Cutoff", Mathf.Sin (t * speed));
        t += Time.deltaTime;
        meshRenderer.materials = materials;
    }
}
