/*
 * Shows picked-up items as Image children of this object, one per name, and on Start restores the
 * signed-in user's stored items with no sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryMenu : MonoBehaviour
{
    public User Session;

    private void Awake()
    {
        Session = TaskSystem.ReadSession();
    }

    private void Start()
    {
        //items picked earlier come back from what reparentScript stored
        foreach (string item in PlayerPrefsX.GetStringArray(Session.userName + "_NAMES"))
        {
            if (PlayerPrefs.GetInt(item) > 0)
            {
                // Stored names start with the user name and an underscore, which is cut off: user
                // u1 and key u1_Flask give a child named Flask.
                PickOnAction(null, item.Substring((Session.userName + "_").Length));
            }
        }
    }

    public void PickOnAction(Sprite icon, string name)
    {
        foreach (Transform child in transform)
        {
            if (child.name == name)
            {
                return;
            }
        }
        GameObject item = new GameObject(name);
        item.AddComponent<Image>().sprite = icon;
        item.transform.SetParent(transform, false);
    }
}
