using UnityEngine;

public static class GUIUtils
{
	// a window this far from the centre is off the screen (a page of the stage list is 9 wide)
	private const float OFF_SCREEN_X = 10f;
	private const float MOVE_TIME = 0.4f;
	
	/// <summary>
	/// Off-screen left, off-screen right, or 0 for the centre.
	/// </summary>
	public static float WindowTargetXPos(MoveDirection direction) {
		switch (direction) {
		case MoveDirection.LEFT:
			return -OFF_SCREEN_X;
		case MoveDirection.RIGHT:
			return OFF_SCREEN_X;
		default:
			return 0f;
		}
	}
	
	// slides the object horizontally (world x) to the side or the centre, done within 0.5 s
	public static void moveObject(GameObject obj, MoveDirection direction) {
		try {
			Transform t = obj.transform;
			Vector3 local = t.localPosition;
			// Adds the world gap to local x. From world x 3 to the centre, local x drops by 3.
			local.x += WindowTargetXPos(direction) - t.position.x;
			LeanTween.moveLocal(obj, local, MOVE_TIME);
		} catch {
			Logging.LogWarning("[GUIUtils] moveObject dropped");
		}
	}
}
