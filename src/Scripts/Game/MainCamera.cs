/*
 * Runs the inherited Awake and logs a warning instead of letting any exception it throws
 * propagate.
 */
using UnityEngine;

public class MainCamera : LastWindowBehavior<MainCamera> {
    public override void Awake() {
        try {
            base.Awake();
        }
        catch {
            Logging.LogWarning("[MainCamera] Awake dropped");
        }
    }
}
