// Stand-in for Orthello 2D's OTClipSprite: holds its clip factor; draws nothing.
using UnityEngine;

public class OTClipSprite : MonoBehaviour {
	public float clipFactor { get; set; }
	public Transform Transform { get { return transform; } }
}
