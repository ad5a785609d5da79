/*
 * Posts the player's name and score as form fields to a server in a coroutine and then tells
 * GUIManager the post is finished.
 */
using UnityEngine;
using System.Collections;

public class bl_PostScore : MonoBehaviour {

	private string RegisterPHP_Url = "http://scores.example/Games/LD46/bl_PostScore.php";

    public void postScore(int score, string name)
    {
        StartCoroutine(startPostScore(score, name));
    }

    IEnumerator startPostScore(int score, string name)
    {
        WWWForm mForm = new WWWForm();
        mForm.AddField("username", name);
        // The score is sent as its decimal string.
        mForm.AddField("score", score.ToString());


        bool success = true;

        // Each branch clears success, so one request is made per call.
        while (success == true)
        {
            using WWW www = new WWW(RegisterPHP_Url, mForm);
            yield return www;

            Debug.Log(www.text ?? "");

            // Evaluate the server's answer
            if (www.text.Contains("Done"))
            {
                success = false;
                // Success, an error reply and an unrecognised reply all call postScoreFinished, so
                // the scene reloads whatever the server answers.
                this.GetComponent<GUIManager>().postScoreFinished();
            }
            else if (www.text.Contains("Error"))
            {
                success = false;
                this.GetComponent<GUIManager>().postScoreFinished();
            }
            else
            {
                success = false;
                this.GetComponent<GUIManager>().postScoreFinished();
            }
        }
    }

}
