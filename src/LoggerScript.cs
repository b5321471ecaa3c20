/*
 * Records each course run as text and counts safety violations. StartLog opens a record, LogStep
 * and ViolationLog add to it, and EndLog closes it with a summary. Records accumulate in log as
 * label|value lines across courses. A field showing up to five recent events is kept alongside,
 * and reaching the allowed violation count makes TaskSystem fail the course.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoggerScript : MonoBehaviour
{
    //Класс для хранения результатов прохождения урока
    public class CourseResult
    {
        public string courseName;
        public string date;
        public string contacts;

        public string[] steps;

        public bool finished;
        public bool hardMode;

        public int progress;
        public int totalSteps;
        public float timer;

        public string[] violations;

        public CourseResult(string name, string datetime, string personData, string[] passedStepsArray, float time, bool completed, bool isHard, string[] violationsArray)
        {
            courseName = name;
            date = datetime;
            contacts = personData;
            steps = passedStepsArray;
            timer = time;
            finished = completed;
            hardMode = isHard;
            violations = violationsArray;
        }
    }

    [SerializeField] private string Path;

    [SerializeField] private TextMeshProUGUI logField;
    [SerializeField] private TextMeshProUGUI violationsField;
    private TaskSystem ts;

    public string log;
    private string violationLog;

    [SerializeField] private int violationsCount = 0;

    [SerializeField] private int acceptableViolationsCount = 3;

    private void Start()
    {
        Path = Directory.GetCurrentDirectory() + "/Log.txt";

        // TaskSystem must sit on the same GameObject, because CheckViolationsCount and the
        // show/hide methods call it.
        ts = GetComponent<TaskSystem>();
        violationsCount = 0;

        log = string.Empty;
    }
    public void SetAcceptableViolationsCount(int value)
    {
        acceptableViolationsCount = value;
    }
    public void StartLog(string courseName, int courseIndex, bool hardMode)
    {
        violationsCount = 0;

        // Starts this course's block on a new line after a previous course in the same log.
        if (log != string.Empty)
        {
            log += Environment.NewLine;
        }
        log += "Начало урока" + Environment.NewLine;
        log += "Название урока|" + courseName + Environment.NewLine;
        log += "Дата начала урока|" + DateTime.Now.ToString();

        // The course number is shown 1-based: index 0 displays as #1.
        AppendLogField("Старт урока #" + (courseIndex + 1).ToString());

        violationLog = string.Empty;

        UpdateTextField();
    }
    public int GetViolationCount()
    {
        return violationsCount;
    }
    public void LogStep(int step, string actionDescription, bool result)
    {
        // The step is written 1-based, with its fields joined by '_'. For example, step 2, "Open
        // valve" and true give "3_Open valve_True".
        log += Environment.NewLine + "Шаг_действие_результат|" + ((step + 1)).ToString() + "_" + actionDescription + "_" + result.ToString();
    }
    private void CheckViolationsCount()
    {
        // Tests for equality, so with the default of 3 the course fails on the third violation
        // only. Later violations do not call FailCourse again.
        if (violationsCount == acceptableViolationsCount)
        {
            ts.FailCourse(string.Empty);
        }
    }
    public void EndLog(bool finished, int numberOfStepsPassed, int totalSteps, float secondsPassed, bool hardMode)
    {

        log += Environment.NewLine + "Время выполнения|" + secondsPassed + Environment.NewLine;
        log += "Закончен ли урок полностью|" + finished + Environment.NewLine;
        log += "Режим проверки знаний?|" + hardMode + Environment.NewLine;
        log += "Число нарушений ТБ|" + violationsCount + Environment.NewLine;

        // Each violation line already ends with a line break, so the end marker follows directly.
        if (violationLog != string.Empty)
        {
            log += violationLog;
        }

        log += "Конец урока";

        string endString = string.Empty;

        // There are three outcomes: finished without violations, finished with violations, or not
        // finished regardless of violations.
        if (finished)
        {
            if (violationsCount == 0)
            {
                endString = "Урок пройден без нарушений";
            }
            else
            {
                endString = "Урок пройден с нарушениями";
            }
        }
        else
        {
            endString = "Урок пройден не полностью";
        }
        AppendLogField(endString);
    }
   
    public void DeleteLog()
    {
    }

    private void AppendLogField(string text)
    {
        // Null or empty text leaves the field unchanged.
        if (text == null || text == "" || text == string.Empty)
        {
            return;
        }
        if (logField.text != null)
        {
            string[] s = logField.text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            // Keeps at most five lines. When five are already shown, the oldest is dropped before
            // the new one is added, so A to E becomes B to E plus the new line. The split uses
            // Environment.NewLine, the same separator the appends use.
            if (s.Length == 5)
            {
                logField.text = s[1] + Environment.NewLine + s[2] + Environment.NewLine + s[3] + Environment.NewLine + s[4];
            }
            logField.text += Environment.NewLine + text;
        }
        else
        {
            logField.text = text;
        }
    }

    private void HideLogField()
    {
        ts.SetYellow(false);
        ts.BeginFade();
    }

    private void ShowLogField()
    {
        ts.SetYellow(true);
        ts.SetFullOpacity();
        // Invoke finds the method by its name, so HideLogField must keep that name. The highlight
        // lasts one second before the fade begins.
        Invoke("HideLogField", 1f);
    }

    public void UpdateTextField(TextMeshProUGUI tmpText)
    {
        tmpText.text = "Ошибки: " + violationsCount + " из " + acceptableViolationsCount;
    }
    public void UpdateTextField()
    {
        violationsField.text = "Ошибки: " + violationsCount + " из " + acceptableViolationsCount;
    }
    public void ViolationLog(string text)
    {
        // The count is raised before CheckViolationsCount so that this violation is included. The
        // counter text is refreshed last.
        violationsCount++;
        violationLog += "Нарушение ТБ. " + text + Environment.NewLine;
        AppendLogField("Нарушение ТБ." + text);

        CheckViolationsCount();
        ShowLogField();

        UpdateTextField();
    }
}
