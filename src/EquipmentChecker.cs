/*
 * Checks the required equipment every frame while enabled and not paused. An item that has been
 * set (passed) but is now off causes one logged violation and a course failure. The failed latch
 * skips further checks until Escape is pressed or the component is re-enabled.
 */
using UnityEngine;

public class EquipmentChecker : MonoBehaviour
{
    private EquipmentItemScript[] necessaryObjects;
    private EquipmentHandler handler;
    private TaskSystem ts;
    private LoggerScript logger;
    bool failed;
    // Start is called before the first frame update
    void Start()
    {
        ts = FindObjectOfType<TaskSystem>();
        handler = gameObject.GetComponent<EquipmentHandler>();
        logger = FindObjectOfType<LoggerScript>();
        // Needs an EquipmentHandler on the same object.
        GetObjects();
    }
    void GetObjects()
    {
        necessaryObjects = handler.GetRequiredItems();
    }
    private void OnEnable()
    {
        failed = false;
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            failed = false;
        }
        if (failed)
        {
            return;
        }
        // No check runs while timeScale is 0. Items changed during that time are judged once time
        // resumes.
        if (Time.timeScale == 0f)
        {
            return;
        }
        foreach (EquipmentItemScript e in necessaryObjects)
        {
            if (!e.isActive && e.passed)
            {
                failed = true;
                // Clearing passed stops the same item from failing again after the latch resets.
                e.passed = false;
                logger.ViolationLog("Снятие снаряжения");
                ts.FailCourse();
            }
        }
    }
}
