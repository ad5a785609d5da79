/*
 * Spawns waves of balls at random positions far down the positive z axis and keeps the
 * lBallsInLevel list that Ball, Shooter and GUIManager share through the static instance. Each
 * wave tilts the floor slightly and grows by one ball, then wraps back to the starting size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BallCreator: MonoBehaviour
{
    public List<GameObject> lBalls = new List<GameObject>();
    public int ballAmount = 20;
    private int initialBallAmount = 20;
    private int ballsPerWave = 5;
    public float timePerWave = 2;

    public List<GameObject> lBallsInLevel = new List<GameObject>();
    public GameObject floor;

    private float timeOfLastWave;
    private float timeCurrent;
    
    public static BallCreator instance;

    // Use this for initialization
    void Start() {
        instance = this;

        initialBallAmount = ballAmount;
        // With the default 20, the three opening waves hold 21, 22 and 23 balls, because addBalls
        // increments before spawning.
        ballsPerWave = ballAmount;

        addBalls();
        addBalls();
        addBalls();
    }

    public void explodeAllBalls() {
        for (int i = 0; i < lBallsInLevel.Count; i++) {
            lBallsInLevel[i].GetComponent<Ball>().explodeBall();
        }
    }

    void addBalls() {
        // Lowers the floor's x rotation by 0.01 degrees per wave.
        floor.transform.eulerAngles = new Vector3(floor.transform.rotation.eulerAngles.x - 0.010f, floor.transform.rotation.eulerAngles.y, floor.transform.rotation.eulerAngles.z);

        ballsPerWave++;
        for (int i = 0; i < ballsPerWave; i++) {

            // The integer Random.Range excludes its maximum, so indices 0 to Count-2 are picked
            // here.
            int prefabIndex = Random.Range(0, lBalls.Count - 1);
            lBallsInLevel.Add(Instantiate(lBalls[prefabIndex], new Vector3(Random.Range(-35, 25), Random.Range(5, 15), Random.Range(65, 105)), lBalls[prefabIndex].transform.rotation));

            // Values 97 to 99 pass, a 3% chance per ball of an extra lBalls[4] spawned closer, at
            // z 45 to 64. This needs at least five prefabs.
            if (Random.Range(0, 100) > 96) {
                lBallsInLevel.Add(Instantiate(lBalls[4], new Vector3(Random.Range(-35, 15), Random.Range(5, 15), Random.Range(45, 65)), lBalls[4].transform.rotation));
            }

        }
        // With initial 20, a wave of 41 triggers the reset to 20, and the next wave spawns 21.
        if (ballsPerWave > initialBallAmount * 2) {
            ballsPerWave = initialBallAmount;
        }
    }


    // Update is called once per frame
    void Update() {
        // timeOfLastWave starts at 0, so the first timed wave comes once Time.time passes
        // timePerWave.
        if (Time.time > timeOfLastWave + timePerWave) {
            timeOfLastWave = Time.time;
            addBalls();
        }
    }
}
