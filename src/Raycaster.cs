/*
 * Each physics step casts a forward ray from this transform and tracks the RayCastable it hits,
 * sending enter and exit callbacks when the target changes; each frame, pressing E casts on the
 * tracked target.
 */
using UnityEngine;

public class Raycaster : MonoBehaviour {
    [SerializeField] float rayLength = 5;
    [SerializeField] RayCastable current;

    void ApplyCurrentRaycastable(RayCastable rc) {
        // Returning early stops enter from repeating every physics step while the same target
        // stays under the ray.
        if (current == rc) return;
        RemoveCurrentRaycastable();

        current = rc;
        current.HandleRayEnter();
    }

    void RemoveCurrentRaycastable() {
        if (current == null) return;
            
        current.HandleRayExit();
        current = null;
    }

    void OnDisable() {
        RemoveCurrentRaycastable();
    }

    void CastRay() {
        Vector3 fwd = transform.TransformDirection(Vector3.forward);

        if (Physics.Raycast(transform.position, fwd, out var hit, rayLength)) {
            Debug.DrawRay(transform.position, transform.TransformDirection(Vector3.forward) * hit.distance, Color.yellow);
            RayCastable rc = hit.collider.gameObject.GetComponent<RayCastable>();

            if (rc) {
                ApplyCurrentRaycastable(rc);
                return;
            }
        }
        // Reached when nothing is hit within rayLength or the hit object has no RayCastable.
        RemoveCurrentRaycastable();
    }

    void FixedUpdate() {
        CastRay();
    }

    void InteractWithCurrentRaycastable() {
        current.HandleCast();
    }

    void HandleInput() {
        if (Input.GetKeyDown(KeyCode.E) && current != null)
            InteractWithCurrentRaycastable(); 
    }

    void Update() {
        HandleInput();
    }

}
