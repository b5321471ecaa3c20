/*
 * Hazard trigger. The first time a Player collider enters, it logs the violation, fails the course
 * and either breaks the glass or turns on distortion on the player's GroundCheckScript. On exit
 * both effects are cleared, and reload seconds later the zone can fire again.
 */
using UnityEngine;

public class DeathZoneScript : MonoBehaviour
{
    private TaskSystem ts;
    private LoggerScript logger;
    [SerializeField]
    private string ViolationText;
    [SerializeField]
    private int reload;
    [SerializeField]
    private bool breakGlassNotHeat;
    /// <summary>
    /// Blocks repeat failures while set. Only ResetFlag clears it, through the delayed Invoke.
    /// </summary>
    bool flag;
    // Start is called before the first frame update
    void Start()
    {
        ts = FindObjectOfType<TaskSystem>();
        logger = FindObjectOfType<LoggerScript>();
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (!flag)
            {
                flag = true;
                logger.ViolationLog(ViolationText);
                ts.FailCourse();
                if (breakGlassNotHeat)
                {
                    other.gameObject.GetComponent<GroundCheckScript>().BreakGlass();
                }
                else
                {
                    other.gameObject.GetComponent<GroundCheckScript>().SetDistortion(true);
                }
               
                
            }
        }
    }
    void ResetFlag()
    {
        flag = false;
    }
    private void OnTriggerExit(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            // Clears both the distortion and the glass, whichever one was applied.
            other.gameObject.GetComponent<GroundCheckScript>().SetDistortion(false);
            other.gameObject.GetComponent<GroundCheckScript>().ResetGlass();
            // Invoke looks the method up by name, so it must match ResetFlag. Each exit schedules
            // its own reset.
            Invoke("ResetFlag", reload);
        }
    }
}
