/*
 * Turns the target about the world vertical axis, H one way and F the other, by speed degrees
 * every frame rather than per second. Only the y flag is acted on. With restrictY set, rotation is
 * gated by yMin and yMax.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    private float localX = 0;
    private float localY = 0;
    private float localZ = 0;

    [SerializeField] private float speed = 1f;
    [SerializeField] private GameObject target;

    [SerializeField] private bool x;
    [SerializeField] private bool y;
    [SerializeField] private bool z;
    [SerializeField] private bool restrictX;
    [SerializeField] private bool restrictY;
    [SerializeField] private bool restrictZ;

    [SerializeField] private float xMin;
    [SerializeField] private float xMax;
    [SerializeField] private float yMin;
    [SerializeField] private float yMax;
    [SerializeField] private float zMin;
    [SerializeField] private float zMax;

    private float Add360(float param) => param + 360;

    private void InputHandle()
    {
        if (y && restrictY)
        {
            // localEulerAngles.y is reported in the 0 to 360 range, so yMin and yMax are compared
            // against that range.
            if (Input.GetKey(KeyCode.H) && target.transform.localEulerAngles.y < yMax)
            {
                // The limit is checked before the step, so the angle can pass yMax by up to one
                // step of speed degrees.
                target.transform.Rotate(Vector3.up * speed, Space.World);
            }

            if (Input.GetKey(KeyCode.F) && target.transform.localEulerAngles.y > yMin)
                target.transform.Rotate(Vector3.down * speed, Space.World);
        }

        else if (y && !restrictY)
        {
            if (Input.GetKey(KeyCode.H))
            {
                target.transform.Rotate(Vector3.up * speed, Space.World);
            }

            if (Input.GetKey(KeyCode.F))
                target.transform.Rotate(Vector3.down * speed, Space.World);
        }
    }
    private void Update()
    {
        InputHandle();
    }
}
