/*
 * Swings the object back and forth between startRotation and endTransform at speed degrees per
 * second. Direction flips whenever the object comes within 1 degree of either end.
 */
using UnityEngine;

public class SunRotator : MonoBehaviour
{
    [SerializeField] private float speed = 5f;
    [SerializeField] private Transform startRotation;
    [SerializeField] private Transform endTransform;

    bool forward = true;

    private void Forward()
    {
        transform.rotation = Quaternion.RotateTowards(transform.rotation, endTransform.rotation, speed * Time.deltaTime);
    }

    private void Back()
    {
        transform.rotation = Quaternion.RotateTowards(transform.rotation, startRotation.rotation, speed * Time.deltaTime);
    }

    private void Update()
    {
        // A 1-degree margin is used instead of exact equality. The end check runs first, so if the
        // two ends are within 1 degree of each other the start check overrides it and the object
        // keeps heading forward.
        if (Quaternion.Angle(transform.rotation, endTransform.rotation) < 1)
        {
            forward = false;
        }

        if (Quaternion.Angle(transform.rotation, startRotation.rotation) < 1)
        {
            forward = true;
        }

        if (forward)
        {
            Forward();
        }
        else
        {
            Back();
        }
    }
}
