/*
 * While enabled, lists the names of the inventory container's children: OnEnable adds one template
 * copy under this object for each child, labelled with that child's name, and OnDisable destroys
 * the copies again.
 */
using TMPro;
using UnityEngine;

public class MenuInventoryItemScript : MonoBehaviour
{
    [SerializeField] private Transform inventoryActiveItemContainer;
    [SerializeField] private GameObject template;

    private string[] names;

    private void OnEnable()
    {
        names = new string[inventoryActiveItemContainer.transform.childCount];
        for (int i = 0; i < inventoryActiveItemContainer.transform.childCount; i++)
        {
            names[i] = inventoryActiveItemContainer.transform.GetChild(i).gameObject.name;
        }

       
        foreach (string n in names)
        {
            GameObject newItem = Instantiate(template, transform);
            newItem.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = n;
            newItem.SetActive(true);
        }
    }
    private void OnDisable()
    {
        // Child 0 is kept. Destroy takes effect at the end of the frame, so childCount stays fixed
        // while this loop runs.
        for (int i = 1; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
}
