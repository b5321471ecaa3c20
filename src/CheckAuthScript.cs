/*
 * Shows the signed-in name from the encrypted file AuthScript writes, decrypted with the same key;
 * with no file the label keeps its text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class CheckAuthScript : MonoBehaviour
{
    [SerializeField] private Text loggedText;
    string path;
    private string password = "YOUR_ENCRYPTION_KEY";
    void Start()
    {
        path = Application.persistentDataPath + "/currentUser.zxc";
        if(File.Exists(path))
        {
            User user = JsonUtility.FromJson<User>(Crypt.Decrypt(File.ReadAllText(path), password));
            loggedText.text = user.userName;
        }
    }

    void Update()
    {
        
    }
}
