/*
 * Switches a scene's lighting on or off: EnableLights and DisableLights enable or disable every
 * listed Light, and turn the emission keyword and the realtime emissive GI flag on or off on each
 * lamp's material.
 */
using UnityEngine;

public class LightsScript : MonoBehaviour
{
    [SerializeField] private Light[] lights;
    [SerializeField] private GameObject[] lamps;


    public void EnableLights()
    {
        foreach (Light l in lights)
        {
            l.enabled = true;
        }

        foreach (GameObject lamp in lamps)
        {
            // Each lamp needs a Renderer. Renderer.material gives this renderer its own material
            // instance, so other objects that share the material asset keep their emission
            // unchanged.
            Material lampMaterial = lamp.GetComponent<Renderer>().material;

            if (lampMaterial)
            {
                lampMaterial.EnableKeyword("_EMISSION");
                lampMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.RealtimeEmissive;
            }
        }
    }

    public void DisableLights()
    {
        foreach (Light l in lights)
        {
            l.enabled = false;
        }

        foreach (GameObject lamp in lamps)
        {
            Material lampMaterial = lamp.GetComponent<Renderer>().material;

            if (lampMaterial)
            {
                lampMaterial.DisableKeyword("_EMISSION");
                lampMaterial.globalIlluminationFlags = MaterialGlobalIlluminationFlags.None;
            }
        }
    }
}
