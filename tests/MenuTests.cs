/*
 * The tests drive the menu scene (build index 0) through the objects Scenes.ui exposes: screens,
 * scene loading, the course list, audio and video settings, field of view and translation. They
 * check UI state, engine settings and PlayerPrefs. Persistence is checked by reloading the menu
 * with Host.Load and reading the controls again. Some tests move on into the course scene to see
 * that the chosen course, language or pause state carries over.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>J7–J12: menu screens, scenes, the course list, starting a course, sound, video, language.</summary>
public class MenuTests : World
{
    /// <summary>
    /// Read again on every access, so after a reload it gives the new scene's objects.
    /// </summary>
    static Scenes.Ui Ui => Scenes.ui;

    void OpenMenu()
    {
        Host.Load(0);
        Host.Frames(2);
    }

    /// <summary>
    /// Text of a control's first child, where buttons keep their label.
    /// </summary>
    static string Label(Component c) => c.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void J7_ScreensModesExitAndVersion()
    {
        // Set before the menu loads, so the saved windowed mode is applied at start and the toggle
        // shows it.
        PlayerPrefs.SetString("fS", "False");
        OpenMenu();
        var settings = Ui.settings;
        Assert.False(Screen.fullScreen);
        Assert.False(Ui.fullScreen.isOn);
        Assert.Equal("V" + Application.version, Ui.versionText.text);

        settings.SettingsScreen();
        Assert.True(Ui.settingsScreen.activeSelf);
        Assert.False(Ui.mainScreen.activeSelf);
        // CourseScreen(true) selects the knowledge check and CourseScreen(false) the learning
        // mode; the title and the lesson description follow.
        settings.CourseScreen(true);
        Assert.Equal("Проверка знаний", Ui.courseTitle.text);
        Assert.Contains("Проверка знаний", Ui.gm.GetLessonDescription());
        settings.CourseScreen(false);
        Assert.Equal("Режим обучения", Ui.courseTitle.text);
        Assert.Contains("Режим обучения", Ui.gm.GetLessonDescription());
        settings.EquipmentScreen();
        Assert.True(Ui.equipmentScreen.activeSelf);
        Assert.False(Ui.courseScreen.activeSelf);
        settings.MainScreen();
        Assert.True(Ui.mainScreen.activeSelf);

        // The learn button's colour is kept, because AllowExit must give the check button that
        // same colour back after DisallowExit greyed it.
        Color active = Ui.learnButton.GetComponent<Image>().color;
        // DisallowExit is the in-lesson state: exit hidden, stop shown, mode buttons disabled.
        settings.DisallowExit();
        Assert.False(Ui.exitButton.activeSelf);
        Assert.True(Ui.stopCourseButton.activeSelf);
        Assert.False(Ui.learnButton.enabled);
        Assert.Equal(Color.grey, Ui.checkButton.GetComponent<Image>().color);
        settings.AllowExit();
        Assert.True(Ui.exitButton.activeSelf);
        Assert.True(Ui.checkButton.enabled);
        Assert.Equal(active, Ui.checkButton.GetComponent<Image>().color);

        Ui.lessonInfo.text = "x";
        Ui.lessonInfo.transform.parent.gameObject.SetActive(true);
        // HideLessonInfo clears the text and hides the panel that holds it.
        settings.HideLessonInfo();
        Assert.Equal("", Ui.lessonInfo.text);
        Assert.False(Ui.lessonInfo.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void SceneManagerLoadsByBuildIndexAndExits()
    {
        OpenMenu();
        var scenes = SceneManagerScript.instance;
        scenes.MainScene();
        Host.Frame();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // Unity's bool conversion on the object shows the scene manager survived the load.
        Assert.True(scenes);
        scenes.MenuScene();
        Host.Frame();
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Host.Frame();
        // After coming back to the menu, one SceneManagerScript is left, not the carried one plus
        // the scene's own.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SceneManagerScript>());
        GameManager.courseNumber = 0;
        // InfoScene with course 0 also opens build index 1.
        scenes.InfoScene();
        Host.Frame();
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Host.Load(0);
        Host.Frames(2);
        Ui.exitButton.GetComponent<Button>().onClick.Invoke();
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void J8_OneButtonPerCourseWithItsIndexesAndGroupColours()
    {
        OpenMenu();
        var courses = Ui.gm.courses;
        // The list keeps two children ahead of the course buttons, so course i is child i + 2.
        Assert.Equal(2 + courses.Length, Ui.courseList.childCount);
        for (int i = 0; i < courses.Length; i++)
        {
            var button = Ui.courseList.GetChild(i + 2);
            var template = button.GetComponent<CourseSelectionTemplateScript>();
            Assert.True(button.gameObject.activeSelf);
            Assert.Equal(courses[i].courseName, Label(button));
            // Each button's template keeps the course's local index, scene index and time limit.
            Assert.Equal((courses[i].localIndex, courses[i].sceneIndex, courses[i].timeInSecondsToPass), (template.localIndex, template.sceneIndex, template.timeLimit));
        }
        // The first two courses are coloured green and cyan by their group.
        Assert.Equal(Color.green, Ui.courseList.GetChild(2).GetChild(0).GetComponent<TextMeshProUGUI>().color);
        Assert.Equal(Color.cyan, Ui.courseList.GetChild(3).GetChild(0).GetComponent<TextMeshProUGUI>().color);
    }

    [Fact]
    public void J9_ACourseButtonLoadsTheSceneAndStartsItsLesson()
    {
        OpenMenu();
        Ui.settings.CourseScreen(true);
        // Child 3 is the second course; in knowledge-check mode its info reads name, mode and a 60
        // s limit, and courseNumber becomes 1.
        Ui.courseList.GetChild(3).GetComponent<Button>().onClick.Invoke();
        Assert.Equal(1, GameManager.courseNumber);
        Assert.Equal("Выход из щитовой" + Environment.NewLine + "Проверка знаний" + Environment.NewLine + "Время: 60 с", Ui.lessonInfo.text);
        Assert.True(Ui.lessonInfo.transform.parent.gameObject.activeSelf);
        Host.Frames(3);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        var course = Scenes.course;
        // The lesson with local index 1 is active with a single task, and the task bar shows it as
        // lesson #2.
        Assert.Equal((0, 1, true), (course.ts.progress, course.ts.taskLength, course.ts.hardCore));
        Assert.True(course.lessons.GetChild(1).gameObject.activeSelf);
        Assert.False(course.lessons.GetChild(0).gameObject.activeSelf);
        Assert.Contains("Старт урока #2", Scenes.ui.taskBar.GetChild(2).GetComponent<TextMeshProUGUI>().text);
        Assert.False(Scenes.ui.exitButton.activeSelf);

        // in the course scene the same scene is not loaded again
        Scenes.ui.gm.LoadCourseSceneBased(1, 0);
        Assert.True(course.lessons.GetChild(0).gameObject.activeSelf);
        Assert.False(course.lessons.GetChild(1).gameObject.activeSelf);
        Host.Frame();
        Assert.Same(course, Scenes.course);
    }

    [Fact]
    public void EscapeDuringALessonPausesAndHideSetResumes()
    {
        Host.Load(1);
        Host.Frames(2);
        // Escape with no lesson started leaves the time scale at 1.
        Press(KeyCode.Escape);
        Assert.Equal(1f, Time.timeScale);
        Ui.gm.LoadCourseSceneBased(1, 0);
        // HideSet is called first, and the next Escape opens the pause menu and stops time;
        // HideSet then closes it and restores the time scale.
        Ui.gm.HideSet();
        Press(KeyCode.Escape);
        Assert.True(Scenes.course.pauseMenu.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Ui.gm.HideSet();
        Assert.False(Scenes.course.pauseMenu.activeSelf);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void J10_SlidersSetTheMixersAndAreSaved()
    {
        OpenMenu();
        Ui.audio.soundSlider.value = 0.5f;
        Ui.audio.musicSlider.value = 0.1f;
        Assert.True(Ui.soundMixer.GetFloat("SoundLevel", out float sound));
        // Slider values become decibels as 20·log10(v): 0.5 gives about -6.02 dB and 0.1 gives -20
        // dB.
        Assert.Equal(Mathf.Log10(0.5f) * 20, sound, 3);
        Assert.True(Ui.musicMixer.GetFloat("SoundLevel", out float music));
        Assert.Equal(-20f, music, 3);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("sounds"));

        Host.Load(0);
        Host.Frames(2);
        Assert.Equal(0.5f, Ui.audio.soundSlider.value);
        Assert.Equal(0.1f, Ui.audio.musicSlider.value, 4);
        // Reset sets both sliders and saved values to 1, that is 0 dB, and a reload keeps them.
        Ui.audio.ResetSettings();
        Ui.soundMixer.GetFloat("SoundLevel", out sound);
        Ui.musicMixer.GetFloat("SoundLevel", out music);
        Assert.Equal((0f, 0f), (sound, music));
        Assert.Equal((1f, 1f), (Ui.audio.soundSlider.value, Ui.audio.musicSlider.value));
        Assert.Equal((1f, 1f), (PlayerPrefs.GetFloat("sounds"), PlayerPrefs.GetFloat("music")));

        Host.Load(0);
        Host.Frames(2);
        Ui.soundMixer.GetFloat("SoundLevel", out sound);
        Ui.musicMixer.GetFloat("SoundLevel", out music);
        Assert.Equal((1f, 1f, 0f, 0f), (Ui.audio.soundSlider.value, Ui.audio.musicSlider.value, sound, music));

        // disabled and enabled again, the sliders still set and save
        Ui.audio.enabled = false;
        Ui.audio.enabled = true;
        Ui.audio.musicSlider.value = 0.1f;
        Ui.musicMixer.GetFloat("SoundLevel", out music);
        Assert.Equal(-20f, music, 3);
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("music"), 4);
    }

    [Fact]
    public void J11_VideoSettingsAreAppliedSavedAndReset()
    {
        OpenMenu();
        // Resolution options list Screen.resolutions in order as "width x height".
        Assert.Equal(Screen.resolutions.Select(r => r.width + " x " + r.height), Ui.resolution.options.Select(o => o.text));
        Ui.resolution.value = 1;
        Assert.Equal(Screen.resolutions[1].width, Screen.currentResolution.width);
        Assert.Equal(1, PlayerPrefs.GetInt("currentResolution"));
        Ui.quality.value = 0;
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Ui.vSync.value = 1;
        Assert.Equal((1, 1), (QualitySettings.vSyncCount, PlayerPrefs.GetInt("VSync")));
        Ui.fullScreen.isOn = false;
        Assert.Equal("False", PlayerPrefs.GetString("fS"));

        Host.Load(0);
        Host.Frames(2);
        Assert.Equal(1, Ui.resolution.value);
        Assert.False(Screen.fullScreen);
        Ui.video.ResetSettings();
        Assert.True(Screen.fullScreen);
        // Reset applies full screen, saves the last resolution index and sets vSync to 1.
        Assert.Equal(Screen.resolutions.Length - 1, PlayerPrefs.GetInt("currentResolution"));
        Assert.Equal(1, QualitySettings.vSyncCount);
        Ui.quality.value = 2;
    }

    [Fact]
    public void TheVrFlagTurnsVideoSettingsOff()
    {
        QualitySettings.vSyncCount = 1;
        PlayerPrefs.SetInt("VSync", 1);
        VideoManager video = null;
        Host.Build(() =>
        {
            video = Scenes.Go("Video").AddComponent<VideoManager>();
            // The flag is set before the component starts, and at start it sets vSync to 0.
            Scenes.Set(video, "vr", true);
        });
        Host.Frame();
        Assert.Equal(0, QualitySettings.vSyncCount);
        Screen.fullScreen = true;
        // With the flag on, SetFullScreen and ResetSettings leave full screen as it is and save no
        // "fS" key.
        video.SetFullScreen(false);
        video.ResetSettings();
        Assert.True(Screen.fullScreen);
        Assert.False(PlayerPrefs.HasKey("fS"));
    }

    [Fact]
    public void J11_FieldOfViewFromTheSliderTheWheelAndTheMiddleButton()
    {
        // The saved value is applied at load to both the slider and the camera.
        PlayerPrefs.SetFloat("FOV", 90);
        OpenMenu();
        Assert.Equal((90f, 90f), (Ui.fovSlider.value, Ui.camera.fieldOfView));
        Ui.fovSlider.value = 99;
        Assert.Equal(99f, PlayerPrefs.GetFloat("FOV"));
        // Scrolling down for three frames takes 99 to 100 and no higher; scrolling up for three
        // frames takes 100 to 97. The middle button returns the camera to the slider's 99.
        Input.SetAxis("Mouse ScrollWheel", -1);
        Host.Frames(3);
        Assert.Equal(100f, Ui.camera.fieldOfView);
        Input.SetAxis("Mouse ScrollWheel", 1);
        Host.Frames(3);
        Assert.Equal(97f, Ui.camera.fieldOfView);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Press(KeyCode.Mouse2);
        Assert.Equal(99f, Ui.camera.fieldOfView);
    }

    [Fact]
    public void J12_LocalizeTranslatesMenuTaskBarCoursesFontsAndPictures()
    {
        OpenMenu();
        var materials = new[] { new Material(), new Material() };
        // Set returns the component, so the two fields are set in one chain; the poster then swaps
        // its material by language index.
        Scenes.Set(Scenes.Set(Ui.poster.GetComponent<TextureChanger>(), "ReplaceMaterial", true), "materials", materials);
        Assert.Equal("Обучение", Label(Ui.learnButton));
        // Language 1 changes labels, fonts, the task bar, course names and the poster, and is
        // saved under "Lang".
        Ui.language.value = 1;
        Assert.Equal("Learning", Label(Ui.learnButton));
        Assert.Equal("Latin", Ui.learnButton.GetComponentInChildren<TextMeshProUGUI>().font.name);
        Assert.Equal("Tasks", Ui.taskBar.GetChild(7).GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Choose a course in the menu", Ui.taskBar.GetChild(0).GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Switchboard check", Label(Ui.courseList.GetChild(2)));
        Assert.Same(Ui.posterSprites[1], Ui.poster.sprite);
        Assert.Same(materials[1], Ui.poster.material);
        Assert.Equal(1, PlayerPrefs.GetInt("Lang"));

        Ui.learnButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "changed";
        // JustTranslate rewrites a changed label from the current language.
        Ui.translator.JustTranslate();
        Assert.Equal("Learning", Label(Ui.learnButton));

        Ui.courseList.GetChild(2).GetComponent<Button>().onClick.Invoke();
        // The language chosen in the menu stays in force in the course scene, where step tasks and
        // hints are translated.
        Host.Frames(100);
        Assert.Equal(1, Ui.language.value);
        Assert.Equal("Learning", Label(Ui.learnButton));
        Assert.Equal("Walk to the board", Ui.taskBar.GetChild(0).GetComponent<TextMeshProUGUI>().text);
        Scenes.course.player.transform.position = new Vector3(0, 0, 5);
        Host.Frames(50);
        Assert.Equal("Take the key", Ui.taskBar.GetChild(0).GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("-The key is on the wall", Ui.taskBar.GetChild(3).GetComponent<TextMeshProUGUI>().text);
        // A step's Info joins its two translated lines with an underscore.
        Assert.Equal("Take the key_The board needs it", Scenes.course.steps[1].t[0].Info);
        // Localize(0) goes back to Russian and its Cyrillic font.
        Ui.translator.Localize(0);
        Assert.Equal("Подойдите к щиту", Scenes.course.steps[0].currentTask);
        Assert.Equal("Cyrillic", Ui.taskBar.GetChild(0).GetComponent<TextMeshProUGUI>().font.name);

        // language files with CRLF line ends, one line more and a final newline
        string dir = Path.Combine(data, "Assets/Resources/Lang2"), current = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(dir);
        foreach (var f in Directory.GetFiles(Path.Combine(Scenes.Root(), "Assets/Resources/Lang2")))
            File.WriteAllText(Path.Combine(dir, Path.GetFileName(f)), File.ReadAllText(f).Replace("\n", "\r\n") + "\r\nmore;x;y\r\n");
        Directory.SetCurrentDirectory(data);
        try { OpenMenu(); }
        finally { Directory.SetCurrentDirectory(current); }
        Ui.language.value = 1;
        Assert.Equal("Learning", Label(Ui.learnButton));
        Assert.Equal("Tasks", Ui.taskBar.GetChild(7).GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Switchboard check", Label(Ui.courseList.GetChild(2)));
    }
}
