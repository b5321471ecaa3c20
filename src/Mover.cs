/*
 * Fires the Animator's Hook trigger on this object each time R is pressed.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    private void InputHandle()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            GetComponent<Animator>().SetTrigger("Hook");
        }

    }
    private void Update()
    {
        InputHandle();
    }

}
