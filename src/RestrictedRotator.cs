/*
 * While G is held, turns the target toward endTransform's rotation at speed degrees per second.
 * While T is held, it turns back toward startRotation.
 */
using UnityEngine;

public class RestrictedRotator : MonoBehaviour
{
    [SerializeField] private float speed = 5f;
    [SerializeField] private GameObject target;
    [SerializeField] private Transform startRotation;
    [SerializeField] private Transform endTransform;

    private void InputHandle()
    {
        if (Input.GetKey(KeyCode.G))
        {
            target.transform.rotation = Quaternion.RotateTowards(target.transform.rotation, endTransform.rotation, speed * Time.deltaTime);
            // The early return makes G win when both keys are held.
            return;
        }

        if (Input.GetKey(KeyCode.T))
            target.transform.rotation = Quaternion.RotateTowards(target.transform.rotation, startRotation.rotation, speed * Time.deltaTime);
    }

    private void Update()
    {
        InputHandle();
    }
}
