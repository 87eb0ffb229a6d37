using UnityEngine;

public class SwipeDetector : MonoBehaviour
{
	private Vector3 lastPosition;
	private bool dragging = false;
	
	void OnMouseDown()
	{
		dragging = enabled;
		lastPosition = Input.mousePosition;
	}
	
	void OnMouseDrag()
	{
		try
		{
			if (!dragging || !enabled)
			{
				return;
			}
			Vector3 position = Input.mousePosition;
			// the way the content goes opposite to the finger in the container's sign (it moves by -direction.y)
			Vector2 direction = new Vector2(lastPosition.x - position.x, lastPosition.y - position.y);
			lastPosition = position;
			OnSwipe(direction);
		}
		catch
		{
			Logging.LogWarning("[SwipeDetector] OnMouseDrag dropped");
		}
	}
	
	void OnMouseUp()
	{
		dragging = false;
	}
	
	public virtual void OnSwipe(Vector2 direction)
	{
	}
}
