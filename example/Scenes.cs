// The scenes that the engine would load, built from the game's own classes and registered with the
// engine stand-in by build index: 0 the menu, 1 the course scene. Tests build them the same way.
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

/// <summary>
/// Holds the objects of the most recently built scene in static fields. Each build replaces ui,
/// while menu is set only by scene 0 and course only by scene 1.
/// </summary>
public static class Scenes
{
    /// <summary>The parts of the menu that both scenes hold.</summary>
    public class Ui
    {
        public GameManager gm;
        public SettingsMenu settings;
        public GameObject mainScreen, settingsScreen, courseScreen, equipmentScreen, exitButton, stopCourseButton;
        public Button learnButton, checkButton;
        public TextMeshProUGUI courseTitle, versionText, lessonInfo;
        public Transform courseList;
        public AudioManager audio;
        public AudioMixer soundMixer, musicMixer;
        public VideoManager video;
        public FOVSetter fov;
        public Camera camera;
        public Toggle fullScreen;
        public TMP_Dropdown resolution, quality, language;
        public Slider vSync, fovSlider;
        public SceneTranslator translator;
        public TMP_FontAsset[] fonts;
        public SpriteRenderer poster;
        public Sprite[] posterSprites;
        public Transform taskBar;
    }

    /// <summary>
    /// Only the menu scene fills this; in the course scene the last menu object stays in place.
    /// </summary>
    public class Menu
    {
        public AuthScript auth;
        public InputField signInName, signInPass, signUpName, signUpPass;
        public Button signInButton, signUpButton, logOutButton, adminButton;
        public GameObject signIn, signUp, userList, infoScreen;
        public TextMeshProUGUI status, logged;
        public Transform rows, courseRows;
        public UListScript list;
        public GameObject prefabs;
    }

    /// <summary>
    /// Filled only by the course scene. The steps array is ordered as the builder creates the
    /// steps, with the extra-check step last.
    /// </summary>
    public class Course
    {
        public TaskSystem ts;
        public LoggerScript logger;
        public TextMeshProUGUI violations;
        public GameObject player, brokenGlass, heat, helmet, pauseMenu, inventoryPanel;
        public Transform lessons, inventory;
        public TEV3[] steps;
        public EquipmentItemScript helmetItem;
        public PlayableDirector director;
    }

    /// <summary>
    /// After scene 1 is built, menu still points at the objects of the earlier menu scene until
    /// scene 0 is built again.
    /// </summary>
    public static Ui ui;
    public static Menu menu;
    public static Course course;
    /// <summary>
    /// A single signal asset shared by every build: Register stores it in the resources table under
    /// "mainSignal", and BuildCourse gives it a reaction on the director's signal receiver.
    /// </summary>
    public static readonly SignalAsset mainSignal = ScriptableObject.CreateInstance<SignalAsset>();

    /// <summary>The folder that holds Assets/Resources/Lang2: this one, or the nearest one above the program.</summary>
    public static string Root()
    {
        // The search goes up from the current directory first and falls back to the program's base
        // directory. The first ancestor that holds the folder wins, and a
        // DirectoryNotFoundException is thrown when neither chain finds it.
        for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "Assets/Resources/Lang2"))) return d.FullName;
        for (var d = new DirectoryInfo(System.AppContext.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "Assets/Resources/Lang2"))) return d.FullName;
        throw new DirectoryNotFoundException("Assets/Resources/Lang2");
    }

    /// <summary>
    /// Reads the whole CSV on every call and runs the folder search again each time.
    /// </summary>
    public static TextAsset Lang(string file) => new TextAsset(File.ReadAllText(Path.Combine(Root(), "Assets/Resources/Lang2", file)));

    public static void Register()
    {
        // Stores builders instead of building anything here; the host runs a builder when its
        // index is loaded. Both scenes first build the shared UI, which the menu and course
        // builders then depend on.
        Host.scenes[0] = () => { BuildUi(false); BuildMenu(); };
        Host.scenes[1] = () => { BuildUi(true); BuildCourse(); };
        Resources.assets["mainSignal"] = mainSignal;
    }

    // ---- what the engine's loader does: serialized fields set by name, objects with components

    public static T Set<T>(T target, string field, object value)
    {
        // Looks up an instance field by its exact name, public or not. If no such field exists on
        // the runtime type, GetField returns null and SetValue then throws, so every name here has
        // to match the game class. The target is returned so calls can be chained.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    public static GameObject Go(string name, Transform parent = null, string tag = "Untagged", bool active = true)
    {
        // The tag is set before parenting and the active flag last. SetParent with false keeps the
        // new object's local transform.
        var go = new GameObject(name) { tag = tag };
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static TextMeshProUGUI Tmp(string name, Transform parent, string text = "", string id = null)
    {
        // The id is stored in a UUID component on the text's own object.
        var t = Go(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        if (id != null) Set(t.gameObject.AddComponent<UUID>(), "id", id);
        return t;
    }

    public static Text Txt(string name, Transform parent, string text = "")
    {
        var t = Go(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The Image comes before the Button on the same object. When a label is given, it is a child
    /// named "Label", and the id sits on that label rather than on the button.
    /// </summary>
    public static Button Btn(string name, Transform parent, UnityAction onClick = null, string label = null, string id = null)
    {
        var go = Go(name, parent);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        if (onClick != null) b.onClick.AddListener(onClick);
        if (label != null) Tmp("Label", go.transform, label, id);
        return b;
    }

    static Slider Sld(string name, Transform parent, float min, float max)
    {
        var s = Go(name, parent).AddComponent<Slider>();
        s.minValue = min;
        s.maxValue = max;
        return s;
    }

    static TMP_Dropdown Dd(string name, Transform parent, params string[] options)
    {
        var d = Go(name, parent).AddComponent<TMP_Dropdown>();
        // Options keep their given order, so index 0 is the first string passed in.
        d.AddOptions(new System.Collections.Generic.List<string>(options));
        return d;
    }

    static InputField Field(string name, Transform parent) => Go(name, parent).AddComponent<InputField>();

    // ---- the menu, settings, course list and translators that both scenes hold

    static void BuildUi(bool courseScene)
    {
        // Each build starts from a fresh Ui, so references kept from an earlier scene are not
        // updated.
        ui = new Ui();
        var gmGo = Go("GameManager", null, "GM");
        ui.gm = gmGo.AddComponent<GameManager>();
        // Both courses load scene index 1 and differ by localIndex. The second course has a
        // 60-second limit, while the first has 0.
        ui.gm.courses = new[]
        {
            new GameManager.Course { courseName = "Осмотр щитовой", localIndex = 0, sceneIndex = 1, timeInSecondsToPass = 0 },
            new GameManager.Course { courseName = "Выход из щитовой", localIndex = 1, sceneIndex = 1, timeInSecondsToPass = 60 }
        };

        var camGo = Go("Main Camera");
        ui.camera = camGo.AddComponent<Camera>();
        var canvas = Go("MenuCanvas").transform;
        canvas.gameObject.AddComponent<Canvas>();
        var canv = Go("Menu", canvas).transform;
        ui.mainScreen = Go("Main", canv).gameObject;
        // Only the settings and equipment screens start hidden; the main and course screens start
        // active.
        ui.settingsScreen = Go("Settings", canv, active: false);
        ui.courseScreen = Go("Courses", canv);
        ui.equipmentScreen = Go("Equipment", canv, active: false);
        var lessonInfoPanel = Go("LessonInfo", canvas, active: false).transform;
        ui.lessonInfo = Tmp("Text", lessonInfoPanel);

        var settings = ui.settings = Go("SettingsMenu", canvas).AddComponent<SettingsMenu>();
        // Both buttons open the course screen; the learn button passes false and the check button
        // passes true.
        ui.learnButton = Btn("Learn", ui.mainScreen.transform, () => settings.CourseScreen(false), "Обучение", "menu.learn");
        ui.checkButton = Btn("Check", ui.mainScreen.transform, () => settings.CourseScreen(true), "Проверка знаний", "menu.check");
        Btn("SettingsButton", ui.mainScreen.transform, settings.SettingsScreen, "Настройки", "menu.settings");
        Btn("EquipmentButton", ui.mainScreen.transform, settings.EquipmentScreen, "Снаряжение", "menu.equipment");
        ui.exitButton = Btn("Exit", ui.mainScreen.transform, null, "Выход", "menu.exit").gameObject;
        ui.stopCourseButton = Btn("StopCourse", ui.mainScreen.transform, null, "Прервать урок", "menu.stop").gameObject;
        // The stop-course button starts hidden.
        ui.stopCourseButton.SetActive(false);
        ui.versionText = Tmp("Version", ui.mainScreen.transform);
        var settingsBack = Btn("Back", ui.settingsScreen.transform, settings.MainScreen, "Назад", "menu.back");

        ui.fullScreen = Go("FullScreen", ui.settingsScreen.transform).AddComponent<Toggle>();
        ui.resolution = Dd("Resolution", ui.settingsScreen.transform);
        ui.quality = Dd("Quality", ui.settingsScreen.transform, "Низкое", "Среднее", "Высокое");
        ui.vSync = Sld("VSync", ui.settingsScreen.transform, 0, 1);
        ui.fovSlider = Sld("FOV", ui.settingsScreen.transform, 40, 100);
        ui.language = Dd("Language", ui.settingsScreen.transform, "Русский", "English");
        // These names must match SettingsMenu's fields exactly; Set is used because the fields are
        // reached by name, not through properties.
        Set(settings, "main", ui.mainScreen);
        Set(settings, "settings", ui.settingsScreen);
        Set(settings, "course", ui.courseScreen);
        Set(settings, "canv", canv.gameObject);
        Set(settings, "equipmentScreen", ui.equipmentScreen);
        Set(settings, "versionText", ui.versionText);
        Set(settings, "exitButton", ui.exitButton);
        Set(settings, "stopCourseButton", ui.stopCourseButton);
        Set(settings, "lessonInfo", ui.lessonInfo);
        Set(settings, "learnModeButton", ui.learnButton);
        Set(settings, "hardModeButton", ui.checkButton);
        settings.fullScreenToggle = ui.fullScreen;
        settings.resolutionDD = ui.resolution;
        settings.qualityDD = ui.quality;

        var managers = Go("Managers", canvas);
        ui.audio = managers.AddComponent<AudioManager>();
        ui.audio.soundSlider = Sld("Sounds", ui.settingsScreen.transform, 0.0001f, 1);
        ui.audio.musicSlider = Sld("Music", ui.settingsScreen.transform, 0.0001f, 1);
        // Each mixer object is shared between the audio manager and the Ui record, so either
        // reference sees the same mixer.
        ui.audio.audioMixer = ui.soundMixer = new AudioMixer();
        ui.audio.musicMixer = ui.musicMixer = new AudioMixer();
        ui.video = managers.AddComponent<VideoManager>();
        ui.video.resolutionDropDown = ui.resolution;
        ui.video.qualityDropDown = ui.quality;
        Set(ui.video, "VSyncSlider", ui.vSync);
        Set(ui.video, "limitFPSToggle", Go("LimitFps", ui.settingsScreen.transform).AddComponent<Toggle>());
        // Toggling full screen goes straight to the video manager.
        ui.fullScreen.onValueChanged.AddListener(ui.video.SetFullScreen);
        ui.fov = managers.AddComponent<FOVSetter>();
        Set(ui.fov, "cameras", new[] { ui.camera });
        Set(ui.fov, "slider", ui.fovSlider);

        // course list: a title and the template come before the buttons that the spawner adds
        ui.courseTitle = Tmp("Title", ui.courseScreen.transform);
        // The list's children are in creation order: 0 the header, 1 the hidden template, and from
        // 2 on the spawned buttons. The walk-through relies on that order.
        ui.courseList = Go("List", ui.courseScreen.transform).transform;
        Tmp("Text", Go("Header", ui.courseList).transform, "Курсы");
        var template = Go("Template", ui.courseList, active: false);
        template.AddComponent<Image>();
        template.AddComponent<Button>();
        Tmp("Text", template.transform);
        Set(template.AddComponent<CourseSelectionTemplateScript>(), "currentLessonText", ui.lessonInfo);
        var spawner = ui.courseList.gameObject.AddComponent<CourseButtonSpawner>();
        Set(spawner, "template", template);
        // The spawner is given the course count, so it spawns one button per course.
        Set(spawner, "length", ui.gm.courses.Length);
        // The groups colour buttons by index: index 0 green and index 1 cyan.
        ui.courseList.gameObject.AddComponent<CourseButtonGroupColorSetter>().groups = new[]
        {
            new CourseButtonGroupColorSetter.CourseButtonGroup { c = Color.green, startIndex = 0, endIndex = 0 },
            new CourseButtonGroupColorSetter.CourseButtonGroup { c = Color.cyan, startIndex = 1, endIndex = 1 }
        };

        // the task bar: 0 task, 1 info, 2 log, 3 sub-task, 4 panel (1 background, 2 progress with its slider)
        var uts = Go("UTS", null, "UTS").transform;
        // Beyond the indices named above, 5 is the info label, 6 the log label and 7 the header.
        // The course scene appends its violations text as child 8.
        ui.taskBar = Go("TaskBar", uts, "TaskBar").transform;
        ui.taskBar.gameObject.AddComponent<Image>();
        var mainTask = Tmp("Task", ui.taskBar);
        var info = Tmp("Info", ui.taskBar);
        var log = Tmp("Log", ui.taskBar);
        var subTask = Tmp("SubTask", ui.taskBar);
        var panel = Go("Panel", ui.taskBar).transform;
        Go("Icon", panel).AddComponent<Image>();
        Go("Back", panel).AddComponent<Image>();
        var progress = Go("Progress", panel).transform;
        Tmp("Label", progress);
        // The progress slider exists but starts hidden.
        Sld("Slider", progress, 0, 1).gameObject.SetActive(false);
        var infoLabel = Tmp("InfoLabel", ui.taskBar);
        var logLabel = Tmp("LogLabel", ui.taskBar);
        var header = Tmp("Header", ui.taskBar);

        // language: menu texts, task bar and steps, course buttons, pictures, the stats page
        ui.fonts = new[] { new TMP_FontAsset { name = "Cyrillic" }, new TMP_FontAsset { name = "Latin" } };
        var stats = Go("Stats", canvas).transform;
        Tmp("Title", stats, "Статистика", "stats.title");
        ui.posterSprites = new[] { new Sprite { name = "poster-ru" }, new Sprite { name = "poster-en" } };
        var posterGo = Go("Poster", canvas);
        ui.poster = posterGo.AddComponent<SpriteRenderer>();
        var changer = posterGo.AddComponent<TextureChanger>();
        Set(changer, "spriteToChange", ui.poster);
        Set(changer, "sprites", ui.posterSprites);
        var translators = Go("Translators");
        var menuTranslator = translators.AddComponent<TMPTranslator>();
        // This translator covers the whole menu canvas, while the second one below covers only the
        // stats page.
        menuTranslator.menuSource = canvas;
        menuTranslator.menuTextAsset = Lang("MainMenu.csv");
        menuTranslator.fonts = ui.fonts;
        var tasks = translators.AddComponent<TasksTranslator>();
        tasks.mainTaskgui = mainTask; tasks.subTaskgui = subTask; tasks.infogui = info; tasks.loggui = log;
        tasks.iLabelgui = infoLabel; tasks.lLabelgui = logLabel; tasks.tasksHeader = header;
        tasks.fonts = ui.fonts;
        // In the course scene this creates the object tagged "Interactables" that BuildCourse
        // later finds by tag to hold its lessons, so BuildUi must run first.
        tasks.TEV3Source = Go(courseScene ? "Interactables" : "Lessons", null, courseScene ? "Interactables" : "Untagged").transform;
        tasks.mTextAsset = Lang("MainTasks.csv");
        tasks.sTextAsset = Lang("SubTasks.csv");
        tasks.iTextAsset = Lang("Info.csv");
        tasks.lTextAsset = Lang("Log.csv");
        tasks.beforeInitTestAsset = Lang("TaskBarStatic.csv");
        var buttons = translators.AddComponent<CourseButtonsTranslator>();
        buttons.holder = ui.courseList;
        buttons.fonts = ui.fonts;
        buttons.textSource = Lang("GM.csv");
        var pictures = translators.AddComponent<TextureTranslator>();
        pictures.array = new[] { changer };
        var statsTranslator = translators.AddComponent<TMPTranslator>();
        statsTranslator.menuSource = stats;
        statsTranslator.menuTextAsset = Lang("StatsPage.csv");
        statsTranslator.fonts = ui.fonts;
        // The scene translator drives all five translators, and changing the dropdown calls
        // Localize with the selected option index.
        var translator = ui.translator = translators.AddComponent<SceneTranslator>();
        translator.script = menuTranslator;
        translator.script2 = tasks;
        translator.script3 = buttons;
        translator.script4 = pictures;
        translator.script5 = statsTranslator;
        translator.langDD = ui.language;
        ui.language.onValueChanged.AddListener(translator.Localize);
    }

    // ---- the menu scene: sign-in and sign-up forms and the admin's user list

    static void BuildMenu()
    {
        // Runs after BuildUi(false), since it wires into ui.exitButton.
        menu = new Menu();
        var sceneManager = Go("SceneManager").AddComponent<SceneManagerScript>();
        // The exit button gets its listener only here, so in the course scene no listener is
        // attached to it by this code.
        ui.exitButton.GetComponent<Button>().onClick.AddListener(sceneManager.ExitApp);
        var canvas = Go("AuthCanvas").transform;
        var authGo = Go("Auth", canvas);
        var auth = menu.auth = authGo.AddComponent<AuthScript>();
        menu.signIn = Go("SignIn", canvas);
        menu.signInName = Field("Name", menu.signIn.transform);
        menu.signInPass = Field("Password", menu.signIn.transform);
        // The sign-in form starts active and the sign-up form hidden. Each form's button calls its
        // own auth method.
        menu.signInButton = Btn("SignInButton", menu.signIn.transform, auth.GetData, "Войти", "auth.signin");
        menu.signUp = Go("SignUp", canvas, active: false);
        menu.signUpName = Field("Name", menu.signUp.transform);
        menu.signUpPass = Field("Password", menu.signUp.transform);
        menu.signUpButton = Btn("SignUpButton", menu.signUp.transform, auth.SendToBase, "Зарегистрироваться", "auth.signup");
        menu.status = Tmp("Status", canvas);
        menu.logged = Tmp("Logged", canvas);
        menu.logOutButton = Btn("LogOut", canvas, auth.LogOut, "Выйти", "auth.logout");
        menu.adminButton = Btn("Admin", canvas, null, "Пользователи", "auth.users");
        // The admin button starts hidden, and AuthScript receives its GameObject through the
        // "adminButton" field.
        menu.adminButton.gameObject.SetActive(false);
        Set(auth, "signIn", menu.signIn);
        Set(auth, "signUp", menu.signUp);
        Set(auth, "signInName", menu.signInName);
        Set(auth, "signInPass", menu.signInPass);
        Set(auth, "signUpName", menu.signUpName);
        Set(auth, "signUpPass", menu.signUpPass);
        Set(auth, "adminButton", menu.adminButton.gameObject);
        auth.statusText = menu.status;
        auth.loggedText = menu.logged;
        auth.logOutButton = menu.logOutButton.gameObject;
        auth.aboveText = Go("Above", canvas);

        // the admin's user list opens with the admin button; its rows come from prefabs
        menu.prefabs = Go("Prefabs", null, active: false);
        menu.userList = Go("UserList", canvas, active: false);
        // One Canvas on the user list is handed as mainList to both the row button and the list
        // script.
        var listCanvas = menu.userList.AddComponent<Canvas>();
        menu.rows = Go("Rows", menu.userList.transform).transform;
        menu.infoScreen = Go("InfoScreen", canvas, active: false);
        var infoName = Txt("Name", menu.infoScreen.transform);
        var infoLastOnline = Txt("LastOnline", menu.infoScreen.transform);
        menu.courseRows = Go("Courses", menu.infoScreen.transform).transform;
        var coursePrefab = Go("CourseRow", menu.prefabs.transform);
        Txt("Name", coursePrefab.transform);
        Txt("Date", coursePrefab.transform, "-");
        Txt("Score", coursePrefab.transform, "-");
        var delPrefab = Go("DeleteButton", menu.prefabs.transform);
        delPrefab.AddComponent<Button>();
        // The row's children are 0 NameButton (with a Label text), 1 Details and 2 Unactive.
        // Details holds five texts, the fourth being LastOnline and the fifth Completed.
        var row = Go("UserRow", menu.prefabs.transform);
        row.AddComponent<Animator>();
        var nameButton = Go("NameButton", row.transform);
        nameButton.AddComponent<Button>();
        Txt("Label", nameButton.transform);
        var details = Go("Details", row.transform);
        Txt("NameTitle", details.transform, "Имя");
        Txt("LastOnlineTitle", details.transform, "Был в сети");
        Txt("CompletedTitle", details.transform, "Пройдено курсов");
        var lastOnlineSource = Txt("LastOnline", details.transform);
        Txt("Completed", details.transform);
        var unactive = Go("Unactive", row.transform, active: false);
        // The row's script sits on the name button and is wired to the shared info screen, the
        // course row prefab and the delete-button prefab.
        var rowButton = nameButton.AddComponent<userListButtonScript>();
        Set(rowButton, "unactive", unactive);
        Set(rowButton, "userName", infoName);
        Set(rowButton, "lastOnline", infoLastOnline);
        Set(rowButton, "lastOnlineSource", lastOnlineSource);
        Set(rowButton, "mainList", listCanvas);
        Set(rowButton, "infoScreen", menu.infoScreen);
        Set(rowButton, "coursePrefab", coursePrefab);
        Set(rowButton, "courseParent", menu.courseRows.gameObject);
        Set(rowButton, "delButtonPrefab", delPrefab);
        nameButton.GetComponent<Button>().onClick.AddListener(rowButton.ShowAdditionalInfo);
        var list = menu.list = menu.userList.AddComponent<UListScript>();
        Set(list, "prefab", row);
        Set(list, "uiList", menu.rows.gameObject);
        Set(list, "mainList", listCanvas);
        Set(list, "infoScreen", menu.infoScreen);
        Set(list, "courseClearableField", menu.courseRows.gameObject);
        Btn("Back", menu.infoScreen.transform, list.HideAdInfo, "Назад", "users.back");
        // The admin button only shows the user list; building the rows is left to the scripts
        // wired above.
        menu.adminButton.onClick.AddListener(() => menu.userList.SetActive(true));
    }

    // ---- the course scene: task system, player, lessons of steps, equipment, items, a danger zone

    public static TEV3 Step(Transform lesson, string id, TEV3.ActionType type, Vector3 at, string task, string sub = "", string info = "", string log = "")
    {
        // Places the step at a world position with a 2×2×2 trigger box. Its children are 0 Point,
        // 1 Actions, 2 Target and 3 Arrow (hidden). Each step gets exactly one TaskAction, whose
        // outline target is the Target child.
        var go = Go(id, lesson);
        go.transform.position = at;
        Set(go.AddComponent<UUID>(), "id", id);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2, 2, 2);
        Go("Point", go.transform);
        Go("Actions", go.transform);
        var target = Go("Target", go.transform);
        Go("Arrow", go.transform, active: false);
        var step = go.AddComponent<TEV3>();
        step.currentTask = task;
        step.t = new[] { new TEV3.TaskAction { type = type, stageName = sub, Info = info, log = log, OutlineTargets = new[] { target } } };
        return step;
    }

    public static TimelineAsset Clip(double seconds)
    {
        // Gives an empty timeline asset the stated duration in seconds.
        var clip = ScriptableObject.CreateInstance<TimelineAsset>();
        clip.duration = seconds;
        return clip;
    }

    static void BuildCourse()
    {
        course = new Course();
        // The course screen's parent is the "Menu" object, which the course scene uses as its
        // pause menu.
        var canvas = ui.courseScreen.transform.parent;
        course.pauseMenu = canvas.gameObject;
        Set(ui.gm, "pauseMenu", course.pauseMenu);
        // The Continue button exists only in the course scene and calls the same HideSet as the
        // walk-through.
        Btn("Continue", ui.mainScreen.transform, ui.gm.HideSet, "Продолжить", "menu.continue");

        var tsGo = Go("TaskSystem", null, "TaskSystem");
        course.ts = tsGo.AddComponent<TaskSystem>();
        course.logger = tsGo.AddComponent<LoggerScript>();
        // The task and sub-task texts are task-bar children 0 and 3, and the log is child 2.
        course.ts.taskText = ui.taskBar.GetChild(0).GetComponent<TextMeshProUGUI>();
        course.ts.subTaskText = ui.taskBar.GetChild(3).GetComponent<TextMeshProUGUI>();
        Set(course.ts, "background", ui.taskBar.GetComponent<Image>());
        // This adds a ninth task-bar child, index 8.
        course.violations = Tmp("Violations", ui.taskBar);
        Set(course.logger, "logField", ui.taskBar.GetChild(2).GetComponent<TextMeshProUGUI>());
        Set(course.logger, "violationsField", course.violations);

        var rdd = Go("Director", null, "RDD");
        course.director = rdd.AddComponent<PlayableDirector>();
        // The director's signal receiver reacts to the shared signal with an empty event.
        rdd.AddComponent<SignalReceiver>().AddReaction(mainSignal, new UnityEvent());

        // the player: camera first, overlays for the danger zones, the helmet that equipment puts on
        course.player = Go("Player", null, "Player");
        // The player's Rigidbody and 1×2×1 box let Unity's physics report trigger contacts with
        // the step and zone boxes.
        course.player.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        course.player.AddComponent<Rigidbody>();
        var eyes = Go("Camera", course.player.transform);
        eyes.AddComponent<Camera>();
        eyes.AddComponent<Cinemachine.CinemachineBrain>();
        course.brokenGlass = Go("BrokenGlass", course.player.transform, active: false);
        course.heat = Go("HeatDistortion", course.player.transform, active: false);
        course.helmet = Go("Helmet", course.player.transform, active: false);
        var ground = course.player.AddComponent<GroundCheckScript>();
        Set(ground, "brokenGlass", course.brokenGlass);
        Set(ground, "heatDistortion", course.heat);
        var reset = course.player.AddComponent<ResetTransform>();
        Set(reset, "fovSetter", ui.fov);
        Set(reset, "cameraTransform", eyes.transform);

        var zone = Go("DangerZone");
        // The zone's 2-unit trigger box is centred at (6,0,0), so a player standing there is
        // inside it.
        zone.transform.position = new Vector3(6, 0, 0);
        var zoneBox = zone.AddComponent<BoxCollider>();
        zoneBox.isTrigger = true;
        zoneBox.size = new Vector3(2, 2, 2);
        var death = zone.AddComponent<DeathZoneScript>();
        Set(death, "ViolationText", "Вход в опасную зону");
        Set(death, "reload", 1);
        Set(death, "breakGlassNotHeat", true);

        // the inventory: its children are the items; the menu lists them when shown
        var inv = Go("Inventory", null, "InvCanv");
        course.inventory = inv.transform;
        inv.AddComponent<InventoryMenu>();
        course.inventoryPanel = Go("InventoryPanel", canvas, active: false);
        var itemTemplate = Go("Template", course.inventoryPanel.transform, active: false);
        Tmp("Text", itemTemplate.transform);
        var invMenu = course.inventoryPanel.AddComponent<MenuInventoryItemScript>();
        Set(invMenu, "inventoryActiveItemContainer", inv.transform);
        Set(invMenu, "template", itemTemplate);
        // The check script gets its own child text named "Name".
        var check = Go("SignedIn", canvas).AddComponent<CheckAuthScript>();
        Set(check, "loggedText", Txt("Name", check.transform));

        // lesson 0: walk to the board, take the key (which may start an extra check), open the
        // board with it, put the helmet on, hold the switch, walk back
        var lessons = GameObject.FindGameObjectWithTag("Interactables").transform;
        // The lessons start hidden, and the order of creation makes them children 0 Lesson0, 1
        // Lesson1 and 2 ExtraCheck.
        var lesson = Go("Lesson0", lessons, active: false).transform;
        lesson.gameObject.AddComponent<OrderSetter>().lessonStartedEvent.AddListener(ui.translator.JustTranslate);
        var s0 = Step(lesson, "step.board", TEV3.ActionType.ReachPoint, new Vector3(0, 0, 5), "Подойдите к щиту", log: "Подошёл к щиту");
        var s1 = Step(lesson, "step.key", TEV3.ActionType.Act, new Vector3(0, 0, 10), "Возьмите ключ", "Ключ на стене", "Взять ключ_Ключ нужен для щита", "Взял ключ");
        // The key sits under s1's Actions child (index 1). When the step completes, the pick-up
        // moves it to the player under the item name "Ключ", which is the same name s2 requires
        // and consumes.
        var key = Go("Key", s1.transform.GetChild(1));
        var pick = s1.transform.GetChild(1).gameObject.AddComponent<reparentScript>();
        pick.child = key;
        pick.parent = course.player;
        Set(pick, "ItemName", "Ключ");
        s1.actionCompleteEvent.AddListener(pick.PickItem);
        var s2 = Step(lesson, "step.open", TEV3.ActionType.Act, new Vector3(0, 0, 10), "Откройте щит", "", "Открыть щит", "Открыл щит ключом");
        s2.t[0].requiredItems = "Ключ";
        s2.t[0].consumesItem = true;
        var s3 = Step(lesson, "step.helmet", TEV3.ActionType.CheckEquipment, new Vector3(0, 0, 10), "Наденьте каску", log: "Надел каску");
        var s4 = Step(lesson, "step.switch", TEV3.ActionType.Held, new Vector3(0, 0, 10), "Включите рубильник", "Держите E", "Держать рубильник", "Включил рубильник");
        // The switch step carries a 1-second clip and the return step a 0.5-second clip.
        s4.t[0].TimeLineClip = Clip(1.0);
        s4.gameObject.AddComponent<AudioSource>();
        var s5 = Step(lesson, "step.back", TEV3.ActionType.ReachPoint, new Vector3(0, 0, 0), "Вернитесь к выходу", log: "Вернулся к выходу");
        s5.t[0].TimeLineClip = Clip(0.5);

        // equipment: the helmet button in the equipment screen, required by the helmet step
        var helmetButton = Btn("Helmet", ui.equipmentScreen.transform, null, "Каска", "equipment.helmet");
        var item = course.helmetItem = helmetButton.gameObject.AddComponent<EquipmentItemScript>();
        Set(item, "connectedObjects", new[] { course.helmet });
        Set(item, "button", helmetButton);
        Set(item, "enabledColor", Color.green);
        Set(item, "disabledColor", Color.grey);
        // The helmet step needs the helmet equipment item, checked by the EquipmentChecker on the
        // same object.
        Set(s3.gameObject.AddComponent<EquipmentHandler>(), "requiredItemsArray", new[] { item });
        s3.gameObject.AddComponent<EquipmentChecker>();

        // lesson 1: walk out within the time limit
        var lesson1 = Go("Lesson1", lessons, active: false).transform;
        lesson1.gameObject.AddComponent<OrderSetter>().lessonStartedEvent.AddListener(ui.translator.JustTranslate);
        // The exit step is at (0,0,-8), behind the lesson 0 start.
        Step(lesson1, "step.exit", TEV3.ActionType.ReachPoint, new Vector3(0, 0, -8), "Выйдите из щитовой", log: "Вышел");

        // the extra check that taking the key may start, back to the next step afterwards
        var extra = Go("ExtraCheck", lessons, active: false).transform;
        extra.gameObject.AddComponent<OrderSetter>().lessonStartedEvent.AddListener(ui.translator.JustTranslate);
        var e0 = Step(extra, "step.inspect", TEV3.ActionType.Act, new Vector3(0, 0, 10), "Осмотрите ключ", "", "Осмотреть ключ", "Осмотрел ключ");
        // Completing the inspection ends the extra sequence and refers back to Lesson0.
        var end = e0.gameObject.AddComponent<CustomSequenceEnd>();
        Set(end, "mainSequence", lesson.gameObject);
        e0.actionCompleteEvent.AddListener(end.EndSequence);
        var starter = s1.gameObject.AddComponent<CustomSequenceStarter>();
        Set(starter, "chanceDivider", 1);
        Set(starter, "targetSequence", extra.gameObject);
        Set(starter, "returnToTheNextStage", true);
        // The starter listens to s1 after the pick-up listener, so the key's pick-up is wired
        // first.
        s1.actionCompleteEvent.AddListener(starter.StartSequence);
        course.lessons = lessons;
        // The extra-check step is index 6, which the walk-through checks to decide whether one
        // more key press is needed.
        course.steps = new[] { s0, s1, s2, s3, s4, s5, e0 };
    }
}
