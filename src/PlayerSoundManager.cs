/*
 * Plays the player car's looping sound at the saved volume, and switches its pitch between three
 * levels derived from the AudioSource's starting pitch.
 */
using UnityEngine;

public class PlayerSoundManager : MonoBehaviour
{

    public static PlayerSoundManager instance;

    [HideInInspector]
    public AudioSource audioSource;
    private bool soundEnabled;
    private float lowSoundPitch;
    private float normalSoundPitch;
    private float highSoundPitch;

    void Awake()
    {
        // No DontDestroyOnLoad or duplicate check, so each scene's copy replaces the static
        // instance.
        instance = this;
        audioSource = this.gameObject.GetComponent<AudioSource>();
    }

    // Use this for initialization
    void Start()
    {
        soundEnabled = GameData.GetSound();
        audioSource.volume = GameData.GetSoundVolume();

        if (!soundEnabled)
        {
            audioSource.mute = true;
        }

        // Offsets are taken from the pitch set on the AudioSource; with pitch 1 the levels are
        // 0.7, 1 and 1.3.
        lowSoundPitch = audioSource.pitch - 0.3f;
        normalSoundPitch = audioSource.pitch;
        highSoundPitch = audioSource.pitch + 0.3f;

        UpdatePitchToLow();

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

    /// <summary>
    /// Calling any of these three before Start has run sets the pitch to 0, since the fields still
    /// hold their default value.
    /// </summary>
    public void UpdatePitchToLow()
    {
        audioSource.pitch = lowSoundPitch;
    }

    public void UpdatePitchToNormal()
    {
        audioSource.pitch = normalSoundPitch;
    }

    public void UpdatePitchToFast()
    {
        audioSource.pitch = highSoundPitch;
    }
}
