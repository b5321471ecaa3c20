/*
 * Switches the menu between its main, settings, course, equipment and info views by toggling panel
 * objects, with canv kept active in each view. While a course runs, it locks the learning and test
 * mode buttons and greys them out, and restores the colour read at Start when they are unlocked.
 * It also applies a stored full-screen setting and shows the application version.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    private GameManager gm;
    public Toggle fullScreenToggle;
    public TMP_Dropdown resolutionDD;
    public TMP_Dropdown qualityDD;
    [SerializeField] private GameObject main, settings, course, canv;
    [SerializeField] private GameObject equipmentScreen;
    [SerializeField] private TextMeshProUGUI versionText;
    [SerializeField] private GameObject exitButton;
    [SerializeField] private GameObject stopCourseButton;
    [SerializeField] private TextMeshProUGUI lessonInfo;
    [SerializeField] private Button learnModeButton;
    [SerializeField] private Button hardModeButton;
    private Color activeButtonsColor;

    private void Start()
    {  
        gm = FindObjectOfType<GameManager>();
        // The learn button's starting colour is cached so that AllowEnterAnyMode can restore both
        // buttons to it.
        activeButtonsColor = learnModeButton.GetComponent<Image>().color;
        // The "fS" value is a string parsed by Convert.ToBoolean, so it must read "True" or
        // "False". When the key is missing, the current screen mode is kept.
        if (PlayerPrefs.HasKey("fS")) Screen.fullScreen = System.Convert.ToBoolean(PlayerPrefs.GetString("fS"));
        fullScreenToggle.isOn = Screen.fullScreen;
        
        versionText.text = "V" + Application.version;
    }

    /// <summary>
    /// During a course the exit button is swapped for a stop-course button and the mode buttons are
    /// locked. AllowExit reverses all three changes.
    /// </summary>
    public void DisallowExit()
    {
        exitButton.SetActive(false);
        stopCourseButton.SetActive(true);
        DisallowReenterAnyMode();
    }

    /// <summary>
    /// Hides every panel except canv, including main, so only content outside these panels stays
    /// visible.
    /// </summary>
    public void ShowInfo()
    {
        equipmentScreen.SetActive(false);
        canv.SetActive(true);
        settings.SetActive(false);
        course.SetActive(false);
        main.SetActive(false);
    }

    public void DisallowReenterAnyMode()
    {
        // Disabling the Button component blocks clicks, while the greyed image stays on screen.
        learnModeButton.enabled = false;
        hardModeButton.enabled = false;
        hardModeButton.GetComponent<Image>().color = Color.grey;
        learnModeButton.GetComponent<Image>().color = Color.grey;
    }

    public void AllowEnterAnyMode()
    {
        learnModeButton.enabled = true;
        hardModeButton.enabled = true;
        learnModeButton.GetComponent<Image>().color = activeButtonsColor;
        hardModeButton.GetComponent<Image>().color = activeButtonsColor;
    }

    public void AllowExit()
    {
        stopCourseButton.SetActive(false);
        exitButton.SetActive(true);
        AllowEnterAnyMode();
    }

    public void MainScreen()
    {
        equipmentScreen.SetActive(false);
        canv.SetActive(true);
        settings.SetActive(false);
        course.SetActive(false);
        main.SetActive(true);
        versionText.text = "V" + Application.version;
    }
    public void SettingsScreen()
    {
        equipmentScreen.SetActive(false);
        canv.SetActive(true);
        main.SetActive(false);
        course.SetActive(false);
        settings.SetActive(true);
    }
    public void CourseScreen(bool isHardCore)
    {
        equipmentScreen.SetActive(false);
        // GameManager receives the mode before the course panel is shown.
        gm.SetHardCoreInGM(isHardCore);
        canv.SetActive(true);
        main.SetActive(false);
        settings.SetActive(false);
        course.SetActive(true);
        // The first child of course holds the title text, set to "Knowledge check" in test mode
        // and "Learning mode" otherwise.
        if (isHardCore)
        {
            course.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Проверка знаний";
        }
        else
        {
            course.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Режим обучения";
        }
    }

    public void HideLessonInfo()
    {
        lessonInfo.text = string.Empty;
        // The text's parent object is hidden along with the cleared text.
        lessonInfo.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves the panels in the same state as ShowInfo.
    /// </summary>
    public void AuthScreen()
    {
        equipmentScreen.SetActive(false);
        canv.SetActive(true);
        main.SetActive(false);
        settings.SetActive(false);
        course.SetActive(false);
    }

    /// <summary>
    /// Unlike the other views, this one leaves equipmentScreen on.
    /// </summary>
    public void EquipmentScreen()
    {
        canv.SetActive(true);
        main.SetActive(false);
        settings.SetActive(false);
        course.SetActive(false);
        equipmentScreen.SetActive(true);
    }
}
