/*
 * Calls Custom on the linked TEV3 task when the configured trigger object enters this object's
 * trigger collider; all other colliders are ignored.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;


public class TriggerProceeder : MonoBehaviour
{
    [SerializeField]private GameObject trigger;
    [SerializeField]private TEV3 task;
    [SerializeField] private TimelineAsset clip;
    [SerializeField] private PlayableDirector player;
    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject == trigger)
        {
            task.Custom();
        }
    }
}
