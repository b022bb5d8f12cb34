/*
 * Stores the volume and sound-effect settings in PlayerPrefs and keeps them across scene loads.
 * Start applies the stored values to the mixer and the UI, and the two setters save each change
 * immediately.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    public AudioMixer audioMixer;
    public Slider slider;
    public Toggle toggle;
    public bool playSFX = true;
    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        //Set Volume
        if (PlayerPrefs.GetFloat("Volume") != 0)
        {
            audioMixer.SetFloat("Volume",PlayerPrefs.GetFloat("Volume"));
        }
        slider.value = PlayerPrefs.GetFloat("Volume");


        //Set SFX
        if (!PlayerPrefs.HasKey("SFX"))
        {
            PlayerPrefs.SetInt("SFX", 1);
        }
        playSFX = PlayerPrefs.GetInt("SFX") == 1 ? true : false;
        toggle.isOn = playSFX;
    }

    public void SetVolume(float volume)
    {
        audioMixer.SetFloat("Volume", volume);

        PlayerPrefs.SetFloat("Volume", volume);
        PlayerPrefs.Save();
    }

    public void ToggleSFX(bool toggle)
    {
        playSFX = toggle;
        
        PlayerPrefs.SetInt("SFX", toggle ? 1 : 0);
        PlayerPrefs.Save();

    }
}
