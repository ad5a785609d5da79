/*
 * Plays sound effects on the object's AudioSource and pauses or resumes that source's current
 * playback, both gated by the saved "Sound" preference, where 1 (the default when unset) means on.
 */
using UnityEngine;

public class AudioManager: MonoBehaviour {

	AudioSource audioSource;
    public bool isMusic = false;

    public void playOnce(AudioClip clip) {
        // Stop cuts whatever the source is playing before the new clip starts, so rapid calls
        // don't stack.
        if (PlayerPrefs.GetInt("Sound", 1) == 1) {
            this.GetComponent<AudioSource>().Stop();
            this.GetComponent<AudioSource>().PlayOneShot(clip);
        }
    }

    public void refreshSoundSettings() {
        if (PlayerPrefs.GetInt("Sound", 1) == 1)
            this.GetComponent<AudioSource>().UnPause();
        else
            this.GetComponent<AudioSource>().Pause();
    }

    // Use this for initialization
    void Start () {
        // Applies the stored preference as soon as the object starts.
        refreshSoundSettings();
	}

    // Update is called once per frame
    void Update () {
		
	}
}
