/*
 * Manages desktop video settings through UI controls and PlayerPrefs. Awake wires the quality,
 * resolution and VSync controls to their setters, Start restores saved values into the screen and
 * the controls, and each setter applies a change and saves it. The saved keys are
 * currentResolution (an index into Screen.resolutions), VSync (vSyncCount) and fS (the full-screen
 * flag stored as text). When vr is set, the listeners are not wired, VSync is turned off, Start
 * restores nothing and every setter returns at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class VideoManager : MonoBehaviour
{
    [SerializeField] private Toggle limitFPSToggle;
    private AudioManager am;
    
    [SerializeField] private bool limitFps = false;
    public TMP_Dropdown resolutionDropDown;
    public TMP_Dropdown qualityDropDown;
    public static VideoManager instance;
    private static int qualityInt;
    private static bool volumetric;
    private static bool isFull;
    private static int currentResolutionIndex;
    private Resolution[] resolutions;
    [SerializeField] private Slider VSyncSlider;
    [SerializeField] private bool vr = false;


    private void Awake()
    {

        am = GetComponent<AudioManager>();
        if (!vr)
        {



            // Each delegate reads the control's current value, so one change produces one setter
            // call with the new value.
            qualityDropDown.onValueChanged.AddListener(delegate { SetQuality(qualityDropDown.value); });
            resolutionDropDown.onValueChanged.AddListener(delegate { SetResolution(resolutionDropDown.value); });
            VSyncSlider.onValueChanged.AddListener(delegate { SetVSync((int)VSyncSlider.value); });
        }
        
        else
        {
            QualitySettings.vSyncCount = 0;
        }
            
    }
    private void Start()
    {
        if(vr)return;
        InitializeManager();
        // GetInt returns 0 when VSync was never saved, so a first run starts with VSync off.
        QualitySettings.vSyncCount = PlayerPrefs.GetInt("VSync");
        qualityDropDown.value = QualitySettings.GetQualityLevel();
        // Setting the dropdown value to a different one raises onValueChanged, which calls
        // SetResolution and writes the index back.
        resolutionDropDown.value = PlayerPrefs.GetInt("currentResolution");
        VSyncSlider.value = QualitySettings.vSyncCount;
    }

    public void ResetSettings()
    {
        if(vr)return;
        SetFullScreen(true);
        // Resets to the last entry of Screen.resolutions and sets the dropdown to match.
        SetResolution(Screen.resolutions.Length - 1);
        resolutionDropDown.value = Screen.resolutions.Length - 1;
        QualitySettings.vSyncCount = 1;
        VSyncSlider.value = QualitySettings.vSyncCount;
    }
    void SetVSync(int value)
    {
        if(vr)return;
        QualitySettings.vSyncCount = value;
        PlayerPrefs.SetInt("VSync", value);
        Debug.Log(QualitySettings.vSyncCount + "VSYNC");
    }
    public void SetQuality(int qualityIndex)
    {
        QualitySettings.SetQualityLevel(qualityIndex);
    }
    public void SetFullScreen(bool setFull)
    {
        if(vr)return;
        Screen.fullScreen = setFull;
        isFull = setFull;

        // The flag is saved as "True" or "False" text, which InitializeManager turns back into a
        // bool with Convert.ToBoolean.
        PlayerPrefs.SetString("fS", setFull.ToString());
        PlayerPrefs.Save();
    }



    void InitializeManager()        //first we check if we have keys saved and then we initialize the manager itself
    {
        if(vr)return;
        // Without a saved index, currentResolutionIndex keeps its static value, which is 0 on
        // first load.
        if (PlayerPrefs.HasKey("currentResolution"))
        {
            currentResolutionIndex = PlayerPrefs.GetInt("currentResolution");
        }
        resolutions = Screen.resolutions;


        if (resolutionDropDown != null)
        {

            resolutionDropDown.ClearOptions();
        }

        List<string> options = new List<string>();

        for (int i = 0; i < resolutions.Length; i++)
        {
            // Option i matches resolutions[i], so a dropdown index can be used directly as an
            // index into resolutions; an option reads like "1920 x 1080".
            string option = resolutions[i].width + " x " + resolutions[i].height;
            options.Add(option);
        }
        if (resolutionDropDown != null)
        {

            resolutionDropDown.AddOptions(options);
            resolutionDropDown.value = currentResolutionIndex; 
            resolutionDropDown.RefreshShownValue();
        }
        
        qualityInt = 2;
        if (PlayerPrefs.HasKey("fS"))
        {
            isFull = Convert.ToBoolean(PlayerPrefs.GetString("fS"));
            Screen.fullScreen = Convert.ToBoolean(PlayerPrefs.GetString("fS"));
        }
    }

    public void SetResolution(int resolutionIndex)
    {
        if(vr)return;
        // resolutionIndex must lie within resolutions, which InitializeManager fills; the current
        // full-screen mode is kept.
        Resolution resolution = resolutions[resolutionIndex];
        currentResolutionIndex = resolutionIndex;
        PlayerPrefs.SetInt("currentResolution", currentResolutionIndex);
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
        Debug.Log(Screen.currentResolution);
        
    }

}
