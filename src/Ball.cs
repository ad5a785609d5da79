/*
 * Drives one ball each physics step: it adds a steady push toward negative z, adds extra force by
 * type, lets Multiplier balls clone themselves, and removes the ball once it leaves the play area.
 * A removal is counted through GUIManager.gainExperience, and every spawned clone is registered in
 * BallCreator.instance.lBallsInLevel so level-ups can explode it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ball: MonoBehaviour
{
    public enum BallType { None, Bouncy, Cannonball, Multiplier}
    public BallType currentType = BallType.None;
    public AudioClip bounceSound;
    public AudioClip appearSound;

    public void OnCollisionEnter(Collision collision)
    {
        // Only contact with an object named exactly "Floor" plays the bounce.
        if (bounceSound != null && collision.gameObject.name.Equals("Floor")) {
            this.GetComponent<AudioManager>().playOnce(bounceSound);
        }
    }


    // Use this for initialization
    void Start () {
        // A single push of 50 toward negative z on the first frame, on top of the constant
        // per-step force below.
        this.GetComponent<Rigidbody>().AddForce(new Vector3(0, 0, -50));

        if (appearSound != null) {
            this.GetComponent<AudioManager>().playOnce(appearSound);
        }
    }
	
	// Update is called once per frame
	void FixedUpdate () {
        this.GetComponent<Rigidbody>().AddForce(new Vector3(0, 0, -1));

        if (currentType == BallType.Multiplier) {
            // Only 499 exceeds 498, so each physics step has a 1 in 500 chance.
            if (Random.Range(0, 500) > 498) {
                // Cloning this component copies currentType, so the clone is also a Multiplier and
                // can spawn more.
                BallCreator.instance.lBallsInLevel.Add(Instantiate(this, new Vector3(transform.position.x, transform.position.y + 1, transform.position.z), transform.rotation).gameObject);
            }
            this.GetComponent<Rigidbody>().AddForce(new Vector3(0, 0, -4));
        }

        if (currentType == BallType.Cannonball) {
            this.GetComponent<Rigidbody>().AddForce(new Vector3(0, 0, -12));
        }

        //Destroy the ball once it has left the play area.
        if (transform.position.z < -10 || transform.position.z > 100 || Mathf.Abs(transform.position.x) > 60) {
            BallCreator.instance.lBallsInLevel.Remove(this.gameObject);
            GUIManager.instance.gainExperience();
            Destroy(this.gameObject);
        }
    }

    public void explodeBall() {
        // Pushes away from the player with strength 2000, radius 40 and an upward modifier of 5.
        this.GetComponent<Rigidbody>().AddExplosionForce(2000, Shooter.instance.player.transform.position, 40f, 5.0F, ForceMode.Force);
    }
}
