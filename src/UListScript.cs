/*
 * Builds the administrator's user list. On Awake it reads and decrypts the stored current-user
 * file, and only if that user is named admin does it query the database for every account and
 * create one list row per user. Each row's button is given its User object, so it can later show
 * details for that account or delete it. HideAdInfo returns from the detail screen to the list and
 * removes the course rows created there. Throughout, the code relies on the child order of the row
 * prefab, addressed by index.
 */
using Npgsql;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Playables;

public class UListScript : MonoBehaviour
{
    private string connString = "Server=localhost;Port=5433;Username=postgres;Password=YOUR_DB_PASSWORD;Database=sampleDB";      //address of database UNIQUE FOR each device
    private string password = "YOUR_ENCRYPTION_KEY";                                                                                 // prsonal db password
    [SerializeField] private GameObject prefab;
    [SerializeField] private GameObject uiList;
    [SerializeField] private Text lastActivityText;
    [SerializeField] private Text coursesCompletedText;
    [SerializeField] private Canvas mainList;
    [SerializeField] private GameObject infoScreen;
    [SerializeField] private GameObject courseClearableField;
    private IDictionary<string, User> list;
    private string path;

    private void Awake()                                                                //read notes userlistscript
    {
        // The file lives in the platform's persistent data folder and holds an encrypted JSON
        // User.
        path = Application.persistentDataPath + "/currentUser.zxc";
        if (File.Exists(path))
        {
            // The decrypted text is parsed as JSON into a User, whose userName decides whether the
            // database is queried.
            User currentUser = JsonUtility.FromJson<User>(Crypt.Decrypt(File.ReadAllText(path), password));
            if (currentUser != null)
            {
                if (currentUser.userName == "admin")
                {
                    GetSqlData();
                }
            }
        }
    }

    private void Start()
    {
    }

    private void GetSqlData()
    {
        // The using blocks close the connection and the command even if the query throws.
        using (var conn = new NpgsqlConnection(connString))                                             //Create a connection to the database using a connection .. string.  
        {
            conn.Open();
            using (var cmd = new NpgsqlCommand())                                                                              //Create a SQL command using an NpgsqlCommand object    
            {
                cmd.Connection = conn;                                                               //Associate the connection with the command - this command will be .. executed on that connection.

                // The username column holds JSON; ->> extracts its userName field as text, so rows
                // come back sorted alphabetically by name.
                cmd.CommandText = "SELECT\r\n                username\r\n                FROM\r\n                account1\r\n                ORDER BY\r\n                username ->> 'userName' ASC;";
                NpgsqlDataReader dr = cmd.ExecuteReader();
                while (dr.Read())                                                                   //Execute the command and collect the results in a data reader.
                {
                    // JsonUtility fills only the public fields whose names match User's fields and
                    // leaves the others at their defaults.
                    User tempUser = JsonUtility.FromJson<User>(dr[0].ToString());                       //RANDoM NOTE: it must be the same order as in the prefab
                    Debug.Log(tempUser.userName);

                    GameObject user = Instantiate(prefab);                                              //once we get the result we go ahead and instantiate prefabs and parse text in them in an order
                    // Child 0 of the row is the name button, whose child 0 holds the label; child
                    // 1 holds the details, where index 4 is the completion count and index 3 the
                    // last-online text.
                    user.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = tempUser.userName;         //get testext ui and change actual text we want 
                    // Storing the User on the row's button lets userListButtonScript later delete
                    // or inspect exactly this account.
                    user.transform.GetChild(0).GetComponent<userListButtonScript>().attachedUser = tempUser;                //here we attach button scripts
                    user.transform.GetChild(1).GetChild(4).GetComponent<Text>().text = tempUser.numberOfCompleted.ToString();   //make sure there is a convertion if necessary frankly see the propceedinr user userbuttonscript
                    user.transform.GetChild(1).GetChild(3).GetComponent<Text>().text = tempUser.lastOnline;
                    Debug.Log(tempUser.lastOnline);

                    // Reparenting while keeping the world position changes the local scale, so the
                    // scale is set explicitly to the row size afterwards.
                    user.transform.SetParent(uiList.transform);                                 //after we are done with prefab -> uiobject list we may want to set it as parent of u
                    user.transform.localScale = new Vector3(1.088435f, 1.088435f, 1.088435f);
                }
            }
        }
    }
    private void CreateFake()
    {
        // Creates a row labelled "null" that is not placed under the list.
        GameObject user = Instantiate(prefab);                                                  //instantiate a blank prefab with a "null" text property
        user.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "null";
    }
    private void CreateList()   //not in use
    {

        // As in CreateFake, a placeholder row is made first; the rows built from list then leave
        // out the completion count that GetSqlData sets.
        GameObject fake = Instantiate(prefab);
        fake.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = "null";

        foreach (KeyValuePair<string, User> pair in list)
        {

            GameObject user = Instantiate(prefab);
            user.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>().text = pair.Value.userName;
            user.transform.GetChild(0).GetComponent<userListButtonScript>().attachedUser = pair.Value;
            user.transform.GetChild(1).GetChild(3).GetComponent<Text>().text = pair.Value.lastOnline;
            Debug.Log(pair.Value.lastOnline);
            user.transform.SetParent(uiList.transform);
            user.transform.localScale = new Vector3(1.088435f, 1.088435f, 1.088435f);
        }
    }
    public void HideAdInfo() //hides the info screen and goes back to the user list
    {
        infoScreen.SetActive(false);    //2 hide the infoscreen
        mainList.enabled = true;        //1 enable back on the mainlist

        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop
        // and every child is removed.
        for (int i = 0; i < courseClearableField.transform.childCount; i++)     //2 since infoscreen is made out of prefabs we need to destroy that previous prefabbery
        {
            Destroy(courseClearableField.transform.GetChild(i).gameObject);
        }
    }

    private void Update()
    {


    }





}
