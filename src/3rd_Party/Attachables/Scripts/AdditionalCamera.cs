/*
 * On wake, switches the assigned camera's object off and back on, and logs a warning if that
 * fails.
 */
using UnityEngine;

public class AdditionalCamera : MonoBehaviour
{
   public Camera additionalCamera;

    private void Awake()
    {
		try {
        additionalCamera.gameObject.SetActive(false);
        additionalCamera.gameObject.SetActive(true);
		}
		catch {
			Logging.LogWarning("[AdditionalCamera] Awake dropped");
		}
    }
}
