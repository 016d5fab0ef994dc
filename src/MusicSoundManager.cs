/*
 * Plays background music from one AudioSource that survives scene loads, using the saved music
 * on/off flag and volume.
 */
using UnityEngine;

public class MusicSoundManager : MonoBehaviour
{

    public static MusicSoundManager instance;

    [HideInInspector]
    public AudioSource audioSource;

    public bool musicEnabled;

    // Use this for initialization
    void Awake()
    {

        // A second copy from a reloaded scene destroys itself, so the first instance keeps
        // playing.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        DontDestroyOnLoad(this.gameObject);

        audioSource = this.gameObject.GetComponent<AudioSource>();
    }

    // Use this for initialization
    void Start()
    {
        musicEnabled = GameData.GetMusic();
        audioSource.volume = GameData.GetMusicVolume();
        if (!musicEnabled)
        {
            // Disabled music is muted, not stopped, so Play still runs and the track keeps its
            // position.
            audioSource.mute = true;
        }

        Play();
    }

    public void Play()
    {
        audioSource.Play();
    }

    public void Pause()
    {
        audioSource.Pause();
    }
}
