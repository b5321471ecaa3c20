/*
 * Each test drives the course scene the way a player would and then checks the results. It opens
 * the scene and starts a lesson through the game manager. It moves the player by setting its
 * position and waiting frames, and simulates key presses. It then checks task-system progress,
 * task bar text, the logger and the stored results. The constructor creates and signs in a fresh
 * account and Dispose removes it, so the PlayerPrefs counts keyed by that name start empty in
 * every test. A progress of -1 marks a lesson that has ended, whether completed or failed.
 */
using System;
using System.IO;
using System.Linq;
using NewOutline;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J13–J18: lessons on the course scene, their steps, equipment, violations, results and items.</summary>
public class LessonTests : World
{
    /// <summary>
    /// A new name per test instance, with the "lesson" prefix; it names the account and prefixes
    /// every PlayerPrefs key the tests read.
    /// </summary>
    readonly string user = NewName("lesson");
    /// <summary>
    /// Both shortcuts read Scenes.course on every access, so after OpenCourseScene reloads the
    /// scene they reach the new scene's objects.
    /// </summary>
    static Scenes.Course C => Scenes.course;
    static TaskSystem Ts => Scenes.course.ts;
    /// <summary>
    /// Text of one task bar child; the tests read child 0 as the current task, 1 as the prompt of
    /// the step in reach, 2 as the latest message and 3 as the hint.
    /// </summary>
    static string Bar(int child) => Scenes.ui.taskBar.GetChild(child).GetComponent<TextMeshProUGUI>().text;
    /// <summary>
    /// Prompts join their lines with the platform newline, so expectations are built with it too.
    /// </summary>
    static string NL => Environment.NewLine;

    /// <summary>
    /// The account is added before it is signed in; Dispose undoes both for this name only.
    /// </summary>
    public LessonTests()
    {
        AddAccount(user, "pass1");
        SignedIn(user);
    }

    public override void Dispose()
    {
        // The user goes before base.Dispose, while the base's state is still in place.
        RemoveUser(user);
        base.Dispose();
    }

    static void OpenCourseScene()
    {
        // Build index 1 is the course scene; the two frames let its objects start before a test
        // touches them.
        Host.Load(1);
        Host.Frames(2);
    }

    /// <summary>
    /// Mode, time limit, course name and the static course number are all set before
    /// LoadCourseSceneBased is called. A time limit of 0 is the default, and only the time-limit
    /// test passes one. Two frames follow so the lesson's first step can start.
    /// </summary>
    static void StartLesson(int lesson, bool hardCore, float timeLimit = 0)
    {
        var gm = Scenes.ui.gm;
        gm.SetHardCoreInGM(hardCore);
        gm.SetTimeLimitInGM(timeLimit);
        gm.SetCurrentCourseNameInGM("Урок " + lesson);
        GameManager.courseNumber = lesson;
        gm.LoadCourseSceneBased(1, lesson);
        Host.Frames(2);
    }

    static void Walk(float x, float z)
    {
        // Teleports the player at ground height; the 50 frames give triggers and step timelines
        // time to react.
        C.player.transform.position = new Vector3(x, 0, z);
        Host.Frames(50);
    }

    /// <summary>
    /// Count of keys stored for this user; PlayerPrefs.GetInt gives 0 when the key was never set.
    /// </summary>
    int KeyCount => PlayerPrefs.GetInt(user + "_Ключ");

    [Fact]
    public void J13_J14_StepsGoInOrderThroughTheTaskBarToTheEnd()
    {
        OpenCourseScene();
        var back = C.steps[5].t[0].TimeLineClip;       // a marker of another kind on the last step's timeline
        back.CreateMarkerTrack();
        // The marker is placed at 0.1 s before the lesson starts; the test still expects the
        // lesson to end at -1, so a marker that is no signal must not stop the step.
        back.markerTrack.CreateMarker(typeof(UnityEngine.Timeline.Marker), 0.1);
        StartLesson(0, false);
        var s = C.steps;
        // 100 frames let the first step show its task and arrow before anything is asserted.
        Host.Frames(100);
        Assert.Equal("Подойдите к щиту", Bar(0));
        Assert.True(s[0].arrow.activeSelf);
        Assert.False(s[1].arrow.activeSelf);

        Walk(0, 5);                                     // ReachPoint: entering its trigger
        // Progress counts finished steps, so 1 means the first step is done; its arrow goes off
        // with it.
        Assert.Equal(1, Ts.progress);
        Assert.EndsWith("Подошёл к щиту", Bar(2));
        Assert.False(s[0].arrow.activeSelf);

        Walk(0, 10);                                    // Act: E inside the trigger
        Assert.Equal("E - Взять ключ" + NL + "Ключ нужен для щита", Bar(1));
        Assert.Equal("-Ключ на стене", Bar(3));
        // Inside the trigger the target's outline is green and the task bar's indicator image
        // takes this green tint.
        var outline = s[1].t[0].OutlineTargets[0].GetComponent<Outline>();
        Assert.Equal(Color.green, outline.OutlineColor);
        Assert.Equal(new Color(0.08f, 1, 0, 0.5f), Scenes.ui.taskBar.GetChild(4).GetChild(1).GetComponent<Image>().color);
        Press(KeyCode.E);
        Assert.Equal("E - Осмотреть ключ", Bar(1));

        Assert.True(C.lessons.GetChild(2).gameObject.activeSelf);      // J14: the extra check takes over
        Assert.False(C.lessons.GetChild(0).gameObject.activeSelf);
        // While the extra check runs, taskLength grows from 6 to 7 and step 6 carries stage 2, the
        // progress at which it was entered; after it, the length returns to 6 and progress stays
        // 2.
        Assert.Equal((2, 7, 2), (Ts.progress, Ts.taskLength, s[6].stage));
        // The 50 frames between presses let the next step appear before E is pressed again.
        Host.Frames(50);
        Press(KeyCode.E);
        Assert.True(C.lessons.GetChild(0).gameObject.activeSelf);      // and returns to its stage
        Assert.False(C.lessons.GetChild(2).gameObject.activeSelf);
        Assert.Equal((2, 6), (Ts.progress, Ts.taskLength));

        Host.Frames(50);
        Press(KeyCode.E);                               // the key is used up
        Assert.Equal(3, Ts.progress);
        // One key was taken at step 1 and one used here, so the stored count goes from 1 to 0.
        Assert.Equal(0, KeyCount);

        Scenes.ui.settings.EquipmentScreen();           // CheckEquipment: all equipment on
        Host.Frame();
        // Putting the helmet on satisfies the equipment step, so progress moves from 3 to 4
        // without a key press.
        C.helmetItem.GetComponent<Button>().onClick.Invoke();
        Host.Frames(2);
        Assert.Equal(4, Ts.progress);

        Host.Frames(50);                                // Held: letting go pauses the timeline
        // Pressing E for 20 frames plays the held timeline only partway: it stays paused between
        // 0.2 and 0.6 s and progress stays 4. A further 60-frame hold finishes it, so holds add up
        // across presses.
        Press(KeyCode.E, 20);
        Assert.Equal(4, Ts.progress);
        Assert.InRange(C.director.time, 0.2, 0.6);
        Assert.Equal(UnityEngine.Playables.PlayState.Paused, C.director.state);
        Press(KeyCode.E, 60);
        Assert.Equal(5, Ts.progress);

        // Set directly and not through Walk, so the move away is checked only by waiting;
        // returning to the start point then completes the last step.
        C.player.transform.position = new Vector3(0, 0, 20);            // leaving a trigger: outline cyan
        Host.Frames(50);
        Walk(0, 0);                                     // ReachPoint with a timeline: played to its end signal
        Assert.Equal(-1, Ts.progress);
        Assert.EndsWith("Урок пройден без нарушений", Bar(2));
        // After the end the exit button is shown again.
        Assert.True(Scenes.ui.exitButton.activeSelf);
    }

    [Fact]
    public void LeavingTheTriggerTurnsTheOutlineCyanAndClearsTheInfo()
    {
        OpenCourseScene();
        StartLesson(0, false);
        // SetStage jumps straight to step 1, so the test does not have to walk the first step.
        Ts.SetStage(1);
        Host.Frames(50);
        Walk(0, 10);
        var outline = C.steps[1].t[0].OutlineTargets[0].GetComponent<Outline>();
        Walk(0, 20);
        Assert.Equal(Color.cyan, outline.OutlineColor);
        Assert.False(outline.enabled);
        // Leaving the trigger disables the outline and clears the prompt, so E pressed outside
        // does nothing and progress stays 1.
        Assert.Null(Bar(1));
        Press(KeyCode.E);
        Assert.Equal(1, Ts.progress);
    }

    [Fact]
    public void AHeldStepNeedsNoAudioSource()
    {
        OpenCourseScene();
        // Destroy takes effect at the end of the frame, hence the frame before the lesson starts.
        UnityEngine.Object.Destroy(C.steps[4].GetComponent<AudioSource>());
        Host.Frame();
        StartLesson(0, false);
        Ts.SetStage(4);
        Host.Frames(50);
        Walk(0, 10);
        var log = new StringWriter();
        // Log output goes to a StringWriter, so an exception raised by the missing AudioSource
        // would show up in the text checked below.
        Debug.output = log;
        Press(KeyCode.E, 80);
        Assert.Equal(5, Ts.progress);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void ARequiredItemMustBeInTheInventoryWithACount()
    {
        OpenCourseScene();
        StartLesson(0, false);
        // Stage 2 is the step that uses the key.
        Ts.SetStage(2);
        Host.Frames(50);
        Walk(0, 10);
        Press(KeyCode.E);
        Assert.Equal(2, Ts.progress);                   // no key at all
        var inventory = C.inventory.GetComponent<InventoryMenu>();
        // PickOnAction puts items into the inventory view, but the stored count stays 0, so the
        // step still does not pass. Only after the count is set to 2 does it pass, and it leaves
        // 1.
        inventory.PickOnAction(null, "Ключ");
        inventory.PickOnAction(null, "Фонарь");         // the key need not be the last item
        Host.Frames(2);
        Press(KeyCode.E);
        Assert.Equal(2, Ts.progress);                   // shown, but none counted
        PlayerPrefs.SetInt(user + "_Ключ", 2);
        Press(KeyCode.E);
        Assert.Equal(3, Ts.progress);
        Assert.Equal(1, KeyCount);
    }

    [Fact]
    public void CustomAndVrStepsAdvanceThroughTheirOwnCalls()
    {
        OpenCourseScene();
        TEV3 custom = null, vr = null;
        GameObject cart = null;
        Host.Build(() =>
        {
            // The added lesson starts inactive, so it stays off until StartLesson(3) selects it.
            var lesson = Scenes.Go("LessonX", C.lessons, active: false).transform;
            lesson.gameObject.AddComponent<OrderSetter>();
            // The custom step at x 20 ignores E; it advances only when the cart enters the Stop
            // trigger, whose TriggerProceeder watches the cart and names this step as its task.
            custom = Scenes.Step(lesson, "x.custom", TEV3.ActionType.Custom, new Vector3(20, 0, 0), "Толкните тележку");
            // The VR step passes through InvokeActionVR, and only while the player is inside its
            // trigger at z 30.
            vr = Scenes.Step(lesson, "x.vr", TEV3.ActionType.ActVR, new Vector3(0, 0, 30), "Нажмите кнопку");
            cart = Scenes.Go("Cart");
            cart.transform.position = new Vector3(40, 0, 0);
            // The cart needs a collider for the Stop trigger to notice it.
            cart.AddComponent<BoxCollider>();
            var stop = Scenes.Go("Stop");
            stop.transform.position = new Vector3(30, 0, 0);
            stop.AddComponent<BoxCollider>().isTrigger = true;
            var proceeder = stop.AddComponent<TriggerProceeder>();
            Scenes.Set(proceeder, "trigger", cart);
            Scenes.Set(proceeder, "task", custom);
        });
        StartLesson(3, false);
        Host.Frames(50);
        Press(KeyCode.E);
        Assert.Equal(0, Ts.progress);
        // Moving the cart from x 40 into the trigger at x 30 advances the custom step within two
        // frames.
        cart.transform.position = new Vector3(30, 0, 0);
        Host.Frames(2);
        Assert.Equal(1, Ts.progress);

        Host.Frames(50);
        vr.InvokeActionVR();
        Assert.Equal(1, Ts.progress);                   // not inside its trigger
        Walk(0, 30);
        vr.InvokeActionVR();
        Assert.Equal(-1, Ts.progress);
        // The end message is looked for in the last non-empty log line joined with the task bar
        // message, so it passes if either holds it.
        Assert.Contains("Урок пройден без нарушений", C.logger.log.Split(NL).Last(l => l.Length > 0) + Bar(2));
    }

    [Fact]
    public void J14_NoExtraSequenceWhenChanceSaysNo()
    {
        OpenCourseScene();
        // With int.MaxValue as the divider the extra sequence is not expected to start, so step 1
        // goes on to stage 2 with the length kept at 6.
        Scenes.Set(C.steps[1].GetComponent<CustomSequenceStarter>(), "chanceDivider", int.MaxValue);
        StartLesson(0, false);
        Ts.SetStage(1);
        Host.Frames(50);
        Walk(0, 10);
        Press(KeyCode.E);
        Assert.Equal((2, 6), (Ts.progress, Ts.taskLength));
        Assert.True(C.lessons.GetChild(0).gameObject.activeSelf);
        Assert.False(C.lessons.GetChild(2).gameObject.activeSelf);
    }

    [Fact]
    public void J15_EquipmentTogglesAndTakingItOffFailsTheCheck()
    {
        OpenCourseScene();
        // Knowledge-check mode, where one violation already ends the lesson.
        StartLesson(0, true);
        Scenes.ui.settings.EquipmentScreen();
        Host.Frame();
        var button = C.helmetItem.GetComponent<Button>();
        button.onClick.Invoke();
        // The button toggles the helmet: green when it is on, grey when it is off.
        Assert.True(C.helmet.activeSelf);
        Assert.Equal(Color.green, button.GetComponent<Image>().color);
        button.onClick.Invoke();
        Assert.False(C.helmet.activeSelf);
        Assert.Equal(Color.grey, button.GetComponent<Image>().color);
        Host.Frames(5);
        // Taking the helmet off before the equipment step has passed is no violation.
        Assert.Equal(0, C.logger.GetViolationCount());  // no check before the step passed

        Ts.SetStage(3);
        Host.Frames(2);
        button.onClick.Invoke();
        Host.Frames(3);
        Assert.Equal(4, Ts.progress);
        // After the equipment step passed, taking the helmet off logs a violation, and in
        // knowledge-check mode the lesson ends incomplete.
        button.onClick.Invoke();
        Host.Frames(2);
        Assert.Equal("Ошибки: 1 из 3", C.violations.text);
        Assert.Contains("Нарушение ТБ. Снятие снаряжения", C.logger.log);
        Assert.Equal(-1, Ts.progress);
        Assert.EndsWith("Урок пройден не полностью", Bar(2));
    }

    [Fact]
    public void J16_ADangerZoneLogsBreaksTheGlassAndTheLimitFailsInAnyMode()
    {
        OpenCourseScene();
        StartLesson(0, false);
        // x 6 is inside the danger zone; the 50 frames of Walk let its trigger fire.
        Walk(6, 0);
        Assert.Equal("Ошибки: 1 из 3", C.violations.text);
        Assert.True(C.brokenGlass.activeSelf);
        Assert.Equal(0, Ts.progress);                   // learning mode goes on
        // Staying inside logs nothing more. Each new entry after leaving counts again, so three
        // entries reach the limit and end the lesson even in learning mode.
        Walk(6, 0);
        Assert.Equal(1, C.logger.GetViolationCount());  // one violation per visit
        Walk(0, 0);
        Assert.False(C.brokenGlass.activeSelf);
        Walk(6, 0);
        Walk(0, 0);
        Walk(6, 0);
        Assert.Equal(3, C.logger.GetViolationCount());
        Assert.Equal(-1, Ts.progress);
        string log = C.logger.log;
        // The log opens and closes the lesson with fixed lines and records the violation count and
        // whether the lesson was finished.
        Assert.StartsWith("Начало урока", log);
        Assert.Contains("Число нарушений ТБ|3", log);
        Assert.Contains("Закончен ли урок полностью|False", log);
        Assert.EndsWith("Конец урока", log);
    }

    [Fact]
    public void KnowledgeCheckFailsOnTheFirstViolationAndHeatShowsDistortion()
    {
        OpenCourseScene();
        // With this flag off the danger zone shows heat distortion instead of breaking the glass;
        // it is set before the lesson starts.
        Scenes.Set(UnityEngine.Object.FindObjectOfType<DeathZoneScript>(), "breakGlassNotHeat", false);
        StartLesson(0, true);
        Walk(6, 0);
        Assert.True(C.heat.activeSelf);
        Assert.False(C.brokenGlass.activeSelf);
        Assert.Equal(-1, Ts.progress);
        Assert.Contains("Режим проверки знаний?|True", C.logger.log);
        Walk(0, 0);
        Assert.False(C.heat.activeSelf);
    }

    [Fact]
    public void TheTimeLimitFailsAKnowledgeCheckOnly()
    {
        OpenCourseScene();
        StartLesson(1, false, 60);
        // 70 frames of 1 s each pass a 60 s limit, yet learning mode goes on at progress 0.
        Host.Frames(70, 1f);
        Assert.Equal(0, Ts.progress);
        // In knowledge-check mode the lesson is still running after 59 s and has ended after 61 s,
        // recorded as not finished.
        StartLesson(1, true, 60);
        Host.Frames(59, 1f);
        Assert.Equal(0, Ts.progress);
        Host.Frames(2, 1f);
        Assert.Equal(-1, Ts.progress);
        Assert.Contains("Закончен ли урок полностью|False", C.logger.log);
    }

    /// <summary>
    /// Reads the signed-in user's file in the data directory, decrypts it with Crypt and parses the
    /// JSON into a User.
    /// </summary>
    static User FileUser(string data) =>
        JsonUtility.FromJson<User>(Crypt.Decrypt(File.ReadAllText(Path.Combine(data, "currentUser.zxc")), "YOUR_ENCRYPTION_KEY"));

    [Fact]
    public void J17_TheResultIsKeptWhereTheAdminScreensReadIt()
    {
        OpenCourseScene();
        StartLesson(1, true);
        // The failed knowledge check writes a course row with score 0 but does not raise
        // numberOfCompleted; the finished run below adds the row with score 1.
        Walk(6, 0);                                     // failed: a row, not counted
        StartLesson(1, false);
        Host.Frames(50);
        Walk(0, -8);                                    // finished
        Assert.Equal(-1, Ts.progress);
        // The completed count must agree in the account JSON in the database and in the local user
        // file. The course table named after the user holds both runs for lesson index 1, ordered
        // failed first.
        Assert.Equal(1, (int)Sql(SampleDB, "SELECT (username ->> 'numberOfCompleted')::int FROM account1 WHERE username ->> 'userName' = @n", ("n", user)));
        Assert.Equal(1, FileUser(data).numberOfCompleted);
        Assert.Equal("0,1,false;1,1,true", Sql(CourseDB, "SELECT string_agg(score || ',' || index || ',' || complete, ';' ORDER BY complete) FROM " + user));

        // The admin's user list must show the same count in the user's row and in the course row
        // of the additional info.
        SignedIn("admin");
        Host.Load(0);
        Host.Frames(2);
        Scenes.menu.userList.SetActive(true);
        Host.Frame();
        var row = Scenes.menu.rows.Cast<Transform>().First(r => r.GetChild(0).GetChild(0).GetComponent<Text>().text == user);
        Assert.Equal("1", row.GetChild(1).GetChild(4).GetComponent<Text>().text);
        row.GetChild(0).GetComponent<userListButtonScript>().ShowAdditionalInfo();
        Assert.Equal("1", Scenes.menu.courseRows.GetChild(1).GetChild(2).GetComponent<Text>().text);
    }

    [Fact]
    public void ANameThatIsNoTableNameIsStillCounted()
    {
        // A name with a hyphen, which cannot serve as a plain table name.
        string name = NewName("ann-");
        AddAccount(name, "pass1");
        SignedIn(name);
        try
        {
            OpenCourseScene();
            StartLesson(1, false);
            Host.Frames(50);
            Walk(0, -8);
            Assert.Equal(-1, Ts.progress);
            Assert.Equal(1, (int)Sql(SampleDB, "SELECT (username ->> 'numberOfCompleted')::int FROM account1 WHERE username ->> 'userName' = @n", ("n", name)));
        }
        finally
        {
            // This account is not the fixture's user, so Dispose would not remove it; the finally
            // block deletes it even when an assertion fails.
            Sql(SampleDB, "DELETE FROM account1 WHERE username ->> 'userName' = @n", ("n", name));
        }
    }

    [Fact]
    public void J18_PickedItemsAreCountedNamedShownAndListed()
    {
        OpenCourseScene();
        StartLesson(0, false);
        var pick = C.steps[1].GetComponentInChildren<reparentScript>();
        // Two picks of the same item give a count of 2 but one stored name and one inventory
        // entry.
        pick.PickItem();
        pick.PickItem();
        Assert.Equal(2, KeyCount);
        Assert.Equal(new[] { user + "_Ключ" }, PlayerPrefsX.GetStringArray(user + "_NAMES"));
        Assert.Equal(new[] { "Ключ" }, C.inventory.Cast<Transform>().Select(t => t.name));

        C.inventoryPanel.SetActive(true);
        // The panel's first child is not an item, so entries are read after it. Closing the panel
        // removes the entries after a frame and leaves only that first child.
        var listed = C.inventoryPanel.transform.Cast<Transform>().Skip(1).Select(t => t.GetChild(0).GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(new[] { "Ключ" }, listed);
        C.inventoryPanel.SetActive(false);
        Host.Frame();
        Assert.Equal(1, C.inventoryPanel.transform.childCount);

        // Reloading the scene rebuilds the inventory from the names stored for the user.
        OpenCourseScene();                              // the user's items come back
        Assert.Equal(new[] { "Ключ" }, C.inventory.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void J18_ReparentMovesActivatesAndAddsARigidbody()
    {
        OpenCourseScene();
        StartLesson(0, false);
        var pick = C.steps[1].GetComponentInChildren<reparentScript>();
        var key = pick.child.transform;
        var hand = Scenes.Go("Hand");
        hand.transform.position = new Vector3(1, 2, 3);
        pick.parent = hand;
        // Replace moves the key under the new parent and to its position. UnParent detaches it and
        // returns it to its starting position, (0, 0, 10).
        pick.Replace();
        Assert.Same(hand.transform, key.parent);
        Assert.Equal(new Vector3(1, 2, 3), key.position);
        pick.UnParent();
        Assert.Null(key.parent);
        Assert.Equal(new Vector3(0, 0, 10), key.position);     // back where it started
        pick.ReParent();
        Assert.Same(hand.transform, key.parent);
        // ReReplace also leaves the key under the hand.
        pick.ReReplace();
        Assert.Same(hand.transform, key.parent);
        pick.desiredPos = hand.transform;
        // SetPosition moves the script's own object, not the key, to desiredPos.
        pick.SetPosition();
        Assert.Equal(new Vector3(1, 2, 3), pick.transform.position);
        pick.ObjectToActivate = Scenes.Go("Lamp", active: false);
        pick.ActivateObject();
        Assert.True(pick.ObjectToActivate.activeSelf);
        pick.DeactivateObject();
        Assert.False(pick.ObjectToActivate.activeSelf);
        pick.AddComp();
        Assert.NotNull(pick.GetComponent<Rigidbody>());
    }

    /// <summary>
    /// Counts OnPickUp calls, so the test can see that a pick happened.
    /// </summary>
    class CountedItem : CollectableItem
    {
        public int picks;
        public override void OnPickUp() => picks++;
    }

    [Fact]
    public void J18_ACollectableItemIsPickedWithEInsideItsTrigger()
    {
        OpenCourseScene();
        CountedItem item = null;
        Host.Build(() =>
        {
            var go = Scenes.Go("Torch");
            go.transform.position = new Vector3(-10, 0, 0);
            go.AddComponent<BoxCollider>().isTrigger = true;
            item = go.AddComponent<CountedItem>();
        });
        // Walking into the trigger alone picks nothing; E held for one frame inside it does. The
        // count is only checked to be above 0.
        Walk(-10, 0);
        Assert.Equal(0, item.picks);
        Press(KeyCode.E, 1);
        Assert.True(item.picks > 0);
        // The item is linked to the game manager's object.
        Assert.Same(Scenes.ui.gm.gameObject, item.gm);
    }
}
