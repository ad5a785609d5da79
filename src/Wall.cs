using UnityEngine;


public class Wall : MonoBehaviour {
    public void OnCollisionEnter(Collision collision) {
        // Any collision with a ball, including a shot fired by the player, destroys this wall.
        if (collision.gameObject.tag.Equals("Ball")) {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
