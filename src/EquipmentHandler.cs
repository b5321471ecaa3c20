/*
 * Holds the items a stage requires. Start flattens every item's connected objects into one list.
 * CheckForEquipment returns true only when all of them are active, and then enables the
 * EquipmentChecker. Each enable turns every item off and disables the checker, unless tunnelBool
 * is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentHandler : MonoBehaviour
{
    [SerializeField]
    EquipmentItemScript[] requiredItemsArray;
    private List<GameObject> requiredItems;
    private EquipmentChecker checker;
    /// <summary>
    /// While true, OnEnable leaves the items and the checker untouched. CustomSequenceEnd raises it
    /// around reactivation.
    /// </summary>
    public bool tunnelBool = false;

    private TaskSystem ts;
    public void DisableEquipment()
    {
        foreach (EquipmentItemScript obj in requiredItemsArray)
        {
            obj.SetItem(false);
        }
    }
    public EquipmentItemScript[] GetRequiredItems()
    {
        return requiredItemsArray;
    }
    public void SetTunnelBool(bool value)
    {
        tunnelBool = value;
    }

    public bool CheckForEquipment()
    {
        int count = 0;
        foreach (GameObject obj in requiredItems)
        {
            if (obj.activeSelf)
            {
                count++;
            }
        }
        // An empty list counts as complete, since 0 equals 0.
        if(count == requiredItems.Count)
        {
            if (checker != null)
            {
                checker.enabled = true;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Fetched in Awake because OnEnable runs before Start on first activation and already needs
    /// it.
    /// </summary>
    void Awake()
    {
        checker = GetComponent<EquipmentChecker>();
        
    }
    void Start()
    {
        // Built in Start, so CheckForEquipment must not be called before then.
        requiredItems = new List<GameObject>();
        for(int j = 0; j < requiredItemsArray.Length; j++)
        {
            foreach (GameObject c in requiredItemsArray[j].GetConnectedObject())
            {
                requiredItems.Add(c);
            }
        }
        ts = FindObjectOfType<TaskSystem>();
    }
    private void OnEnable()
    {
        if (tunnelBool)
        {
            return;
        }
        DisableEquipment();
        if(checker != null)
        {
            checker.enabled=false;
        }
    }
}
