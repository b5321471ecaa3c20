/*
 * Ends a side sequence. EndSequence removes this sequence's step count from the task length, sets
 * the return stage, hides the sequence and reactivates the main one. The tunnel flag on the main
 * sequence's first-child EquipmentHandler is raised only around SetActive, so its OnEnable leaves
 * equipment alone.
 */
using UnityEngine;

public class CustomSequenceEnd : MonoBehaviour
{
    private TEV3 script;
    [SerializeField]
    private GameObject mainSequence;
    [SerializeField]
    private int stageToSet;
    private TaskSystem ts;
    private bool equipmentTunnel = false;
    void Start()
    {
        script = GetComponent<TEV3>();
        ts = FindObjectOfType<TaskSystem>();
    }
    public void EndSequence()
    {
        // Subtracts the parent's child count. This is the same figure CustomSequenceStarter adds
        // when this parent is its target sequence.
        script.ts.taskLength -= transform.parent.childCount;
        script.ts.SetStage(stageToSet);
        transform.parent.gameObject.SetActive(false);
        EquipmentHandler equipmentHandler = mainSequence.transform.GetChild(0).GetComponent<EquipmentHandler>();
        if (equipmentHandler != null)
        {
            equipmentHandler.SetTunnelBool(true);
        }
        mainSequence.SetActive(true);
        if (equipmentHandler != null)
        {
            equipmentHandler.SetTunnelBool(false);
        }
    }
    /// <summary>
    /// Replaces the sequence that EndSequence will reactivate.
    /// </summary>
    public void SetSequenceManually(GameObject g)
    {
        mainSequence = g;
        equipmentTunnel = true;
    }
    public void SetStageBeforeReturn(int value)
    {
        stageToSet = value;
    }
}
