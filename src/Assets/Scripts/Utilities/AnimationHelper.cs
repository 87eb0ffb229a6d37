/*
 * Slides the object in a straight line from its current world position to a target over MOVE_TIME
 * seconds, advancing each frame in Update. On the final frame the extra depth is added to z.
 */
using UnityEngine;

public class AnimationHelper : MonoBehaviour
{
	private const float MOVE_TIME = 0.25f;
	
	private Vector3 from;
	private Vector3 to;
	private float depthAfter;
	private float elapsed;
	private bool moving = false;
	
	// moves the object (world position) to target, then shifts its depth by depth
	public void MoveToTarget(Vector3 target, float depth)
	{
		try
		{
			from = transform.position;
			to = target;
			depthAfter = depth;
			elapsed = 0;
			moving = true;
		}
		catch
		{
			Logging.LogWarning("[AnimationHelper] MoveToTarget dropped");
		}
	}
	
	void Update()
	{
		if (!moving)
		{
			return;
		}
		elapsed += Time.deltaTime;
		// Progress is clamped to 1, so an elapsed time of 0.1 gives k = 0.4, and any elapsed time
		// of 0.25 or more gives 1.
		float k = elapsed >= MOVE_TIME ? 1f : elapsed / MOVE_TIME;
		Vector3 pos = new Vector3(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k, from.z + (to.z - from.z) * k);
		if (k >= 1f)
		{
			moving = false;
			// The depth shift is applied once, only on the frame that finishes the move.
			pos.z += depthAfter;
		}
		transform.position = pos;
	}
}
