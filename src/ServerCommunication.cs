/*
 * postRequest is a coroutine that sends the form and then sets error, result and finished; callers
 * poll WaitTaskFinish until it is true, then read getResult.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace serverCommunication
{
    // Posts name, value pairs as a form to the game's server and keeps its answer.
    public class ServerCommunication
    {
        public bool error;
        bool finished;
        string result = "";

        public IEnumerator postRequest(string[] inputs)
        {
            WWWForm form = new WWWForm();
            // Entries pair up as name, value; an odd last entry is dropped, so {a, 1, b} posts
            // only a=1.
            for (int i = 0; i + 1 < inputs.Length; i += 2)
            {
                form.AddField(inputs[i], inputs[i + 1]);
            }
            using (UnityWebRequest webRequest = UnityWebRequest.Post("https://www.studio.example/", form))
            {
                yield return webRequest.SendWebRequest();
                error = webRequest.result != UnityWebRequest.Result.Success;
                result = webRequest.downloadHandler.text;
            }
            finished = true;
        }

        public bool WaitTaskFinish()
        {
            return finished;
        }

        public string getResult()
        {
            return result;
        }
    }
}
