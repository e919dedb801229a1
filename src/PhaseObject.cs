/*
 * One phase of the track: randomShape hides the first child and shows the chosen shape, recording
 * its index for the player's match check; randomColor tints that shape's Light2D, and disableWall
 * plays the dissolve animation once the phase is passed.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class PhaseObject : MonoBehaviour
{
    public GameObject[] shapeObject;
    public GameObject[] shapeColor;
    public Color[] colorSets;
    public int shapeIndex;
    public GameObject wall;

    public void randomShape(int index){
        transform.GetChild(0).gameObject.SetActive(false);
        shapeObject[index].SetActive(true);
        shapeIndex = index;
    }
    public void randomColor(){
        int randC = Random.Range(0,colorSets.Length);
        shapeColor[shapeIndex].GetComponent<Light2D>().color = colorSets[randC];
    }
    public void disableWall(){
        GetComponent<Animator>().Play("DissolveWall");
    }
}
