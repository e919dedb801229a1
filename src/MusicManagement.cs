/*
 * Plays random clips back to back, fades the music out through an Animator state, and drives an
 * audio mixer's volume from a slider in decibels. Start restores the saved slider value,
 * ChangeVolume records each new value, and SaveVolume stores it.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MusicManagement : MonoBehaviour
{
    public AudioClip[] clips;
    AudioSource audioS;
    public AudioMixer audioMixer;
    public Slider volumeSlider;
    public float volume;

    // Start is called before the first frame update
    void Start()
    {
        audioS = GetComponent<AudioSource>();
        if(PlayerPrefs.HasKey("volume"))
        {
            volumeSlider.value = PlayerPrefs.GetFloat("volume");
        }
    }

    public void PlayRandomClip()
    {
        // Integer Random.Range excludes its upper bound, so the index stays within 0 to
        // clips.Length - 1.
        audioS.clip = clips[Random.Range(0, clips.Length)];
        audioS.Play();
        // Plays another random clip once the chosen clip's length has passed.
        Invoke("PlayRandomClip", audioS.clip.length);
    }

   public void StopMusic()
    {
        GetComponent<Animator>().Play("MusicFadeOut");
    }

    public void ChangeVolume(float sliderValue)
    {
        // Converts the linear slider value to decibels: 1 gives 0 dB, 0.5 gives about -6 dB, 0.1
        // gives -20 dB.
        var volumeValue = Mathf.Log10(sliderValue) * 20;
        Debug.Log("volume changed " + volumeValue.ToString());
        audioMixer.SetFloat("volume", volumeValue);
        volume = sliderValue;
    }

    public void SaveVolume()
    {
        if (volume == 0)
        {
            // A volume of zero is saved as 1, full volume.
            volume = 1;
        }
        PlayerPrefs.SetFloat("volume", volume);
    }
}
