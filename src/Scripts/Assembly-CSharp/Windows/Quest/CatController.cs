using UnityEngine;

// the cat of the quest window: an action number is handed to its animator
public class CatController : MonoBehaviour
{
	public void doAction(int action) {
		try {
			Animator animator = GetComponent<Animator>();
			if (animator != null) {
				animator.SetInteger("action", action);
			}
		} catch {
			Logging.LogWarning("[CatController] doAction dropped");
		}
	}
}
