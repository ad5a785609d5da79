/*
 * Reads input each frame to slide the player along x and to fire bullets toward the mouse at a
 * rate limited by level. Bullets join BallCreator's shared ball list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Shooter: MonoBehaviour
{
    public List<GameObject> lBullets = new List<GameObject>();

    public GameObject player;
    private float shotDelay = 0.3f;
    private float shotLast;
    public static Shooter instance;

    public GameObject clickEffect;

    // Use this for initialization
    void Start () {
        instance = this;
	}
	
	// Update is called once per frame
	void Update () {
        // Level 1 gives 0.29 s between shots; from level 26 on, the raw value falls below 0.05 and
        // is clamped.
        float curShotDelay = shotDelay - ((float) GUIManager.instance.currentLevel)/100;
        if (curShotDelay < 0.05f) {
            curShotDelay = 0.05f;
        }

        bool canShoot = Time.time > shotLast + curShotDelay;

        //Detect the movement buttons
        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) {
            // Keys held each frame move the player 0.1 per frame, so speed follows frame rate.
            player.GetComponent<Rigidbody>().MovePosition(new Vector3(player.transform.position.x - 0.1f, player.transform.position.y, player.transform.position.z));
        }
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) {
            player.GetComponent<Rigidbody>().MovePosition(new Vector3(player.transform.position.x + 0.1f, player.transform.position.y, player.transform.position.z));
        }


        //Shoot toward the click
        if (Input.GetMouseButton(0) && canShoot) {
            shotLast = Time.time;

            // The maximum is excluded, so the last bullet prefab is not chosen.
            int prefabIndex = Random.Range(0, lBullets.Count-1);
            GameObject newBullet = Instantiate(lBullets[prefabIndex], new Vector3(-5, 5, -5), transform.rotation);
            // Registered like a ball, so a level-up explosion also pushes bullets.
            BallCreator.instance.lBallsInLevel.Add(newBullet);

            // The horizontal force runs from -1500 at the left edge to 1500 at the right, and the
            // forward force from 0 at the bottom to 4500 at the top. A click at the screen centre
            // gives (0, 5, 2250).
            float x = (Input.mousePosition.x - Screen.width / 2f) / Screen.width * 3000;
            float z = Input.mousePosition.y / Screen.height * 1000*4.5f;
            Vector3 v3 = new Vector3(x, 5, z);
            Debug.Log(v3.ToString());
            newBullet.GetComponent<Rigidbody>().AddForce(v3);

            Vector3 temp = Input.mousePosition;
            temp.z = 10; // Set this to be the distance you want the object to be placed in front of the camera.
            temp = Camera.main.ScreenToWorldPoint(temp);
            Instantiate(clickEffect, temp, transform.rotation);
        }
    }
}
