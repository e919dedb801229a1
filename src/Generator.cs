/*
 * Builds a column of 240 phase objects above the generator and scrolls it downward each frame,
 * easing toward a level-dependent speed. The player controller drives it: it starts the timer,
 * raises phaseDone and calls UpdateLevel after each matched phase, and clears running on a loss,
 * which freezes movement, timer and display.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class Generator : MonoBehaviour
{
    //object
    public GameObject phaseObject;

    //speed
    public float speed;
    public float[] speedState;
    public int speedLevel;

    //gui
    public float timer;
    public bool timerRunning;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI levelText;

    //local var
    public bool running =true;
    public int level=1;
    public int phaseDone;

    // Start is called before the first frame update
    void Start()
    {
        Vector3 position = new Vector3(0f,0f,0f);
        int last = 0;
        // The first 40 phases get only a shape, each unlike the one below; as last starts at 0,
        // the lowest phase is shape 1 or 2.
        for (var i = 0; i < 40; i+=1)
        {
            GameObject tempPhase = Instantiate(phaseObject, position, transform.rotation);
            tempPhase.transform.parent = this.transform;
            int rand = Random.Range(0, 3);
            while (rand == last)
            {
                rand = Random.Range(0, 3);
            }
            tempPhase.GetComponent<PhaseObject>().randomShape(rand);
            last = rand;
            position.y += 2.5f;
        }
        // The next 200 also get a light colour; randomShape must run first to set the index that
        // randomColor reads.
        for (var i = 0; i < 200; i+=1)
        {
            GameObject tempPhase = Instantiate(phaseObject, position, transform.rotation);
            tempPhase.transform.parent = this.transform;
            int rand = Random.Range(0, 3);
            while (rand == last)
            {
                rand = Random.Range(0, 3);
            }
            tempPhase.GetComponent<PhaseObject>().randomShape(rand);
            tempPhase.GetComponent<PhaseObject>().randomColor();
            last = rand;
            position.y += 2.5f;
        }
        refreshGUI();
    }
    public void UpdateLevel(){
        // Thresholds 10, 20, 40, 60, 90 and 150 each raise level and speedLevel once, as phaseDone
        // grows by one per call.
        if (phaseDone == 10)
        {
            speedLevel +=1;
            level +=1;
        }
        else if(phaseDone ==20)
        {
            speedLevel +=1;
            level +=1;
        }
        else if(phaseDone ==40)
        {
            speedLevel +=1;
            level +=1;
        }
        else if(phaseDone ==60)
        {
            speedLevel +=1;
            level +=1;
        }
        else if(phaseDone ==90)
        {
            speedLevel +=1;
            level +=1;
        }
        else if(phaseDone ==150)
        {
            speedLevel +=1;
            level +=1;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (running == true)
        {
            transform.Translate(Vector3.down * speed * Time.deltaTime);
            if (timerRunning == true)
            {
                timer += Time.deltaTime;
            }
            refreshGUI();
            // Speed changes by at most 1 unit per second each second, so a level-up ramps
            // smoothly; speedState needs an entry for every speedLevel that can be reached.
            speed = Mathf.MoveTowards(speed,speedState[speedLevel],Time.deltaTime * 1f);
        }
    }
    void refreshGUI()
    {
        float minutes = Mathf.FloorToInt(timer/60f);
        float seconds = Mathf.FloorToInt(timer%60);
        float mil = timer%1*1000;
        timerText.SetText(string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, mil));
        levelText.SetText("Level "+level);
    }
    public void setRunning(bool state)
    {
        running = state;
    }
}
