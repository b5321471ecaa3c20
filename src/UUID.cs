using System;
using UnityEngine;

public class UUID : MonoBehaviour
{
    [SerializeField] private string id;

    //the ID that the translators and LocalizationScript match, a new unique one when it is empty
    public string ID
    {
        get
        {
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
            }
            return id;
        }
    }
}
