/*
 * A single highscore entry, filled from the server's JSON list.
 */
using UnityEngine;

public class Score: MonoBehaviour {

    public string username;
    public int score;

}
