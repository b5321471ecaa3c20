/*
 * Base behaviour for pickups. While a Player-tagged collider is inside this trigger and E is held,
 * it calls OnPickUp, which does nothing here; subclasses supply the pickup action.
 */
using UnityEngine;

public class CollectableItem : MonoBehaviour
{
    public GameObject gm;
    public bool Usable;
    protected int slot = -1;
    public bool selected = false;
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (Input.GetKey(KeyCode.E))
            {
                OnPickUp();
            }
        }
    }
    /// <summary>
    /// Handling Stay as well as Enter lets a player press E after already being inside. OnPickUp
    /// repeats on every physics step while E is held.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            if (Input.GetKey(KeyCode.E))
            {
                OnPickUp();
            }
        }
    }
    public virtual void OnPickUp()
    {
        return;
    }
    // Start is called before the first frame update
    void Start()
    {
        gm = GameObject.FindGameObjectWithTag("GM");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
