/*
 * Fetches the highscore list from a server in a coroutine and hands the parsed entries to
 * GUIManager.highscoresReceived on the same object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class bl_GetScores : MonoBehaviour {

	private string GetScoresPHP_Url = "http://scores.example/Games/LD46/bl_GetScores.php";

    public void getScores()
    {
        StartCoroutine(startGetScores());
    }

    IEnumerator startGetScores()
    {
        WWWForm mForm = new WWWForm();

        bool success = true;

        // Every branch clears success, so the body runs once per call.
        while (success == true)
        {
            using WWW www = new WWW(GetScoresPHP_Url, mForm);
            // Suspends the coroutine until the request finishes.
            yield return www;

            Debug.Log(www.text ?? "");

            // Evaluate the server's answer
            if (www.text.Contains("Done"))
            {
                success = false;
                // A reply containing "Done" is expected to carry the JSON array on its second
                // line. A reply with no second line throws here.
                List<Score> lScoresTemp = JsonConvert.DeserializeObject<List<Score>>(www.text.Split('\n')[1]);
                this.GetComponent<GUIManager>().highscoresReceived(lScoresTemp);
            }
            else if (www.text.Contains("Error"))
            {
                success = false;
            }
            else
            {
                success = false;
                // Any other reply waits 2 s of real time, unaffected by timeScale, before logging.
                yield return new WaitForSecondsRealtime(2f);
                Debug.Log("Error updating position");
            }
        }
    }
}
