/*
 * Signs users in and up against a PostgreSQL table through Npgsql, where each account is one row
 * whose JSON column holds a serialized User, matched by its userName field. A successful sign-in
 * stamps lastOnline and writes the same JSON back to the row and, encrypted with Crypt, to a local
 * file. Start reads that file to sign in again without the form, once InitializeDB has ensured the
 * table exists. UI state follows the outcome: the forms hide, the name label moves, the logout
 * button shows, and the admin button appears for the account named admin. Status messages clear
 * after two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Npgsql;
using System.IO;

public class AuthScript : MonoBehaviour
{


    /// <summary>
    /// Set by SqlSignIn to the last row whose userName matched, or left null when none did.
    /// </summary>
    private User clientUser;
    [SerializeField] private GameObject adminButton;


    private User user1;
    private string AuthKey;
    private string idToken;
    private string localId;
    /// <summary>
    /// True after a sign-in from the form or the saved file, false after LogOut or a failed lookup;
    /// Start uses it to show or hide the logout button.
    /// </summary>
    public bool logged;

    #region Public Members

    [SerializeField] private GameObject signIn;
    [SerializeField] private GameObject signUp;

    [SerializeField] private InputField signInName;
    [SerializeField] private InputField signUpName;
    [SerializeField] private InputField signInPass;
    [SerializeField] private InputField signUpPass;
    private string loggedName;
    private string loggedPass;
    private string uName;
    private string uLocalId;
    private string uPassword;

    public TextMeshProUGUI loggedText;
    public TextMeshProUGUI statusText;
    public GameObject logOutButton;

    public GameObject aboveText;
    private User user;

    public Dropdown courseDropDown;
    private string[] options;
    #endregion
    private string databaseURL = "https://sample-project.example/users";
    private string connString = "Server=localhost;Port=5433;Username=postgres;Password=YOUR_DB_PASSWORD;Database=sampleDB";
    private string connString2 = "Server=localhost;Port=5433;Username=postgres;Password=YOUR_DB_PASSWORD;Database=CourseDB";
    /// <summary>
    /// Filled in Start with each GameManager course name.
    /// </summary>
    private List<string> courses = new List<string>();
    /// <summary>
    /// Key handed to Crypt for the local sign-in file; CheckAuthScript decrypts the same file with
    /// its own copy of the key.
    /// </summary>
    private string password = "YOUR_ENCRYPTION_KEY";

    string path;
    GameManager gm;
    /// <summary>
    /// Order matters: the table must exist before LogInAuto queries it, and path must be set before
    /// LogInAuto reads it. Needs an object tagged GM that carries a GameManager.
    /// </summary>
    void Start()
    {
        InitializeDB();
        gm = GameObject.FindGameObjectWithTag("GM").GetComponent<GameManager>();
        for (int i = 0; i < gm.courses.Length; i++)
        {
            courses.Add(gm.courses[i].courseName);
        }
        path = Application.persistentDataPath + "/currentUser.zxc";
        LogInAuto();
        if (!logged)
        {
            logOutButton.SetActive(false);
        }
        else
        {
            logOutButton.SetActive(true);
        }
        

    }
    private void InitializeDB()
    {
        using (NpgsqlConnection connbase1 = new NpgsqlConnection(connString))
        {
            NpgsqlCommand cmd1 = new NpgsqlCommand(@"
            CREATE DATABASE IF NOT EXISTS sampleDB
            WITH OWNER = postgres
            ENCODING = 'UTF8'
            CONNECTION LIMIT = -1;", connbase1);

        }
        using (NpgsqlConnection connbase2 = new NpgsqlConnection(connString2))
        {
            NpgsqlCommand cmd2 = new NpgsqlCommand(@"
            CREATE DATABASE IF NOT EXISTS CourseDB
            WITH OWNER = postgres
            ENCODING = 'UTF8'
            CONNECTION LIMIT = -1;", connbase2);

        }
        // Makes the accounts table with a serial id and one JSON column for the whole User; IF NOT
        // EXISTS turns later starts into a no-op. Open throws when the server can't be reached,
        // and this runs on the main thread from Start.
        using (NpgsqlConnection conn = new NpgsqlConnection(connString))
        {
            conn.Open();
            using (NpgsqlCommand cmd = new NpgsqlCommand())
            {
                cmd.Connection = conn;
                cmd.CommandText = "CREATE TABLE IF NOT EXISTS account1 (id serial PRIMARY KEY, username JSON NOT NULL)";
                cmd.ExecuteNonQuery();
            }
        }
    }
    private void MarkCompletedCourses()
    {
    }
    public void LogOut()
    {
        logged = false;
        logOutButton.SetActive(false);
        loggedText.text = "Not logged in";
        // The label drops to y -258 while signed out; a sign-in moves it to 50.
        loggedText.rectTransform.localPosition = new Vector3(loggedText.rectTransform.localPosition.x, -258, loggedText.rectTransform.localPosition.z);
        // Deleting the saved file stops the next Start from signing in automatically.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        SetIn();
        HideAdminButton();
    }
    /// <summary>
    /// Exactly one form is shown at a time; HideAuthForms hides both.
    /// </summary>
    public void SetIn()
    {
        signIn.SetActive(true);
        signUp.SetActive(false);
    }
    public void SetUp()
    {
        signUp.SetActive(true);
        signIn.SetActive(false);
    }
    public void HideAuthForms()
    {
        signUp.SetActive(false);
        signIn.SetActive(false);
        Debug.Log("Hide");
    }
    public void GetData()
    {
        SqlSignIn();
    }
    public void SendToBase()
    {
        SqlSignUp();
    }
    private void SqlSignIn()
    {
        // Reset first so a match from an earlier attempt can't be reused.
        clientUser = null;
        using (NpgsqlConnection conn = new NpgsqlConnection(connString))
        {
            conn.Open();
            Debug.Log(conn.State);
            using (NpgsqlCommand cmd1 = new NpgsqlCommand())
            {
                cmd1.Connection = conn;
                // Asks whether account1 exists; the answer is logged before the lookup.
                cmd1.CommandText = "SELECT EXISTS (SELECT relname FROM pg_class WHERE relname = 'account1');";
                NpgsqlDataReader nr = cmd1.ExecuteReader();
                while (nr.Read())
                {
                    Debug.Log(nr[0].ToString());
                    if (nr[0].ToString() == null)
                    {
                        statusText.text = "No Connection";
                        StartCoroutine(HideStatus());
                        return;
                    }
                }
                nr.Close();
            }
            using (NpgsqlCommand cmd = new NpgsqlCommand())
            {
                cmd.Connection = conn;
                cmd.CommandText = @"SELECT
                username
                FROM
                account1
                WHERE
                username ->> 'userName' = @userName;";
                // The name is bound as a parameter and compared with the userName field inside the
                // JSON; if several rows match, the last one read wins.
                cmd.Parameters.AddWithValue("@userName", signInName.text);
                NpgsqlDataReader nr = cmd.ExecuteReader();
                while(nr.Read())
                {
                    clientUser = JsonUtility.FromJson<User>(nr[0].ToString());
                    Debug.Log(clientUser.userName);
                }
                nr.Close();
            }
        }
        if (clientUser == null)
        {
            Debug.Log("Not Found");
            logged = false;
            logOutButton.SetActive(false);
            statusText.text = "Account not found";
            StartCoroutine(HideStatus());
            return;
        }
        else
        {
            // Compares the typed password with the password field stored in the row's JSON,
            // character for character.
            if (signInPass.text == clientUser.password)
            {
                Debug.Log("SUCCESS");
                logged = true;
                logOutButton.SetActive(true);
                // lastOnline is stamped before serializing, so the local file and the row get the
                // same text; the UPDATE replaces the row's whole JSON value.
                clientUser.lastOnline = System.DateTime.Now.ToString();
                string json = JsonUtility.ToJson(clientUser);

                // File.WriteAllText replaces any earlier file, so it holds the most recent
                // sign-in.
                File.WriteAllText(path, Crypt.Encrypt(json, password));

                using (NpgsqlConnection conn1 = new NpgsqlConnection(connString))
                {
                    conn1.Open();
                    using (NpgsqlCommand cmd2 = new NpgsqlCommand())
                    {
                        cmd2.Connection = conn1;
                        cmd2.CommandText = @"UPDATE account1
                        SET username = CAST(@json AS json)
                        WHERE
                        username ->> 'userName' = @userName;";
                        cmd2.Parameters.AddWithValue("@json", json);
                        cmd2.Parameters.AddWithValue("@userName", clientUser.userName);
                        cmd2.ExecuteNonQuery();
                    }
                }

                loggedText.text = clientUser.userName;
                loggedText.rectTransform.localPosition = new Vector3(loggedText.rectTransform.localPosition.x, 50, loggedText.rectTransform.localPosition.z);
                MarkCompletedCourses();
                HideAuthForms();
                // The admin button depends on the account's name being exactly admin.
                if (clientUser.userName == "admin")
                {
                    ShowAdminButton();
                }
            }
            else if (signInName.text.Length <= 0)
            {
                statusText.text = "Account not found";
                StartCoroutine(HideStatus());
            }
            else
            {
                statusText.text = "Wrong Password";
                StartCoroutine(HideStatus());
                Debug.Log("FAIL");
            }
        }
        // clientUser can't be null here, since the not-found branch returned; this only logs a
        // name mismatch.
        if (clientUser.userName != signInName.text)
        {
            Debug.Log("User Not Found");
        }
    }

    private void SqlSignUp()
    {
        // Sign-up under the name admin is refused with no status message, so that name can't be
        // registered here.
        if(signUpName.text == "admin")
        {
            return;
        }
        if (signUpName.text.Length <= 0)
        {
            statusText.text = "Enter name";
            StartCoroutine(HideStatus());
            return;
        }
        // The checks run in order and stop at the first failure: empty name, first character not a
        // letter ("1abc" fails), password under five characters ("abcd" fails, "abcde" passes).
        if (signUpName.text.Length > 0 && !char.IsLetter(signUpName.text[0]))
        {
            statusText.text = "Login must start with a letter";
            StartCoroutine(HideStatus());
            return;
        }
        if (signUpPass.text.Length < 5 )
        {
            statusText.text = "Password must be 5+ symbols";
            StartCoroutine(HideStatus());
            return;
        }
        bool exists = false;
        User user = new User();

        user.userName = signUpName.text;
        user.password = signUpPass.text;


        // Only userName and password are assigned before serializing.
        string json = JsonUtility.ToJson(user);

        using (NpgsqlConnection conn = new NpgsqlConnection(connString))
        {
            conn.Open();
            using (NpgsqlCommand cmd1 = new NpgsqlCommand())
            {
                cmd1.Connection = conn;
                cmd1.CommandText = "SELECT EXISTS (SELECT relname FROM pg_class WHERE relname = 'account1');";
                NpgsqlDataReader nr = cmd1.ExecuteReader();
                while (nr.Read())
                {
                    Debug.Log(nr[0].ToString());
                    if (nr[0].ToString() == null)
                    {
                        statusText.text = "No Connection";
                        StartCoroutine(HideStatus());
                        return;
                    }
                }
                nr.Close();
            }
            using (NpgsqlCommand cmd = new NpgsqlCommand())
            {
                cmd.Connection = conn;
                cmd.CommandText = @"SELECT
                username ->> 'userName' AS userName
                FROM
                account1
                WHERE
                username ->> 'userName' = @userName;";
                cmd.Parameters.AddWithValue("@userName", signUpName.text);
                NpgsqlDataReader nr = cmd.ExecuteReader();
                while (nr.Read())
                {
                    Debug.Log(nr[0].ToString());
                    // Exact string comparison, so a name that differs only in letter case counts
                    // as new.
                    if (signUpName.text == nr[0].ToString() && signUpName != null && signUpName.text.Length > 0)
                    {
                        exists = true;
                    }
                }
                nr.Close();
            }
            if (exists)
            {
                Debug.Log("ALREADY");
                statusText.text = "Account already exists";
                StartCoroutine(HideStatus());
            }
            else
            {
                // The duplicate check and this INSERT are separate statements, so the row is
                // written only when the lookup found no match.
                using (NpgsqlCommand cmd = new NpgsqlCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandText = @"INSERT INTO account1 (username)
                VALUES 
                (CAST(@json AS json));";
                    cmd.Parameters.AddWithValue("@json", json);
                    cmd.ExecuteNonQuery();
                    statusText.text = "Registered successfully";
                    StartCoroutine(HideStatus());
                }
            }
        }
    }

    private void LogInAuto()
    {
        
        User user = new User();
        
        if(File.Exists(path))
        {
            Debug.Log("EXISTS");
            Debug.Log(File.ReadAllBytes(path));
            // Decrypts the saved file back into a User; this copy is only a claim until a server
            // row confirms it.
            user = JsonUtility.FromJson<User>(Crypt.Decrypt(File.ReadAllText(path) , password));
            if (user != null)
            {
                // The file signs in only an account that the server holds with the same password,
                // and the server's own record is the one kept; any other file is forgotten.
                using (NpgsqlConnection conn = new NpgsqlConnection(connString))
                {
                    conn.Open();
                    using (NpgsqlCommand cmd = new NpgsqlCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = "SELECT username FROM account1 WHERE username ->> 'userName' = @userName;";
                        cmd.Parameters.AddWithValue("@userName", user.userName);
                        // user is cleared so that only a matching server row can set it again;
                        // with several matches the last one read is kept.
                        User saved = user;
                        user = null;
                        NpgsqlDataReader nr = cmd.ExecuteReader();
                        while (nr.Read())
                        {
                            User row = JsonUtility.FromJson<User>(nr[0].ToString());
                            if (row.password == saved.password)
                            {
                                user = row;
                            }
                        }
                        nr.Close();
                    }
                }
                if (user == null)
                {
                    File.Delete(path);
                }
            }
        }
        else
        {
            user = null;
        }
        // From here the steps mirror a successful SqlSignIn: stamp lastOnline, rewrite the
        // encrypted file and the row, update the label and hide the forms.
        if (user != null)
        {
            logged = true;
            logOutButton.SetActive(true);
            loggedText.text = user.userName;
            loggedText.rectTransform.localPosition = new Vector3(loggedText.rectTransform.localPosition.x, 50, loggedText.rectTransform.localPosition.z);
            MarkCompletedCourses();
            user.lastOnline = System.DateTime.Now.ToString();
            string json = JsonUtility.ToJson(user);

            File.WriteAllText(path, Crypt.Encrypt(json, password));

            using (NpgsqlConnection conn = new NpgsqlConnection(connString))
            {
                conn.Open();
                using (NpgsqlCommand cmd = new NpgsqlCommand())
                {
                    cmd.Connection = conn;
                    cmd.CommandText = @"UPDATE account1
                        SET username = CAST(@json AS json)
                        WHERE
                        username ->> 'userName' = @userName;";
                    cmd.Parameters.AddWithValue("@json", json);
                    cmd.Parameters.AddWithValue("@userName", user.userName);
                    cmd.ExecuteNonQuery();
                }
            }
            HideAuthForms();
            if (user.userName == "admin")
            {
                ShowAdminButton();
            }
        }
    }
    private void ShowAdminButton()
    {
        adminButton.SetActive(true);
    }
    private void HideAdminButton()
    {
        adminButton.SetActive(false);
    }

    IEnumerator HideStatus()
    {
        // Real-time wait, so the message still clears while Time.timeScale is zero; each call
        // starts its own coroutine.
        yield return new WaitForSecondsRealtime(2.0f);

        statusText.text = null;
    }
}
