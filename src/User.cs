/*
 * Serializable account record read and written as JSON through JsonUtility, holding the name,
 * password, last-online text and completion count; the parameterless constructor allows creating
 * an empty record.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]  //you need to put this attribute as shown above if you want your class shown in the Inspector
public class User
{

    public string userName;
    public string password;    
    public string lastOnline;
    public int numberOfCompleted;
    public List<string> items;
    public string itemArray;

    public User(string n, string p)
    {
        userName = n;
        password = p;
    }
    public User() { }
}
