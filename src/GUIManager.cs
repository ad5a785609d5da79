/*
 * Holds the run's score, level and menus, and relays highscores to and from the server scripts on
 * the same object. Balls leaving the play area call gainExperience, and the player's death calls
 * playerDied. restart posts the score through bl_PostScore, whose reply calls postScoreFinished to
 * load the "Game" scene again. The instance field is set in Start, so other scripts must not use
 * it before then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GUIManager: MonoBehaviour
{
    public static GUIManager instance;

    public GameObject mainMenu;
    public GameObject goHighscoreDialogue;
	public InputField txUserHighscore;
	public Text txHighscoreBoard;

    public Slider slExperience;
    public Text txLevel;
    public GameObject levelUpEffect;

    public bool gameOver = false;

    public int score = 0;
    public int currentLevel = 1;
    private int experienceForNextLevel = 100;

    public GameObject goGameOverDialogue;
    public Text txFinalScore;

    public Shooter shooter;
    public BallCreator ballCreator;

    private bool sendingScore = false;
    public AudioClip soundClick;
    public AudioClip soundLevelUp;

    List<Score> lScores = new List<Score>();

    public void changeSound() {
        if (PlayerPrefs.GetInt("Sound", 1) == 1)
            PlayerPrefs.SetInt("Sound", 0);
        else
            PlayerPrefs.SetInt("Sound", 1);
    
        // Applies the toggled setting to the camera's source at once.
        Camera.main.GetComponent<AudioManager>().refreshSoundSettings();
    }

    // Use this for initialization
    void Start() {
        instance = this;

        txLevel.text = "Level " + currentLevel.ToString();
        slExperience.value = 0;

        // Asynchronous; results come back later through highscoresReceived.
        this.GetComponent<bl_GetScores>().getScores();

		txUserHighscore.text = PlayerPrefs.GetString("Username", "");
    }

    public void highscoresReceived(List<Score> lScores) {
        txHighscoreBoard.text = "";
        this.lScores = lScores;
        for (int i = 0; i < lScores.Count; i++) {
			if (i > 0)
            {
                txHighscoreBoard.text += "\n";
            }
            // Lines read as "1) name - 42", ranked from 1 in list order.
            txHighscoreBoard.text += (i + 1).ToString() + ") " + lScores[i].username + " - " + lScores[i].score.ToString();
        }
    }

    public void postScore() {
        // Blocks duplicate posts; nothing shown sets the flag back to false, so it lasts until the
        // scene reloads.
        if (sendingScore)
            return;

        sendingScore = true;
        PlayerPrefs.SetString("Username", txUserHighscore.text);
        this.GetComponent<bl_PostScore>().postScore(score, txUserHighscore.text);
    }

    public void postScoreFinished() {
        SceneManager.LoadScene("Game");
    }

    public void startGame() {
        this.GetComponent<AudioManager>().playOnce(soundClick);
        shooter.enabled = true;
        ballCreator.enabled = true;

        this.mainMenu.SetActive(false);
    }

    public void playerDied() {
        gameOver = true;
        txFinalScore.text = "Score: " + score.ToString();
        goGameOverDialogue.SetActive(true);
        Camera.main.GetComponent<CameraShake>().enabled = true;
    }

    public void gainExperience() {
        if (gameOver)
            return;

        score += 1;
        slExperience.value += 1;

        // At level 1, the 100th gain matches 100. The threshold then becomes 150, the score jumps
        // from 100 to 250, and the slider restarts with max 150.
        if (slExperience.value == experienceForNextLevel) {
            this.GetComponent<AudioManager>().playOnce(soundLevelUp);
            experienceForNextLevel += 50;
            score += experienceForNextLevel;
            currentLevel += 1;
            txLevel.text = "Level " + currentLevel.ToString();
            slExperience.value = 0;
            slExperience.maxValue = experienceForNextLevel;

            BallCreator.instance.explodeAllBalls();
            // Turning the effect off then on again restarts it even if it is still active.
            levelUpEffect.SetActive(false);
            levelUpEffect.SetActive(true);
        }
    }

    public void restart() {
        this.GetComponent<AudioManager>().playOnce(soundClick);

        // The scene reload happens only after the server answers.
        postScore();
    }
    
    // Update is called once per frame
    void Update () {
		
	}
}
