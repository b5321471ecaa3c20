/*
 * Drives four cab controls from the keyboard every frame: each held key turns its control toward a
 * target transform's world rotation, and releasing the keys returns it to its center rotation.
 * Every step is capped at 5 degrees per frame, so speed depends on frame rate, for example 300
 * degrees per second at 60 fps. R also fires the Animator's Arrow trigger.
 */
using UnityEngine;

public class CabineScript : MonoBehaviour
{
    [SerializeField] private GameObject Wheel;
    [SerializeField] private Transform wheelLeft;
    [SerializeField] private Transform wheelCenter;
    [SerializeField] private Transform wheelRight;

    [SerializeField] private GameObject pedal;
    [SerializeField] private Transform pedalTop;
    [SerializeField] private Transform pedalCenter;


    [SerializeField] private GameObject cylinderJoystick;
    [SerializeField] private Transform cylCenter;
    [SerializeField] private Transform cylTop;
    [SerializeField] private Transform cylBack;

    [SerializeField] private GameObject tower;
    [SerializeField] private Transform towerCenter;
    [SerializeField] private Transform towerLeft;
    [SerializeField] private Transform towerRight;

    void PedalHandle()
    {
        // W and S both tilt the pedal to the same top rotation.
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.S))
        {
            // RotateTowards never overshoots, so the control stops exactly at the target and holds
            // there while the key stays down.
            pedal.transform.rotation = Quaternion.RotateTowards(pedal.transform.rotation, pedalTop.rotation, 5f);
        }
        else
        {
            pedal.transform.rotation = Quaternion.RotateTowards(pedal.transform.rotation, pedalCenter.rotation, 5f);
        }
    }
    void WheelHandle()
    {
        // A is checked before D, so holding both turns the wheel left; the same priority holds for
        // F over H and T over G.
        if (Input.GetKey(KeyCode.A))
        {
            Wheel.transform.rotation = Quaternion.RotateTowards(Wheel.transform.rotation, wheelLeft.rotation, 5f);
        }
        else if (Input.GetKey(KeyCode.D))
        {
            Wheel.transform.rotation = Quaternion.RotateTowards(Wheel.transform.rotation, wheelRight.rotation, 5f);
        }
        else
        {
            Wheel.transform.rotation = Quaternion.RotateTowards(Wheel.transform.rotation, wheelCenter.rotation, 5f);
        }
    }
    void TowerHandle()
    {
        if (Input.GetKey(KeyCode.F))
        {
            tower.transform.rotation = Quaternion.RotateTowards(tower.transform.rotation, towerLeft.rotation, 5f);
        }
        else if (Input.GetKey(KeyCode.H)) 
        { 
            tower.transform.rotation = Quaternion.RotateTowards(tower.transform.rotation, towerRight.rotation, 5f);
        }
        else
        {
            tower.transform.rotation = Quaternion.RotateTowards(tower.transform.rotation, towerCenter.rotation, 5f);
        }
    }
    void CylinderHandle()
    {
        if (Input.GetKey(KeyCode.T))
        {
            cylinderJoystick.transform.rotation = Quaternion.RotateTowards(cylinderJoystick.transform.rotation, cylTop.rotation, 5f);
        }
        else if (Input.GetKey(KeyCode.G))
        {
            cylinderJoystick.transform.rotation = Quaternion.RotateTowards(cylinderJoystick.transform.rotation, cylBack.rotation, 5f);
        }
        else
        {
            cylinderJoystick.transform.rotation = Quaternion.RotateTowards(cylinderJoystick.transform.rotation, cylCenter.rotation, 5f);
        }
    }
    void ArrowHandle()
    {
        // GetKeyDown fires once per press, and the Animator must be on this same object.
        if (Input.GetKeyDown(KeyCode.R))
        {
            GetComponent<Animator>().SetTrigger("Arrow");
        }
    }
    void Update()
    {
        // Each handler is independent, so several controls can move in the same frame.
        TowerHandle();
        CylinderHandle();
        WheelHandle();
        ArrowHandle();
        PedalHandle();
    }
}
