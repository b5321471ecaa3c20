/*
 * Base class for objects a Raycaster can target: a cast fires completedEvent by default, and
 * disabling forces a ray-exit callback.
 */
using UnityEngine.Events;
using UnityEngine;

public class RayCastable : MonoBehaviour {
    public UnityEvent completedEvent;

    public virtual void HandleCast() {
        completedEvent.Invoke();
    }
    public virtual void HandleRayEnter() { }
    public virtual void HandleRayExit() { }

    void OnDisable() {
        HandleRayExit();
    }
}
