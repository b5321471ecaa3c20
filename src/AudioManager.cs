/*
 * Ties two UI sliders to two AudioMixers: every slider change sets that mixer's SoundLevel
 * parameter in decibels and saves both slider values to PlayerPrefs. Start loads the saved values
 * into the sliders, and the listeners added in OnEnable, which runs first, apply them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;


public class AudioManager : MonoBehaviour
{
    public static AudioManager instance = null;
    public AudioMixer audioMixer;
    public static float sounds = 1f;
    public static float music = 1f;
    public Slider soundSlider;
    public Slider musicSlider;
    public AudioMixer musicMixer;

    void OnEnable()
    {
        soundSlider.onValueChanged.AddListener(delegate 
        {
        SetSounds(soundSlider.value);
        });

        musicSlider.onValueChanged.AddListener(delegate 
        {
        SetMusic(musicSlider.value);
        });
    }

    public void ResetSettings()
    {
        musicSlider.value = musicSlider.maxValue;
        soundSlider.value = soundSlider.maxValue;
        // The explicit calls cover sliders already at maximum, where assigning the value raises no
        // change event.
        SetMusic(musicSlider.maxValue);
        SetSounds(soundSlider.maxValue);
    }
    public void SetMusic(float sliderValue)
    {
        // Converts linear 0..1 to decibels: 1 gives 0 dB, 0.5 about -6 dB, 0.1 gives -20 dB.
        musicMixer.SetFloat("SoundLevel", Mathf.Log10(sliderValue) * 20);
        SaveSettings();
    }

    public void SetSounds(float sliderValue)
    {
        audioMixer.SetFloat("SoundLevel", Mathf.Log10(sliderValue) * 20);
        SaveSettings();
    }

    void Start()
    {
        InitializeManager();
    }

    private void InitializeManager()
    {
        music = PlayerPrefs.GetFloat("music", 1f);
        sounds = PlayerPrefs.GetFloat("sounds", 1f);
        soundSlider.value = sounds;
        musicSlider.value = music;
    }

    void OnDisable ()
    {
        soundSlider.onValueChanged.RemoveAllListeners();
        musicSlider.onValueChanged.RemoveAllListeners();
    }

    public void SaveSettings()
    {
        PlayerPrefs.SetFloat("sounds", soundSlider.value);
        PlayerPrefs.SetFloat("music", musicSlider.value);
    }
}
