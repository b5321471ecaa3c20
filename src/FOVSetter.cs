/*
 * Keeps the listed cameras' field of view in step with a slider and the saved FOV preference,
 * which defaults to 70. Moving the slider or holding the middle mouse button saves the slider
 * value and applies it to every camera. The scroll wheel shifts each camera by one degree per
 * frame within the slider range, without saving.
 */
using UnityEngine;
using UnityEngine.UI;

public class FOVSetter : MonoBehaviour
{
    [SerializeField]
    private Camera[] cameras;
    [SerializeField]
    private Slider slider;
    void Start()
    {
        // The value is set before the listener is added, so this load does not save straight back.
        slider.value = PlayerPrefs.GetFloat("FOV", 70f);
        slider.onValueChanged.AddListener(delegate { SetFOVWithSlider(); });
        foreach(Camera c in cameras)
        {
            c.fieldOfView = PlayerPrefs.GetFloat("FOV", 70f);
        }
    }
    void Update()
    {
        ZoomCam();
    }
    void ZoomCam()
    {
        foreach (Camera c in cameras)
        {
            if (Input.GetKey(KeyCode.Mouse2))
            {
                SetFOVWithSlider();
            }
            else
                if (Input.GetAxis("Mouse ScrollWheel") > 0f && c.fieldOfView > slider.minValue)
            {
                c.fieldOfView -= 1f;
            }
            else if (Input.GetAxis("Mouse ScrollWheel") < 0f && c.fieldOfView < slider.maxValue)
            {
                c.fieldOfView += 1f;
            }
        }
    }
    public void SetFOV()
    {
        foreach(Camera c in cameras)
        {
            c.fieldOfView = PlayerPrefs.GetFloat("FOV", 70f);
        }
    }
    public void SetFOVWithSlider()
    {
        PlayerPrefs.SetFloat("FOV", slider.value);
        foreach (Camera c in cameras)
        {
            c.fieldOfView = slider.value;
        }
    }
}
