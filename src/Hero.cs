using UnityEngine;

public class Hero : MonoBehaviour {

    public GameObject death;
    public GameObject shield;
    public AudioClip soundHit;
    public AudioClip soundDie;

    public void gainShield() {
        shield.SetActive(true);
    }

    public void OnCollisionEnter(Collision collision) {
        // The gameOver check means the death sound and playerDied run only once.
        if (collision.collider.gameObject.Equals(death) && !GUIManager.instance.gameOver) {
            this.GetComponent<AudioManager>().playOnce(soundDie);
            GUIManager.instance.playerDied();
        }

        if (collision.collider.gameObject.tag.Equals("Ball") && !GUIManager.instance.gameOver) {
            this.GetComponent<AudioManager>().playOnce(soundHit);
        }
    }

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
        //The player dies once he has left the play area.
        if (transform.position.z < -10 || transform.position.z > 100 || Mathf.Abs(transform.position.x) > 60) {
            // No gameOver guard here, so playerDied runs every frame while the player stays
            // outside the area.
            GUIManager.instance.playerDied();
        }
    }
}
