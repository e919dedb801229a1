/*
 * Steps through a list of examples with the arrow keys or the public Next and Previous methods,
 * showing only the current example's objects and its name. Start calls Next once to move from
 * index -1 to the first example.
 */
using UnityEngine;
using UnityEngine.UI;

public class U10PS_ExampleReview : MonoBehaviour
{
    int currentIndex = -1;

    public Text exampleName;
    public Example[] examples;

    void Start ()
    {
        Next();
    }

    public void Update ()
    {
        if (Input.GetKeyDown (KeyCode.LeftArrow))
        {
            Previous ();
        }

        if (Input.GetKeyDown (KeyCode.RightArrow))
        {
            Next ();
        }
    }
    
    public void Next ()
    {
        // Stops at the last example; with an empty array nothing is ever shown.
        if (currentIndex + 1 >= examples.Length) 
        { 
            return;
        }

        // At -1 nothing is shown yet, so there is nothing to hide.
        if (currentIndex != -1)
        {
            for (int i = 0; i < examples[currentIndex].objects.Length; i++)
            {
                examples[currentIndex].objects[i].gameObject.SetActive(false);
            }
        }

        currentIndex++;
 
        //Enable new example
        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {
            examples[currentIndex].objects[i].gameObject.SetActive(true);
        }

        exampleName.text = examples[currentIndex].name;
    }

    public void Previous ()
    {
        // Stops at the first example, so index -1 is never reached again.
        if (currentIndex - 1 < 0) 
        { 
            return;
        }

        //Disable old example
        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {
            examples[currentIndex].objects[i].gameObject.SetActive(false);
        }

        currentIndex--;

        //Enable new example
        for (int i = 0; i < examples[currentIndex].objects.Length; i++)
        {
            examples[currentIndex].objects[i].gameObject.SetActive(true);
        }
        
        exampleName.text = examples[currentIndex].name;
    }
}

/// <summary>
/// Serializable so examples can be filled in the Inspector as a group of objects with a label.
/// </summary>
[System.Serializable]
public class Example
{
    public GameObject[] objects;
    public string name;
}
