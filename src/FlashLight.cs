/*
 * Each press of F toggles the assigned light. The key is polled once per frame from Update.
 */
using UnityEngine;

public class FlashLight : MonoBehaviour
{
    [SerializeField]
    Light flashLight;

    private void FlashLightInput()
    {
        if (Input.GetKeyDown(KeyCode.F))
        {
            flashLight.enabled = !flashLight.enabled;
        }
    }

    // Update is called once per frame
    void Update()
    {
        FlashLightInput();
    }
}
