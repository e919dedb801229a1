/*
 * Runs the main menu: sends first-time players to the tutorial, shows the connect panel or the
 * play button depending on stored login state, and loads a leaderboard. Logging in posts the
 * credentials through ServerCommunication, then fetches the user's best time into the rawtimer
 * preference that PlayerController compares against. The static sessionPassword keeps the password
 * for the rest of the process, so reloaded scenes stay connected while a fresh launch asks again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class Manager : MonoBehaviour
{
    public GameObject losePanel;
    public GameObject askConnectPanel;
    public GameObject connectPanel;
    public GameObject mainBtn;
    public TMP_InputField usernameInput;
    public TMP_InputField passwordInput;
    public TextMeshProUGUI errorLabel;
    public TextMeshProUGUI leaderboardText;
    public TextMeshProUGUI connectDisconnectText;
    public static string sessionPassword = "";

    // Start is called before the first frame update
    void Start()
    {
        if(!PlayerPrefs.HasKey("tutorialConfirmed"))
        {
            LoadTutorial();
        }
        
        // Both a stored username and a non-empty session password are needed to count as
        // connected.
        if (!PlayerPrefs.HasKey("username") || sessionPassword == "")
        {
            askConnectPanel.SetActive(true);
            connectDisconnectText.SetText("Connect");
        }
        else
        {
            mainBtn.SetActive(true);
            connectDisconnectText.SetText("Disconnect");
        }
        StartCoroutine(getLeaderboard("https://www.studio.example/?getGeomLeaderboard"));
    }
    public void LoadTutorial()
    {
        SceneManager.LoadScene("Tutorial");
    }
    public void ExitGame()
    {
        Application.Quit();
        MusicManagement music = FindObjectOfType<MusicManagement>();
        music.SaveVolume();
    }

    public void Register()
    {
        Application.OpenURL("https://www.studio.example/?page=signup&status=register");
    }
    public void relaunchGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public void showLosePanel()
    {
        losePanel.SetActive(true);
    }
    public void connectUser()
    {
        StartCoroutine(connectUserCoroutine());
    }

    public IEnumerator connectUserCoroutine()
    {
        string username = usernameInput.text;
        string password = passwordInput.text;
        // Requests are built as alternating field-name and value entries.
        string[] inputs = new string[4];
        inputs[0] = "geomUsername";
        inputs[1] = username;
        inputs[2] = "geomPassword";
        inputs[3] = password;

        serverCommunication.ServerCommunication scc = new serverCommunication.ServerCommunication();
        StartCoroutine(scc.postRequest(inputs));
        // Suspends until the request reports it has finished, so the result and error flag below
        // are read only after completion.
        yield return new WaitUntil(scc.WaitTaskFinish);

        if(scc.error==false)
        {
            string answer = scc.getResult();
            if(answer == "ok")
            {
                // The answer was checked using the raw inputs, but trimmed copies are what get
                // stored.
                PlayerPrefs.SetString("username",username.Trim());
                sessionPassword = password.Trim();

                // Hides the connect panel by animation rather than by deactivating it.
                connectPanel.GetComponent<Animator>().Play("ConnectFadeOut");
                mainBtn.SetActive(true);

                //get best time
                string[] inputs2 = new string[2];
                inputs2[0] = "geomUserBestTimer";
                inputs2[1] = PlayerPrefs.GetString("username");

                serverCommunication.ServerCommunication scc2 = new serverCommunication.ServerCommunication();
                StartCoroutine(scc2.postRequest(inputs2));
                yield return new WaitUntil(scc2.WaitTaskFinish);

                string bestTimer = scc2.getResult();
                // An empty answer means no stored best and becomes 0; anything else is parsed as a
                // float.
                float rawtimer= 0f;
                if(bestTimer!="")
                    rawtimer = float.Parse(bestTimer);
                PlayerPrefs.SetFloat("rawtimer",rawtimer);

                    

                connectDisconnectText.SetText("Disconnect");
            }
            else
            {
                // Any answer other than ok is shown to the user as the error text.
                errorLabel.SetText(answer);
            }
        }
        else
        {
            errorLabel.SetText("Connection error");
        }
    }

    public void disconnectUser()
    {
        // Clearing every preference also removes tutorialConfirmed, so the reloaded scene's Start
        // sends the player back to the tutorial.
        PlayerPrefs.DeleteAll();
        relaunchGame();
    }
    IEnumerator getLeaderboard(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri)){
            yield return webRequest.SendWebRequest();
            // The last path segment of the URI prefixes any warning; on failure the leaderboard
            // text stays unchanged.
            string[] pages = uri.Split('/');
            int page = pages.Length - 1;
            switch (webRequest.result)
            {
                case UnityWebRequest.Result.ConnectionError:
                case UnityWebRequest.Result.DataProcessingError:
                    Debug.LogWarning(pages[page] + ": Error: " + webRequest.error);
                    break;
                case UnityWebRequest.Result.ProtocolError:
                    Debug.LogWarning(pages[page] + ": HTTP Error: " + webRequest.error);
                    break;
                case UnityWebRequest.Result.Success:
                    leaderboardText.text = webRequest.downloadHandler.text;
                    break;
            }
            
        }
    }
}
