/*
 * Drives one row of the administrator's user list and its detail screen. The row holds the User it
 * represents. ShowAdditionalInfo switches from the list canvas to the info screen and, for each
 * course in the GameManager's course array, reads that user's table in a second database to fill a
 * course row with completion date and score. delUser removes the account from the accounts
 * database, drops the user's table from the course database and destroys the list row. Right-click
 * handlers spawn a delete button at the mouse, and ShowInfo toggles an animated info panel.
 */
using Npgsql;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class userListButtonScript : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Found by the GM tag in Start, so ShowAdditionalInfo must not run before Start.
    /// </summary>
    GameManager gm;             //we need GameManager to access say number of courses
    /// <summary>
    /// Accounts are stored as JSON rows in the first database; course results are stored in the
    /// second, in one table per user name.
    /// </summary>
    private string connString = "Server=localhost;Port=5433;Username=postgres;Password=YOUR_DB_PASSWORD;Database=sampleDB";    //ADDRESS of once database AKA where it lives
    private string connString2="Server=localhost;Port=5433;Username=postgres;Password=YOUR_DB_PASSWORD;Database=CourseDB";     //second address
    private bool shown=false;                                                           //prevents doubling of code
    [SerializeField] private GameObject unactive;                                       //info panel in front of the panel
    [SerializeField] private Text userName;                                             //user name variable
    [SerializeField] private Text lastOnline;                                           //last online text
    [SerializeField] private Text lastOnlineSource;                                     //hidden last online part of text
    [SerializeField] private Canvas mainList;                                           //userlist panel
    [SerializeField] private GameObject infoScreen;                                     //info panel
    [SerializeField] private GameObject coursePrefab;                                   //coursePrefab which will be used in info panel -> courseParent
    [SerializeField] private GameObject courseParent;                                   //the most aboceve prefab will instantiate inside this gameObject
    public User attachedUser;                                                           //we save which user this button belongs/ this way we can also edit it

    [SerializeField] private GameObject delButtonPrefab;                                //prefab for the button that shows up when we click a user

    /// <summary>
    /// globalDate and globalScore keep the last values read and are displayed only when the most
    /// recent row read had complete set.
    /// </summary>
    private string globalDate;                                                          //date of the last read course
    private int globalScore;                                                            //score of the last read course
    public UnityEvent rightClick;                                                       //unity event we can slot functions into

    private void Start()
    {

        gm = GameObject.FindGameObjectWithTag("GM").GetComponent<GameManager>();            //ref
        rightClick.AddListener(RightClick);                                                             //and slots a function into it
    }

    /// <summary>
    /// Accepts only names that start with a letter or underscore followed by letters, digits or
    /// underscores, and rejects null; e.g. "user_1" passes, while "1user" and "a b" fail. The
    /// user's table name is put into SQL text only when this check holds.
    /// </summary>
    internal static bool IsSafeTableName(string name)                                    //user names are used as table names, only plain identifiers are allowed
    {
        return name != null && Regex.IsMatch(name, "^[A-Za-z_][A-Za-z0-9_]*$");
    }

    public void delUser()                                                                //when we press the delete button on which this script is
    {
        using (var conn = new NpgsqlConnection(connString))                                                 //NOTE: Npgsql //Create a connection to the database using a connection string.  
        {
            conn.Open();
            using (var cmd = new NpgsqlCommand())                                           //Create a SQL command using an NpgsqlCommand object
            {
                cmd.Connection = conn;                                                      //Associate the connection with the command - this command will be .. 

                // The name is passed as a parameter and compared with the userName field extracted
                // from the JSON column, so every account with that name is deleted.
                cmd.CommandText = "DELETE FROM\r\n                account1\r\n                WHERE\r\n                username ->> 'userName' = @name;";
                // A null userName is sent as an empty string, so the parameter always has a value.
                cmd.Parameters.AddWithValue("name", attachedUser.userName ?? string.Empty);
                cmd.ExecuteNonQuery(); //execute SQL and dont expct any return
            }
        }
        // Table names can't be query parameters, so the name is concatenated into DROP TABLE only
        // when it matches the identifier pattern; otherwise the account row is still deleted and
        // the table is left in place.
        if (IsSafeTableName(attachedUser.userName))
        {
            using (var conn2 = new NpgsqlConnection(connString2))       //but as you can see we have two database, where single user has its own table
            {
                conn2.Open();
                using (var cmd2 = new NpgsqlCommand())
                {
                    cmd2.Connection = conn2;
                    // IF EXISTS turns the drop into a no-op for users who never got a course
                    // table.
                    cmd2.CommandText = "DROP TABLE IF EXISTS " + attachedUser.userName + ";";
                    cmd2.ExecuteNonQuery();

                }
                
            }
        }

        // The script sits on the row's button, so the parent is the whole row that UListScript
        // created.
        Destroy(transform.parent.gameObject);       //make sure parrent gameobject and script are aligned in the very right order otherwise null refs will happen
    }
        /// <summary>
        /// Runs while the cursor is over this object's collider; on the frame the right button is
        /// pressed, it spawns the delete button at the mouse's screen position.
        /// </summary>
        public void OnMouseOver()                                                                //INPUT RELATED - ALWAYS ON IN THE UPDATE
    {
        if (Input.GetMouseButtonDown(1))                                                         //on right click show the delete button
        {
            Debug.Log("TEST");
            GameObject del = Instantiate(delButtonPrefab, Input.mousePosition, Quaternion.identity);        //instantiate the button that shows  up on a clikc
            del.GetComponent<Button>().onClick.AddListener(delUser);                                        //the spawned button deletes this row's user
        }
    }
    public void ShowAdditionalInfo()        //called upon clicking ontop user in the list
    {
        // Holds the text of the EXISTS result, which is compared with "True" below.
        string hasTable = "False";
        string tempDateOfCompletion;
        bool tempStatus = false;
        int score;
        // The clicked button's first child holds the user-name label, which is copied to the info
        // screen.
        userName.text = transform.GetChild(0).GetComponent<Text>().text;//usage id transferring info from the clicked prefab into the one being shown
        lastOnline.text = lastOnlineSource.text;//same as above
        mainList.enabled = false;               //switch from one panel to another, dissabled the main one
        infoScreen.SetActive(true);             // for the one that will be shown

        // Course index i is the value of the index column in the user's table, so the order of
        // gm.courses must match the stored indexes; e.g. the third course reads rows where index =
        // 2.
        for (int i = 0; i < gm.courses.Length; i++)             //course indexes... we need to use index #s in the courses to identify the  user and their completion. ALWYAS LEAVE THEM IN ORDER
        {
            // A new connection is opened for every course, and the table check is repeated each
            // time.
            using (var conn2 = new NpgsqlConnection(connString2))       //SQL
            {
                conn2.Open();
                using (var cmd2 = new NpgsqlCommand())
                {
                    cmd2.Connection = conn2;
                    // EXISTS returns a single row with one boolean, which is read into hasTable.
                    cmd2.CommandText = "SELECT EXISTS (SELECT * FROM information_schema.tables WHERE table_name = @name);";
                    cmd2.Parameters.AddWithValue("name", (attachedUser.userName ?? string.Empty).ToLowerInvariant());
                    NpgsqlDataReader dr2 = cmd2.ExecuteReader();
                    while (dr2.Read())
                    {
                        hasTable = dr2[0].ToString();
                    }
                    dr2.Close();
                    if (hasTable == "True" && IsSafeTableName(attachedUser.userName))                     //if table exists assume they have a table in the database
                    {
                        using (var cmdChecker = new NpgsqlCommand())    //second command
                        {
                            cmd2.Connection = conn2;
                            cmd2.Parameters.Clear();
                            // The user name becomes the table name and i becomes the index filter,
                            // both placed directly into the SQL text; the name has already passed
                            // the identifier pattern check.
                            cmd2.CommandText = "SELECT date, score, complete FROM " + attachedUser.userName + " WHERE index = " + i.ToString() + ";";
                            NpgsqlDataReader dr = cmd2.ExecuteReader();
                            // If several rows share the same index, the last one read wins.
                            while (dr.Read())                                           //read and saave the data taken from the the table of user in the database
                            {
                                Debug.Log(dr.FieldCount);
                                tempDateOfCompletion = dr[0].ToString();
                                // Columns come in the order date, score, complete, so score must
                                // be an integer column and complete a boolean for GetInt32 and
                                // GetBoolean to work.
                                score = dr.GetInt32(1);
                                Debug.Log(dr.GetBoolean(2));
                                tempStatus = dr.GetBoolean(2);
                                Debug.Log(tempDateOfCompletion + " " + score.ToString() + " " + tempStatus.ToString());
                                globalDate = tempDateOfCompletion;
                                globalScore = score;
                            }
                            dr.Close();
                        }
                    }
                }
            }
            //instantiate a prefab with 3 variables, 1 course name, 2 its completion, 3 scores in checks if course was ever completed
            GameObject course = Instantiate(coursePrefab);
            // Date and score are shown only when the row read for this course had complete set to
            // true; otherwise the prefab's own texts remain.
            if (tempStatus == true)//first we give us richeck if we even need to change anything
            {

                course.transform.GetChild(1).GetComponent<Text>().text = globalDate;             //NOW WE DONT NEED TO CONVER ANYTHING !!!
                course.transform.GetChild(2).GetComponent<Text>().text = globalScore.ToString();

            }
            
            // Course row children: 0 is the name, 1 the date, 2 the score.
            course.transform.GetChild(0).GetComponent<Text>().text = gm.courses[i].courseName;  //set the clicked course to be same as final
            course.transform.SetParent(courseParent.transform);                                 //so that we can put the shown one inside the parent to be set
            course.transform.localScale = new Vector3(1.088435f, 1.088435f, 1.088435f);
            //CLEAR VALUES
            tempDateOfCompletion = null;                                                         //here we reset the values before the next course
            // Resetting tempStatus keeps a completed course from marking the next course as
            // completed.
            tempStatus = false;
            score = 0;
        }
    }
    private void RightClick() //shows the delete button where the mouse is
    {
        GameObject del = Instantiate(delButtonPrefab, Input.mousePosition, Quaternion.identity);        //upon clicking an instnatiate gameobject where the mouse is
        del.GetComponent<Button>().onClick.AddListener(delUser);                                        //the spawned button deletes this row's user
    }
    public void OnPointerClick(PointerEventData eventData)                                              //called when the pointer clicks this object
    {
        // Left clicks do nothing here; only the right button invokes rightClick, which spawns the
        // delete button.
        if (eventData.button == PointerEventData.InputButton.Right)                                     // add an event to it and chceks if a right click event caused it
        { 
            rightClick.Invoke();        //if it did thats what it calls a s a finishing
        }
    }


    public void ShowInfo()
    {
        GameObject parent = transform.parent.gameObject;
        // shown tracks the panel's state, so successive calls alternate between the ShowInfo and
        // HideInfo animator triggers; the parent row needs an Animator.
        if (!shown)
        {
            parent.GetComponent<Animator>().SetTrigger("ShowInfo");
            unactive.SetActive(true);
        }
        else
        {
            unactive.SetActive(false);
            parent.GetComponent<Animator>().SetTrigger("HideInfo");
        }
        shown = !shown;
    }
    void Update()
    {

    }
}
