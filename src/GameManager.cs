/*
 * Chooses a lesson of a course and starts it, keeping the course name, mode and time limit in
 * static fields so they outlive a scene load. LoadCourseSceneBased starts the lesson at once when
 * its scene is already open. Otherwise it stores the index in lessonToStart and loads the scene,
 * and the new scene's GameManager starts the lesson one frame after its Start. StartLesson hands
 * the lesson to TaskSystem, OrderSetter, LoggerScript and SettingsMenu.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives scene loads; passed to LoggerScript.StartLog here and saved as the
    /// index column by TaskSystem.SaveResult.
    /// </summary>
    public static int courseNumber;

    [Serializable]
    public class Course
    {
        public string courseName;
        public int localIndex;
        public int sceneIndex;
        public float timeInSecondsToPass;
    }

    public Course[] courses;
    [SerializeField] private GameObject pauseMenu;      //opened with Escape during a lesson

    //the chosen course outlives the scene that chose it
    private static float timeLimit;
    private static string currentCourseName;
    private static bool hardCore;
    /// <summary>
    /// -1 means no lesson is waiting; any other value is started by the next GameManager whose
    /// Start runs.
    /// </summary>
    private static int lessonToStart = -1;
    private TaskSystem ts;

    private void Start()
    {
        GameObject taskSystem = GameObject.FindGameObjectWithTag("TaskSystem");
        if (taskSystem)
        {
            ts = taskSystem.GetComponent<TaskSystem>();
        }
        if (lessonToStart >= 0)
        {
            StartCoroutine(StartLessonAfterLoad());
        }
    }

    IEnumerator StartLessonAfterLoad()
    {
        yield return null;      //every script of the new scene has started
        int lesson = lessonToStart;
        // Cleared before starting, so no later Start starts the same lesson again.
        lessonToStart = -1;
        StartLesson(lesson);
    }

    public void SetTimeLimitInGM(float value)
    {
        timeLimit = value;
    }
    public void SetCurrentCourseNameInGM(string value)
    {
        currentCourseName = value;
    }
    public void SetHardCoreInGM(bool value)
    {
        hardCore = value;
    }

    public void LoadCourseSceneBased(int sceneIndex, int localIndex)
    {
        if (SceneManager.GetActiveScene().buildIndex != sceneIndex)
        {
            lessonToStart = localIndex;
            SceneManager.LoadScene(sceneIndex);
        }
        else
        {
            StartLesson(localIndex);
        }
    }

    private void StartLesson(int localIndex)
    {
        Transform lessons = GameObject.FindGameObjectWithTag("Interactables").transform;
        // Both tags must exist in the open scene, or these lookups fail with a null reference.
        ts = GameObject.FindGameObjectWithTag("TaskSystem").GetComponent<TaskSystem>();
        foreach (Transform l in lessons)
        {
            l.gameObject.SetActive(false);
        }
        GameObject lesson = lessons.GetChild(localIndex).gameObject;
        // childCount is the stage count: a lesson object with 4 children ends as finished once
        // TaskSystem's progress reaches 4.
        ts.StartLesson(lesson.transform.childCount, hardCore, timeLimit);       //OrderSetter and TEV3 read the stage and the mode in OnEnable
        lesson.SetActive(true);
        lesson.GetComponent<OrderSetter>().Initialize();
        ts.GetComponent<LoggerScript>().StartLog(currentCourseName, courseNumber, hardCore);
        FindObjectOfType<SettingsMenu>().DisallowExit();
    }

    public string GetLessonDescription()
    {
        string mode = hardCore ? "Проверка знаний" : "Режим обучения";
        string time = timeLimit > 0 ? "Время: " + timeLimit + " с" : "Время не ограничено";
        return currentCourseName + Environment.NewLine + mode + Environment.NewLine + time;
    }

    private void Update()
    {
        // progress is -1 outside a lesson, so Escape is ignored then; a timeScale of 0 also stops
        // TaskSystem's timer, which adds Time.deltaTime.
        if (Input.GetKeyDown(KeyCode.Escape) && ts != null && ts.progress != -1)
        {
            pauseMenu.SetActive(true);
            Time.timeScale = 0f;
        }
    }

    public void HideSet()
    {
        pauseMenu.SetActive(false);
        Time.timeScale = 1f;
    }
}
