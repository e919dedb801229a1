/*
 * Handles the player's shape switching, collision with phases and the end of a run. Touching a
 * phase starts the generator's timer; a matching shape index counts the phase and dissolves its
 * wall, while a mismatch calls Losing, which stops the generator, shows the lose panel and keeps
 * the longest survival time in the rawtimer preference. Best times are posted for logged-in users,
 * and a failed post is stored as pending and retried at the next Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    public GameObject[] shape;
    /// <summary>
    /// Starts at 0, so before any shape button is pressed the player matches phases of shape 0.
    /// </summary>
    int shapeIndex;
    public GameObject explosionParticle;
    public bool lost = false;

    private Manager manager;
    private Generator generator;

    //event handler
    public void CircleShape(){
        // Shape buttons are ignored after a loss so the player stays hidden.
        if(!lost){
            disableEveryShape();
            shape[1].SetActive(true);
            shapeIndex = 1;
        }
    }
    public void SquareShape(){
        if(!lost){
            disableEveryShape();
            shape[0].SetActive(true);
            shapeIndex = 0;
        }
    }
    public void TriangleShape(){
        if(!lost){
            disableEveryShape();
            shape[2].SetActive(true);
            shapeIndex = 2;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        manager = FindObjectOfType<Manager>();
        generator = FindObjectOfType<Generator>();

        // Resends a score that an earlier post failed to save, using the currently stored rawtimer
        // as the raw time.
        if (PlayerPrefs.HasKey("timerWaiting"))
        {
            StartCoroutine(sendBestTime(PlayerPrefs.GetString("timerWaiting"),PlayerPrefs.GetString("levelWaiting"),PlayerPrefs.GetFloat("rawtimer").ToString()));
        }
    }

    private void disableEveryShape(){
        foreach (GameObject g in shape)  // g est un GameObject
        {
            g.SetActive(false);
        }
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        if(collision.CompareTag("Phase")){
            if(generator.timerRunning == false)
            {
                generator.timerRunning = true;
            }
            // Only the index is compared, so the shape order in this shape array must match
            // PhaseObject.shapeObject.
            if(collision.GetComponentInParent<PhaseObject>().shapeIndex == shapeIndex)
            {
                generator.phaseDone +=1;
                generator.UpdateLevel();
                collision.GetComponentInParent<PhaseObject>().disableWall();
            }
            else{
                Losing();
            }
        }
    }
    private void Losing(){
        lost = true;
        EZCameraShake.CameraShaker.Instance.ShakeOnce(4f, 8f, 0.1f, 1f);
        MusicManagement music = FindObjectOfType<MusicManagement>();
        music.StopMusic();
        GetComponent<AudioSource>().Play();
        manager.showLosePanel();
        //gameover
        disableEveryShape();
        generator.running=false;
        //exp
        Instantiate(explosionParticle, transform.position, transform.rotation);
        //save user best
        string timerString ="";
        float timer = generator.timer;
        // Same format as the generator's display: 75.25 seconds gives minutes 1, seconds 15, mil
        // 250, shown as 01:15:250.
        float minutes = Mathf.FloorToInt(timer/60f);
        float seconds = Mathf.FloorToInt(timer%60);
        float mil = timer%1*1000;
        timerString = string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, mil);

        // A longer run is better: the stored best is replaced only when this time exceeds it, or
        // when none is stored yet.
        if (PlayerPrefs.HasKey("rawtimer"))
        {
            if (timer > PlayerPrefs.GetFloat("rawtimer"))
            {
                PlayerPrefs.SetFloat("rawtimer",timer);
                if (PlayerPrefs.HasKey("username"))
                    StartCoroutine(sendBestTime(timerString, generator.level.ToString(), timer.ToString()));
            }
        }
        else
        {
            PlayerPrefs.SetFloat("rawtimer",timer);
            if (PlayerPrefs.HasKey("username"))
            {
                StartCoroutine(sendBestTime(timerString, generator.level.ToString(), timer.ToString()));
            }
        }
    }
    IEnumerator sendBestTime(string timer, string level, string rawtimer)
    {
        Debug.Log("attempt to save score");
        // Five field-name and value pairs, including the session password kept by Manager.
        string[] inputs = new string[10];
        inputs[0] = "geomTimer";
        inputs[1] = timer;
        inputs[2] = "geomLevel";
        inputs[3] = level;
        inputs[4] = "geomUser";
        inputs[5] = PlayerPrefs.GetString("username");
        inputs[6] = "geomPassword";
        inputs[7] = Manager.sessionPassword;
        inputs[8] = "geomRawtimer";
        inputs[9] = rawtimer;

        serverCommunication.ServerCommunication scc = new serverCommunication.ServerCommunication();
        StartCoroutine(scc.postRequest(inputs));
        yield return new WaitUntil(scc.WaitTaskFinish);
        Debug.Log("réponse du serv " + scc.getResult());
        // Any answer other than ok keeps the score pending so Start can resend it.
        if(scc.getResult()!="ok")
        {
            Debug.Log("score save failed");
            PlayerPrefs.SetString("timerWaiting",timer);
            PlayerPrefs.SetString("levelWaiting",level);
            PlayerPrefs.SetFloat("rawtimer",float.Parse(rawtimer));
        }
        else if(scc.getResult()=="ok")
        {
            Debug.Log("score saved");
            // A successful save clears any pending score.
            if (PlayerPrefs.HasKey("timerWaiting"))
            {
                PlayerPrefs.DeleteKey("timerWaiting");
                PlayerPrefs.DeleteKey("levelWaiting");
            }
        }
    }
}
