// The start: does the engine's part (loads the registered scenes, runs frames, presses keys) and
// plays the game as a new user would: sign up, sign in, choose a course, walk through its steps.
// Usage: dotnet run --project example -- NAME PASSWORD
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Puts the label and the text on one console line: a null text prints as empty, and each
    /// newline becomes " | " so that multi-line fields such as the lesson log stay readable.
    /// </summary>
    static void Show(string what, string text) => Console.WriteLine(what + ": " + (text ?? "").Replace(Environment.NewLine, " | "));

    /// <summary>
    /// Moves the transform straight toward the target by at most 0.25 units per frame, running one
    /// frame after every move so that trigger boxes along the way notice the player. For example,
    /// going from (0,0,0) to (0,0,5) takes 20 moves. Once the player is within 0.01 of the target,
    /// 50 more frames run so that any timed reaction of the step that was reached can finish.
    /// </summary>
    static void Walk(Transform who, Vector3 to)
    {
        while (Vector3.Distance(who.position, to) > 0.01f)
        {
            who.position = Vector3.MoveTowards(who.position, to, 0.25f);
            Host.Frame();
        }
        Host.Frames(50);
    }

    /// <summary>
    /// Holds the key down for the given number of frames, then releases it and runs two frames so
    /// the release is seen. The switch step later needs a longer hold of 60 frames.
    /// </summary>
    static void Press(KeyCode key, int frames = 2)
    {
        Input.SetKey(key, true);
        Host.Frames(frames);
        Input.SetKey(key, false);
        Host.Frames(2);
    }

    /// <summary>
    /// Children 0 and 3 of the task bar are the task and sub-task texts, by the order in which
    /// Scenes.BuildUi creates them.
    /// </summary>
    static void TaskBar()
    {
        var bar = Scenes.ui.taskBar;
        Show("  task bar", bar.GetChild(0).GetComponent<TextMeshProUGUI>().text + " " + bar.GetChild(3).GetComponent<TextMeshProUGUI>().text);
    }

    public static int Main(string[] args)
    {
        // Exit codes are 2 for a missing argument, 1 when sign-in does not show the log-out
        // button, and 0 after the full walk-through.
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: NAME PASSWORD");
            return 2;
        }
        string name = args[0], password = args[1];
        // The scene builders must be registered before Host.Load(0), or there is nothing to build
        // for index 0.
        Scenes.Register();
        Host.Load(0);
        Host.Frames(2);
        var menu = Scenes.menu;
        Show("Signed in as", menu.logged.text);

        // A session left over from an earlier run shows the log-out button; logging out first
        // makes sign-up start from a signed-out state.
        if (menu.logOutButton.gameObject.activeSelf)
        {
            menu.logOutButton.onClick.Invoke();
            Show("Log out", menu.logged.text);
        }
        menu.auth.SetUp();
        menu.signUpName.text = name;
        menu.signUpPass.text = password;
        menu.signUpButton.onClick.Invoke();
        Show("Sign up", menu.status.text);
        // The status is read a second time after 110 frames, to show whether it changes after a
        // delay.
        Host.Frames(110);
        Show("Status after 2 s", menu.status.text);

        menu.auth.SetIn();
        menu.signInName.text = name;
        menu.signInPass.text = password;
        menu.signInButton.onClick.Invoke();
        Show("Sign in", menu.status.text + " " + menu.logged.text);
        // Sign-in is judged only by whether the log-out button became active.
        if (!menu.logOutButton.gameObject.activeSelf) return 1;
        Show("Admin button shown", menu.adminButton.gameObject.activeSelf.ToString());

        var ui = Scenes.ui;
        ui.learnButton.onClick.Invoke();
        Host.Frame();
        Show("Course screen", ui.courseTitle.text);
        // Children 0 and 1 of the course list are the header and the hidden template, so the
        // spawned course buttons start at index 2, and child 2 is the first course.
        for (int i = 2; i < ui.courseList.childCount; i++)
            Show("  course button", ui.courseList.GetChild(i).GetChild(0).GetComponent<TextMeshProUGUI>().text);
        ui.courseList.GetChild(2).GetComponent<Button>().onClick.Invoke();
        Show("Lesson", ui.lessonInfo.text);
        Host.Frames(3);

        // Choosing a course builds scene 1, which replaces Scenes.ui and sets Scenes.course, so
        // both are read again here.
        ui = Scenes.ui;
        var course = Scenes.course;
        var player = course.player.transform;
        // Runs the same action as the Continue button that BuildCourse adds to the menu.
        ui.gm.HideSet();
        Host.Frames(2);
        Show("Lesson log", ui.taskBar.GetChild(2).GetComponent<TextMeshProUGUI>().text);
        TaskBar();
        // The first two steps sit at (0,0,5) and (0,0,10). The remaining steps of lesson 0 also
        // sit at (0,0,10), so they are done by pressing keys rather than by walking.
        Walk(player, new Vector3(0, 0, 5));
        TaskBar();
        Walk(player, new Vector3(0, 0, 10));
        Show("  info", ui.taskBar.GetChild(1).GetComponent<TextMeshProUGUI>().text);
        Press(KeyCode.E);
        Show("  inventory", string.Join(", ", course.inventory.Cast<Transform>().Select(t => t.name)));
        Host.Frames(50);
        TaskBar();
        // Index 6 is the extra key-inspection step. It is active only when taking the key started
        // that sequence, and then one more press of E is needed before the board can be opened.
        if (course.steps[6].gameObject.activeInHierarchy)
        {
            Press(KeyCode.E);
            Host.Frames(50);
            TaskBar();
        }
        Press(KeyCode.E);
        // "Ключ" is the item name given to the key pick-up and required by the step that opens the
        // board.
        Show("  inventory count of the key", PlayerPrefs.GetInt(name + "_Ключ").ToString());
        Host.Frames(50);
        TaskBar();
        ui.settings.EquipmentScreen();
        Host.Frame();
        course.helmetItem.GetComponent<Button>().onClick.Invoke();
        Show("  helmet on", course.helmet.activeSelf.ToString());
        Host.Frames(50);
        TaskBar();
        // The switch step is of the Held type, so E stays down for 60 frames instead of 2.
        Press(KeyCode.E, 60);
        TaskBar();

        // The danger zone's trigger box is centred at (6,0,0). Walking back through (3,0,0) then
        // reaches the return step at the origin.
        Walk(player, new Vector3(6, 0, 0));
        Show("Danger zone", course.violations.text + ", broken glass shown: " + course.brokenGlass.activeSelf);
        Walk(player, new Vector3(3, 0, 0));
        Walk(player, new Vector3(0, 0, 0));
        Host.Frames(40);
        Show("Lesson log", ui.taskBar.GetChild(2).GetComponent<TextMeshProUGUI>().text);
        Show("End summary", course.logger.log);
        Show("Exit allowed again", ui.exitButton.activeSelf.ToString());

        // Switches every translator to language index 1, prints one translated label, then
        // switches back to index 0.
        Scenes.ui.translator.Localize(1);
        Show("Language 1, menu", ui.learnButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text);
        Scenes.ui.translator.Localize(0);

        // Returning to the menu builds scene 0 again, which replaces Scenes.menu, so the menu is
        // read anew.
        SceneManagerScript.instance.MenuScene();
        Host.Frames(2);
        menu = Scenes.menu;
        Show("Back in the menu, signed in as", menu.logged.text);
        if (menu.adminButton.gameObject.activeSelf)
        {
            menu.adminButton.onClick.Invoke();
            Host.Frame();
            // Each row follows the UserRow prefab: child 0 is the name button with its label, and
            // child 1 holds the details, whose fourth and fifth texts are the last-online time and
            // the completed-course count.
            foreach (Transform row in menu.rows)
                Show("  user", row.GetChild(0).GetChild(0).GetComponent<Text>().text + ", last online " + row.GetChild(1).GetChild(3).GetComponent<Text>().text + ", completed " + row.GetChild(1).GetChild(4).GetComponent<Text>().text);
            // Clicking the first user's name fills the course rows. In each course row, child 0 is
            // the name, child 1 the date and child 2 the score.
            menu.rows.GetChild(0).GetChild(0).GetComponent<Button>().onClick.Invoke();
            foreach (Transform row in menu.courseRows)
                Show("  course", row.GetChild(0).GetComponent<Text>().text + ", date " + row.GetChild(1).GetComponent<Text>().text + ", score " + row.GetChild(2).GetComponent<Text>().text);
            menu.list.HideAdInfo();
            Host.Frame();
        }
        return 0;
    }
}
