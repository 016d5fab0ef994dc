/*
 * Plays one-shot interface and event sounds from a single instance that survives scene loads,
 * respecting the saved sound flag and volume.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public static SoundManager instance;

	[HideInInspector]
	public AudioSource audioSource;

	public AudioClip clipButton;
	public AudioClip clipCrash;
	public AudioClip clipTurbo;

	public bool soundEnabled;

	// Use this for initialization
	void Awake () {

		// Keeps the first instance; later copies destroy their own GameObject before doing
		// anything else.
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
			return;
		} else {
			instance = this;
		}
		DontDestroyOnLoad(this.gameObject);

		audioSource = this.gameObject.GetComponent<AudioSource> ();
	}

	// Use this for initialization
	void Start () {
		// The flag and volume are read once here, so later changes need soundEnabled or
		// audioSource.volume to be updated directly.
		soundEnabled = GameData.GetSound ();
		audioSource.volume = GameData.GetSoundVolume ();
	}

	public void PlayClipButton (){
		PlayClip (clipButton);
	}

	public void PlayClipCrash (){
		PlayClip (clipCrash);
	}

	public void PlayClipTurbo (){
		PlayClip (clipTurbo);
	}
	
	void PlayClip( AudioClip clip ){
		if (soundEnabled && clip != null) {
			// Each call plays a separate one-shot at the camera position, so clips can overlap; a
			// missing clip or disabled sound plays nothing.
			AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, audioSource.volume);
		}
	}
}
