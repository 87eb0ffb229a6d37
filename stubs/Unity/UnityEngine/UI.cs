// Stand-in for Unity's UI (UnityEngine.UI): Image and Mask, data only.
namespace UnityEngine.UI {
	public class Image : MonoBehaviour {
		public Image() { gameObject?.MakeRect(); }
		public Sprite sprite { get; set; }
		public RectTransform rectTransform { get { gameObject.MakeRect(); return (RectTransform)transform; } }
	}

	public class Mask : MonoBehaviour {
		public Mask() { gameObject?.MakeRect(); }
		public bool showMaskGraphic { get; set; } = true;
	}
}
