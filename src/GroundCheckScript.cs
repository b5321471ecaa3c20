/*
 * Switches a broken-glass object and a heat-distortion object on and off at other scripts'
 * request.
 */
using UnityEngine;

public class GroundCheckScript : MonoBehaviour
{
    [SerializeField] private GameObject brokenGlass;
    [SerializeField] private GameObject heatDistortion;

    public void BreakGlass()
    {
        brokenGlass.SetActive(true);
    }
    public void ResetGlass()
    {
        brokenGlass.SetActive(false);
    }
    public void SetDistortion(bool state)
    {
        heatDistortion.SetActive(state);
    }
}
