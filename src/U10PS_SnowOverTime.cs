/*
 * Oscillates the first material's snow amount between 0 and 1 over time.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class U10PS_SnowOverTime : MonoBehaviour 
{
    public float speed = 0.6f;
	
	MeshRenderer meshRenderer;
    private float totalTime =0;

	// Use this for initialization
	void Start () 
    {
        // 4.71 is near 3π/2, so the sine starts near -1 and the amount starts near 0; at speed 0.6
        // totalTime begins at about 7.85.
        totalTime= 1/speed*4.71f;
		meshRenderer = gameObject.GetComponent<MeshRenderer>();
	}
	
	// Update is called once per frame
	void Update () 
    {
        Material[] materials = meshRenderer.materials;
		materials[0].SetFloat ("_SnowAmount", (Mathf.Sin (totalTime * speed)+1)/2);
        totalTime += Time.deltaTime;
        meshRenderer.materials = materials;
	}
}
