/*
 * Runs account scenarios on the menu scene: each test makes an account under a fresh name, drives
 * the sign-up and sign-in fields by setting their text and invoking button clicks directly, then
 * checks the menu's widgets, the account1 table through Sql on SampleDB and the encrypted
 * current-user file. Frames are advanced through Host only where the checked behaviour waits on a
 * frame, such as the user list filling once it is activated or the status message clearing. Each
 * test stores its account name in user before creating anything, so Dispose can remove it. Admin
 * scenarios sign in as the admin account with a password taken from the environment.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>J1–J6: accounts, the current-user file and the admin's user list, on the menu scene.</summary>
public class AccountTests : World
{
    /// <summary>
    /// Falls back to a fixed default when ADMIN_PASSWORD is unset; the admin sign-in checks need it
    /// to match the admin account's stored password.
    /// </summary>
    static string AdminPassword => Environment.GetEnvironmentVariable("ADMIN_PASSWORD") ?? "adminpass";
    /// <summary>
    /// Set by each test to the account it creates, so Dispose removes that account even when an
    /// assertion fails partway through.
    /// </summary>
    string user;
    /// <summary>
    /// Tests expect this encrypted file to be written on sign-in and gone after log-out or once its
    /// account no longer exists.
    /// </summary>
    string CurrentUserFile => Path.Combine(data, "currentUser.zxc");

    /// <summary>
    /// Scene 0 is the menu; two frames pass before any test reads Scenes.menu.
    /// </summary>
    void OpenMenu()
    {
        Host.Load(0);
        Host.Frames(2);
    }

    /// <summary>
    /// The click is invoked synchronously, so the status text can be asserted on the very next line
    /// without advancing a frame; SignIn works the same way.
    /// </summary>
    void SignUp(string name, string password)
    {
        Scenes.menu.signUpName.text = name;
        Scenes.menu.signUpPass.text = password;
        Scenes.menu.signUpButton.onClick.Invoke();
    }

    void SignIn(string name, string password)
    {
        Scenes.menu.signInName.text = name;
        Scenes.menu.signInPass.text = password;
        Scenes.menu.signInButton.onClick.Invoke();
    }

    public override void Dispose()
    {
        // A test whose account was never named leaves user null, and only the base cleanup runs.
        if (user != null) RemoveUser(user);
        base.Dispose();
    }

    [Fact]
    public void J1_SignUpWritesTheAccountAndTheStatusClearsItself()
    {
        user = NewName("signup");
        OpenMenu();
        SignUp(user, "secret1");
        Assert.Equal("Registered successfully", Scenes.menu.status.text);
        // Exactly one account under the new name is expected.
        Assert.Equal(1, Accounts(user));
        // The account is stored as JSON in the username column; the test expects the stored
        // password to equal the typed one.
        var row = JsonUtility.FromJson<User>((string)Sql(SampleDB, "SELECT username::text FROM account1 WHERE username ->> 'userName' = @n", ("n", user)));
        Assert.Equal("secret1", row.password);
        // 110 frames is the window within which the status message must have cleared itself back
        // to null.
        Host.Frames(110);
        Assert.Null(Scenes.menu.status.text);
    }

    [Fact]
    public void SignUpRefusesBadNamesPasswordsDuplicatesAndAdmin()
    {
        user = NewName("dup");
        OpenMenu();
        // Each case breaks one rule: an empty name, a name that starts with a digit, and a
        // four-character password against the five-symbol minimum; the matching status is checked
        // after each attempt.
        var cases = new[] { ("", "secret1", "Enter name"), ("1" + user, "secret1", "Login must start with a letter"), (user, "1234", "Password must be 5+ symbols") };
        foreach (var (name, password, status) in cases)
        {
            SignUp(name, password);
            Assert.Equal(status, Scenes.menu.status.text);
        }
        // None of the refused attempts may have written an account.
        Assert.Equal(0, Accounts(user));
        SignUp(user, "secret1");
        // A second sign-up under the same name with another password must be refused, leaving the
        // single account.
        SignUp(user, "secret2");
        Assert.Equal("Account already exists", Scenes.menu.status.text);
        Assert.Equal(1, Accounts(user));
        // Signing up as admin is expected to be refused silently: the status set to "before" must
        // stay untouched and the admin count unchanged.
        long admins = Accounts("admin");
        Scenes.menu.status.text = "before";
        SignUp("admin", "secret1");
        Assert.Equal("before", Scenes.menu.status.text);
        Assert.Equal(admins, Accounts("admin"));
    }

    [Fact]
    public void J2_SignInShowsTheNameWritesTheFileAndTheLastOnline()
    {
        user = NewName("signin");
        AddAccount(user, "secret1");
        OpenMenu();
        SignIn(user, "secret1");
        var menu = Scenes.menu;
        // After sign-in the label shows the user, both forms hide and log-out appears, while a
        // non-admin account must not see the admin button.
        Assert.Equal(user, menu.logged.text);
        Assert.False(menu.signIn.activeSelf);
        Assert.False(menu.signUp.activeSelf);
        Assert.True(menu.logOutButton.gameObject.activeSelf);
        Assert.False(menu.adminButton.gameObject.activeSelf);
        // The current-user file holds the user as JSON, decrypted here with the key string passed;
        // its userName must match the account.
        var saved = JsonUtility.FromJson<User>(Crypt.Decrypt(File.ReadAllText(CurrentUserFile), "YOUR_ENCRYPTION_KEY"));
        Assert.Equal(user, saved.userName);
        // Sign-in must also stamp a non-empty lastOnline in the account's JSON.
        Assert.False(string.IsNullOrEmpty((string)Sql(SampleDB, "SELECT username ->> 'lastOnline' FROM account1 WHERE username ->> 'userName' = @n", ("n", user))));
    }

    [Fact]
    public void SignInAnswersUnknownNameWrongPasswordAndShowsTheAdminButton()
    {
        user = NewName("wrong");
        AddAccount(user, "secret1");
        OpenMenu();
        // A fresh name has no account, so this attempt must report it missing, and the next one,
        // with the right name, reports the wrong password.
        SignIn(NewName("nobody"), "secret1");
        Assert.Equal("Account not found", Scenes.menu.status.text);
        SignIn(user, "secret2");
        Assert.Equal("Wrong Password", Scenes.menu.status.text);
        // Neither failed attempt may write the current-user file.
        Assert.False(File.Exists(CurrentUserFile));
        // Signing in as admin must bring up the admin button.
        SignIn("admin", AdminPassword);
        Assert.True(Scenes.menu.adminButton.gameObject.activeSelf);
    }

    [Fact]
    public void J3_TheFileSignsInAtStartAndLogOutForgetsIt()
    {
        user = NewName("stay");
        AddAccount(user, "secret1");
        // The current-user file is prepared for this user, so opening the menu must sign in from
        // it with no click.
        SignedIn(user);
        // numberOfCompleted is set to 3 before the menu opens; it must still read 3 afterwards, so
        // the start-up sign-in may not overwrite the stored counter.
        Sql(SampleDB, "UPDATE account1 SET username = jsonb_set(username::jsonb, '{numberOfCompleted}', '3')::json WHERE username ->> 'userName' = @n", ("n", user));
        OpenMenu();
        var menu = Scenes.menu;
        Assert.Equal(user, menu.logged.text);
        Assert.Equal("3", Sql(SampleDB, "SELECT username ->> 'numberOfCompleted' FROM account1 WHERE username ->> 'userName' = @n", ("n", user)));
        Assert.True(menu.logOutButton.gameObject.activeSelf);
        Assert.False(menu.signIn.activeSelf);
        // Log-out must delete the file, reset the label, show the sign-in form again and keep the
        // admin button hidden.
        menu.logOutButton.onClick.Invoke();
        Assert.False(File.Exists(CurrentUserFile));
        Assert.Equal("Not logged in", menu.logged.text);
        Assert.True(menu.signIn.activeSelf);
        Assert.False(menu.adminButton.gameObject.activeSelf);

        // The file is written again and scene 1 loaded to check that the Text under its
        // CheckAuthScript shows the same user.
        SignedIn(user);
        Host.Load(1);
        Host.Frames(2);
        Assert.Equal(user, UnityEngine.Object.FindObjectOfType<CheckAuthScript>().GetComponentInChildren<Text>().text);

        // With the account removed, opening the menu must end signed out with no current-user file
        // left.
        RemoveUser(user);
        OpenMenu();
        Assert.False(Scenes.menu.logOutButton.gameObject.activeSelf);
        Assert.True(Scenes.menu.signIn.activeSelf);
        Assert.False(File.Exists(CurrentUserFile));
    }

    /// <summary>
    /// Activating the user list and advancing one frame lets it build its rows for whichever user
    /// is signed in.
    /// </summary>
    void OpenUserList(string signedIn)
    {
        SignedIn(signedIn);
        OpenMenu();
        Scenes.menu.userList.SetActive(true);
        Host.Frame();
    }

    /// <summary>
    /// Rows are matched by the name Text at child 0 of each row's child 0; null when no row carries
    /// the name.
    /// </summary>
    Transform Row(string name) =>
        Scenes.menu.rows.Cast<Transform>().FirstOrDefault(r => r.GetChild(0).GetChild(0).GetComponent<Text>().text == name);

    [Fact]
    public void J4_TheAdminSeesOneRowPerAccountSortedByName()
    {
        user = NewName("listed");
        AddAccount(user, "secret1", completed: 4);
        OpenUserList("admin");
        var names = Scenes.menu.rows.Cast<Transform>().Select(r => r.GetChild(0).GetChild(0).GetComponent<Text>().text).ToList();
        // The row count must equal every account in account1, admin included, and the names must
        // be in ordinal order.
        Assert.Equal((long)Sql(SampleDB, "SELECT count(*) FROM account1"), names.Count);
        Assert.Equal(names.OrderBy(n => n, StringComparer.Ordinal), names);
        // Child 4 of the row's second child must show numberOfCompleted, here the 4 passed to
        // AddAccount.
        Assert.Equal("4", Row(user).GetChild(1).GetChild(4).GetComponent<Text>().text);
    }

    [Fact]
    public void AnyoneElseGetsNoRows()
    {
        user = NewName("plain");
        AddAccount(user, "secret1");
        OpenUserList(user);
        // A non-admin opening the list must get an empty container.
        Assert.Equal(0, Scenes.menu.rows.childCount);
    }

    [Fact]
    public void J5_DetailsShowCompleteRowsPerCourseAndBackClearsThem()
    {
        user = NewName("Carol");
        AddAccount(user, "secret1");
        // Each user's course results are kept in a CourseDB table named after the user; the two
        // rows give course 0 complete with score 6 and course 1 incomplete.
        Sql(CourseDB, "CREATE TABLE " + user + " (index integer, date text, score integer, complete boolean)");
        Sql(CourseDB, "INSERT INTO " + user + " VALUES (0, '2026-01-02', 6, true), (1, '2026-01-03', 1, false)");
        OpenUserList("admin");
        // The row's first child carries the button script that drives details, the info toggle and
        // deletion.
        var button = Row(user).GetChild(0).GetComponent<userListButtonScript>();
        button.ShowAdditionalInfo();
        var rows = Scenes.menu.courseRows;
        // One detail row is expected per course in the game's course list.
        Assert.Equal(Scenes.ui.gm.courses.Length, rows.childCount);
        // The first row must show the first course's title, the date and the score of its complete
        // result.
        Assert.Equal(new[] { "Осмотр щитовой", "2026-01-02", "6" }, Enumerable.Range(0, 3).Select(i => rows.GetChild(0).GetChild(i).GetComponent<Text>().text));
        // The incomplete result must show "-" in place of its date.
        Assert.Equal("-", rows.GetChild(1).GetChild(1).GetComponent<Text>().text);
        Assert.True(Scenes.menu.infoScreen.activeSelf);

        // Going back must clear the course rows within a frame and hide the info screen.
        Scenes.menu.list.HideAdInfo();
        Host.Frame();
        Assert.Equal(0, rows.childCount);
        Assert.False(Scenes.menu.infoScreen.activeSelf);

        // Two ShowInfo calls on one button must toggle, so the row's Animator receives ShowInfo
        // and then HideInfo.
        button.ShowInfo();
        button.ShowInfo();
        Assert.Equal(new[] { "ShowInfo", "HideInfo" }, Row(user).GetComponent<Animator>().triggers);
    }

    [Fact]
    public void J6_DeleteRemovesTheAccountTheTableAndTheRow()
    {
        user = NewName("deleted");
        AddAccount(user, "secret1");
        Sql(CourseDB, "CREATE TABLE " + user + " (index integer, date text, score integer, complete boolean)");
        OpenUserList("admin");
        var row = Row(user);
        var button = row.GetChild(0).GetComponent<userListButtonScript>();

        // A left click must not spawn a delete button.
        button.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Left });
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Button>(), b => b.name == "DeleteButton");
        // The right click spawns the first delete button; holding the right mouse button at (30,
        // 40) for a frame and then calling OnMouseOver must spawn a second one at that mouse
        // position.
        button.OnPointerClick(new PointerEventData(null) { button = PointerEventData.InputButton.Right });
        Input.mousePosition = new Vector3(30, 40, 0);
        Input.SetKey(KeyCode.Mouse1, true);
        Host.Frame();
        button.OnMouseOver();
        var spawned = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.name == "DeleteButton").ToList();
        Assert.Equal(2, spawned.Count);
        Assert.Equal(new Vector3(30, 40, 0), spawned[1].transform.position);

        // Clicking the first delete button must, after a frame, remove the account, drop the
        // user's course table and destroy the list row.
        spawned[0].onClick.Invoke();
        Host.Frame();
        Assert.Equal(0, Accounts(user));
        Assert.False((bool)Sql(CourseDB, "SELECT EXISTS (SELECT * FROM information_schema.tables WHERE table_name = @n)", ("n", user)));
        Assert.Null(Row(user));
        // row == null uses the engine's Object equality, under which a destroyed Transform
        // compares equal to null.
        Assert.True(row == null);
    }
}
