using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class CheckAuthScript : MonoBehaviour
{
    [SerializeField] private Text loggedText;
    string path;
    void Start()
    {
        path = Application.persistentDataPath + "/currentUser.zxc";
        if(File.Exists(path))
        {
            User user = JsonUtility.FromJson<User>(File.ReadAllText(path));
            loggedText.text = user.userName;
        }
    }

    void Update()
    {
        
    }
}
