/*
 * Plays the tutorial video and shows the end panel when it finishes or when Escape is pressed;
 * from there the player can replay the scene or go to the main scene, which also marks the
 * tutorial as seen so Manager no longer redirects.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

public class TutorialManager : MonoBehaviour
{
    public VideoPlayer video;
    public GameObject endPanel;
    public GameObject tutorialText;
    // Start is called before the first frame update
    void Start()
    {
        Invoke("TutorialEnd",(float)video.length);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            CancelInvoke();
            TutorialEnd();
            video.Stop();
        }
    }

    private void TutorialEnd()
    {
        endPanel.GetComponent<Animator>().Play("TutorialFadeIn");
        tutorialText.SetActive(false);
    }
    public void SkipTutorial()
    {
        SceneManager.LoadScene("SampleScene");
        PlayerPrefs.SetInt("tutorialConfirmed",1);
    }
    public void ReplayTutorial()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
