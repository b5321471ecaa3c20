/*
 * One toggleable equipment item. Its button flips it, and SetItem shows or hides every connected
 * object, recolours the button and marks the item passed. Start forces it off, which also sets
 * passed. OnDisable clears passed, so after re-enabling it only counts as passed once it is set
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentItemScript : MonoBehaviour
{
    [SerializeField]
    private GameObject[] connectedObjects;
    public bool isActive;
    [SerializeField]
    private Button button;
    [SerializeField]
    private Color enabledColor;
    [SerializeField]
    private Color disabledColor;
    public bool passed;
    void Start()
    {
        // The listener reads isActive at click time, so each click inverts the current state.
        button.onClick.AddListener(delegate { SetItem(!isActive); });
        SetItem(false);
    }
    public GameObject[] GetConnectedObject()
    {
        return connectedObjects;
    }
    /// <summary>
    /// Unity also calls a method with this name in the editor when the component is reset.
    /// </summary>
    private void Reset()
    {
        passed = false;
    }
    private void OnDisable()
    {
        Reset();
    }
    public void SetItem(bool state)
    {
        if (state)
        {
            if (connectedObjects != null)
            {
                foreach (GameObject c in connectedObjects)
                {
                    if (c != null)
                    {
                        c.SetActive(true);
                    }
                }
            }
            button.GetComponent<Image>().color = enabledColor;
        }
        else
        {
            if (connectedObjects != null)
            {
                foreach (GameObject c in connectedObjects)
                {
                    if (c != null)
                    {
                        c.SetActive(false);
                    }
                }
            }
            button.GetComponent<Image>().color = disabledColor;
        }
        isActive = state;
        // Every SetItem call sets passed, whether turning on or off. EquipmentChecker fails the
        // course when passed is true and isActive is false.
        passed = true;
    }
}
