/*
 * Billboard. Each frame while the player's camera is enabled, this object turns to face the same
 * way as that camera, using the camera's up vector so it tilts with it.
 */
using UnityEngine;

public class FacePlayer : MonoBehaviour
{
    Vector3 iconScale;
    Vector3 distance;
    Camera cam;
    private void Start()
    {
        // Expects the camera on the first child of the Player-tagged object.
        cam = GameObject.FindGameObjectWithTag("Player").transform.GetChild(0).GetComponent<Camera>();
    }
    // Update is called once per frame
    void Update()
    {
        if (cam.enabled)
        {
            distance = cam.transform.position - transform.position;
            transform.LookAt(transform.position + cam.transform.rotation * Vector3.forward, cam.transform.rotation * Vector3.up);
        }
    }
}
