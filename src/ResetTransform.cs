/*
 * Stores the object's starting pose and the camera's local rotation at Start, then lets callers
 * snap the object back to that pose, move it to a template transform or re-aim the camera.
 * SwitchCam hands the camera to or from the CinemachineBrain. Turning the brain off restores a
 * fixed local camera offset and the saved rotation, and reapplies the field of view.
 */
using UnityEngine;
using Cinemachine;

public class ResetTransform : MonoBehaviour
{
    private Vector3 startPos;
    private Quaternion startRot;
    private GameManager gm;
    private Transform user;
    private Quaternion camRot;

    [SerializeField] private FOVSetter fovSetter;
    [SerializeField] private Transform cameraTransform;

    private void Start()
    {
        camRot = cameraTransform.localRotation;
        startPos = transform.position;
        startRot = transform.rotation;
        gm = FindObjectOfType<GameManager>();
    }

    public void SetStartPos()
    {
        // Only the position is refreshed, so ResetPos still restores the rotation captured in
        // Start.
        startPos = transform.position;
    }

    public void ResetPos()
    {
        transform.position = startPos;
        transform.rotation = startRot;
        // Zeroing the velocity stops physics from carrying the object away from the restored pose
        // on the next step.
        GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
        gm.HideSet();
    }

    public void ChangePosition(Transform template)
    {
        transform.position = template.position;
        transform.rotation = template.rotation;
    }

    public void ChangeCameraAngle(Transform template)
    {
        cameraTransform.rotation = template.rotation;
    }

    public void SwitchCam(bool state)
    {
        if (!state)
        {
            cameraTransform.GetComponent<CinemachineBrain>().enabled = true;
        }
        else
        {
            cameraTransform.GetComponent<CinemachineBrain>().enabled = false;
            cameraTransform.localPosition = new Vector3(0, 0.8f, 0);
            cameraTransform.localRotation = camRot;
            fovSetter.SetFOV();
        }
    }
}
