/*
 * Each time it is enabled, rolls whether a side sequence may start, with chance 1 in
 * chanceDivider. If the roll passed, StartSequence adds the side sequence's steps to the task
 * length, hides this step's parent, shows the target and numbers its children on from this step's
 * stage.
 */
using System;
using UnityEngine;

public class CustomSequenceStarter : MonoBehaviour
{
    [SerializeField]
    private int chanceDivider = 2;
    private TEV3 script;
    [SerializeField]
    private GameObject targetSequence;
    [SerializeField]
    private bool returnToTheNextStage;
    [SerializeField]
    private bool go;
    private void Start()
    {
        script = GetComponent<TEV3>();
    }
    private void OnEnable()
    {
        // Reseeds Unity's shared random state from the current millisecond (0 to 999), which
        // affects every other caller too.
        UnityEngine.Random.InitState(DateTime.Now.Millisecond);
        // The integer Range excludes the upper bound. With chanceDivider 2 the result is 0 or 1,
        // so go is true half the time.
        if (UnityEngine.Random.Range(0, chanceDivider) != 0)
        {
            go = false;
            return;
        }
        go = true;
    }
    public void StartSequence()
    {
        if (!go)
        {
            return;
        }
            script.ts.taskLength += targetSequence.transform.childCount;
        script.transform.parent.gameObject.SetActive(false);
        targetSequence.SetActive(true);
        for(int i = 0; i < targetSequence.transform.childCount; i++)
        {
            TEV3 tev3 = targetSequence.transform.GetChild(i).GetComponent<TEV3>();
            // If script.stage is 4, the children get stages 5, 6 and 7.
            tev3.SetLocalStage(script.stage + i + 1);
            if (returnToTheNextStage && i == targetSequence.transform.childCount - 1)
            {
                // The last child returns to the stage after this one, overriding its preset stage.
                tev3.GetComponent<CustomSequenceEnd>().SetStageBeforeReturn(script.stage + 1);
            }
        }
    }
}
