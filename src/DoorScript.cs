/*
 * Opens the door when a Player or Worker collider enters the trigger and closes it when one
 * leaves, by setting the animator's Open bool.
 */
using UnityEngine;

public class DoorScript : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the inspector before any trigger fires.
    /// </summary>
    [SerializeField]
    private Animator _animator;
    void Start()
    {
        
    }
    void Initialize()
    {
        _animator = gameObject.GetComponent<Animator>();
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") || other.CompareTag("Worker"))
        {
            OpenDoor();
        }
    }
    public void CloseDoor()
    {
        _animator.SetBool("Open", false);
    }
    public void OpenDoor()
    {
        _animator.SetBool("Open", true);
    }
    private void OnTriggerExit(Collider other)
    {
        // Any tagged collider that leaves closes the door, even if another one is still inside.
        if (other.CompareTag("Player") || other.CompareTag("Worker"))
        {
            CloseDoor();
        }
    }
}
