/*
 * Moves an indicator vertically between two local y positions from a 0–1 progress value.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {
	public float topPosition = 0f;
	public float bottomPosition = 1f;
	protected float progress = 0f;
	public Transform indicator;

	/// <summary>
	/// E.g. top 0, bottom 1, value 0.25 gives y 0.25; out-of-range values clamp.
	/// </summary>
	public void SetProgress( float value ) {
		progress = Mathf.Clamp( value, 0f, 1f );
		
		float height = bottomPosition - topPosition;
		height *= progress;
		
		Vector3 pos = indicator.localPosition;
		pos.y = topPosition + height;
		indicator.localPosition = pos;
	}
}
