/*
 * Runs one lesson at a time: StartLesson sets the stage count, mode and time limit, and SetStage
 * moves progress and ends the lesson as finished when progress reaches the stage count.
 * FailCourse(string) in any mode, or FailCourse() and the time limit in knowledge-check mode, end
 * it unfinished. EndLesson runs once per lesson, logs through LoggerScript, lets SettingsMenu
 * allow exit and saves a signed-in user's result to two PostgreSQL databases. The task bar
 * background is tinted green, yellow or white, and a fade starts only while it is untinted.
 */
using System.Collections;
using System.IO;
using Npgsql;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TaskSystem : MonoBehaviour
{
    public int progress = -1;                       //-1 while no step is current
    public int taskLength;
    public User Session;
    public bool hardCore;
    public bool currentCourseHardcore { get { return hardCore; } set { hardCore = value; } }
    public TextMeshProUGUI taskText;
    public TextMeshProUGUI subTaskText;
    public UnityEvent _LessonStageChangedEvent;
    [SerializeField] private Image background;      //task bar background

    private string connString = "Server=localhost;Port=5433;Username=postgres;Password=YOUR_DB_PASSWORD;Database=sampleDB";
    private string connString2 = "Server=localhost;Port=5433;Username=postgres;Password=YOUR_DB_PASSWORD;Database=CourseDB";
    private static string password = "YOUR_ENCRYPTION_KEY";
    private LoggerScript logger;
    /// <summary>
    /// True from StartLesson until EndLesson; it keeps SetStage's end check and the timer inert
    /// otherwise, and lets a lesson end only once.
    /// </summary>
    private bool running;
    private float timeLimit;
    /// <summary>
    /// Seconds of scaled time since StartLesson; it stops while Time.timeScale is 0 and is logged
    /// as the lesson's duration.
    /// </summary>
    private float timer;
    private bool yellow;
    private bool green;
    private Coroutine fade;

    //the signed-in user from the encrypted current-user file, or a user without a name
    public static User ReadSession()
    {
        User user = null;
        string path = Application.persistentDataPath + "/currentUser.zxc";
        if (File.Exists(path))
        {
            user = JsonUtility.FromJson<User>(Crypt.Decrypt(File.ReadAllText(path), password));
        }
        return user ?? new User();
    }

    private void Awake()
    {
        logger = GetComponent<LoggerScript>();
        Session = ReadSession();
    }

    public void StartLesson(int length, bool isHardCore, float secondsToPass)
    {
        taskLength = length;
        hardCore = isHardCore;
        timeLimit = secondsToPass;
        timer = 0;
        running = true;
        // Called after running is set, so a lesson of length 0 ends as finished at once.
        SetStage(0);
    }

    public void SetStage(int stage)
    {
        progress = stage;
        // Example: with taskLength 3, stages 0 to 2 only move progress, and SetStage(3) ends the
        // lesson with full score.
        if (running && progress >= taskLength)
        {
            EndLesson(true);
        }
    }

    //a violation fails the lesson in knowledge-check mode only
    public void FailCourse()
    {
        if (hardCore)
        {
            EndLesson(false);
        }
    }

    //fails the lesson in any mode
    public void FailCourse(string text)
    {
        EndLesson(false);
    }

    private void Update()
    {
        if (!running)
        {
            return;
        }
        timer += Time.deltaTime;
        if (timeLimit > 0 && timer >= timeLimit)
        {
            // Zeroed so the expiry fires once; in learning mode FailCourse() does nothing, and the
            // lesson goes on without a limit.
            timeLimit = 0;
            FailCourse();
        }
    }

    private void EndLesson(bool finished)
    {
        if (!running)
        {
            return;
        }
        running = false;
        // An unfinished lesson scores the stage it reached, e.g. 2 when failed at progress 2 of 5.
        int passed = finished ? taskLength : progress;
        logger.EndLog(finished, passed, taskLength, timer, hardCore);
        // Back to -1, so GameManager's Escape check stops opening the pause menu.
        progress = -1;
        FindObjectOfType<SettingsMenu>().AllowExit();
        // Results reach the databases only for a user with a non-empty name; other users are only
        // logged.
        if (Session.userName != null && Session.userName != "")
        {
            SaveResult(finished, passed);
        }
    }

    //the result read by the admin screens: a row in the user's own table, and the completed count
    private void SaveResult(bool finished, int score)
    {
        //the course table only for a name that is a plain identifier; the count below for every user
        if (userListButtonScript.IsSafeTableName(Session.userName))
        {
            using (NpgsqlConnection conn = new NpgsqlConnection(connString2))
            {
                conn.Open();
                using (NpgsqlCommand cmd = new NpgsqlCommand())
                {
                    cmd.Connection = conn;
                    // A table name cannot be a bound parameter, so the name checked above goes
                    // into the SQL text, while the values are bound.
                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS " + Session.userName + " (index integer, date text, score integer, complete boolean);";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "INSERT INTO " + Session.userName + " (index, date, score, complete) VALUES (@index, @date, @score, @complete);";
                    cmd.Parameters.AddWithValue("@index", GameManager.courseNumber);
                    cmd.Parameters.AddWithValue("@date", System.DateTime.Now.ToString());
                    cmd.Parameters.AddWithValue("@score", score);
                    cmd.Parameters.AddWithValue("@complete", finished);
                    cmd.ExecuteNonQuery();
                }
            }
        }
        if (!finished)
        {
            return;
        }
        using (NpgsqlConnection conn = new NpgsqlConnection(connString))
        {
            conn.Open();
            using (NpgsqlCommand cmd = new NpgsqlCommand())
            {
                cmd.Connection = conn;
                // Adds one to numberOfCompleted in the JSON kept in column username within one
                // statement, counting a missing key as 0, and returns the new count; a record
                // without the key becomes 1.
                cmd.CommandText = @"UPDATE account1
                SET username = jsonb_set(username::jsonb, '{numberOfCompleted}', to_jsonb(COALESCE((username ->> 'numberOfCompleted')::int, 0) + 1))::json
                WHERE username ->> 'userName' = @userName
                RETURNING (username ->> 'numberOfCompleted')::int;";
                cmd.Parameters.AddWithValue("@userName", Session.userName);
                object completed = cmd.ExecuteScalar();
                // null when no row has this user name; the session file is then left unchanged.
                if (completed != null)
                {
                    Session.numberOfCompleted = (int)completed;
                    File.WriteAllText(Application.persistentDataPath + "/currentUser.zxc", Crypt.Encrypt(JsonUtility.ToJson(Session), password));
                }
            }
        }
    }

    public void SetYellow(bool value)
    {
        yellow = value;
        Paint();
    }
    public void SetGreen(bool value)
    {
        green = value;
        Paint();
    }
    private void Paint()
    {
        // Green wins over yellow; the current alpha is kept so that a fade in progress is not
        // undone.
        Color c = green ? new Color(0.08f, 1, 0) : yellow ? new Color(1, 1, 0) : Color.white;
        c.a = background.color.a;
        background.color = c;
    }
    public void SetFullOpacity()
    {
        if (fade != null)
        {
            StopCoroutine(fade);
        }
        Color c = background.color;
        c.a = 1;
        background.color = c;
    }
    public void BeginFade()
    {
        if (!yellow && !green)
        {
            fade = StartCoroutine(Fade());
        }
    }
    IEnumerator Fade()
    {
        while (background.color.a > 0)
        {
            Color c = background.color;
            // Alpha falls by one per second of scaled time: from 1 it reaches 0 after 50 frames of
            // 0.02 s.
            c.a = Mathf.Max(0, c.a - Time.deltaTime);
            background.color = c;
            yield return null;
        }
    }
}
