/*
 * Clamps a progress value to 0..1 and applies it to whichever displays are assigned: a clip
 * factor, a crop clip, or a UI image slid sideways inside a Mask added in Awake.
 */
using UnityEngine;
using UnityEngine.UI;


public class ProgressSprite : MonoBehaviour {
	
	public OTClipSprite sprite;
	public CropSprite cropSprite;
	
	public Image image;
	private RectTransform imageRect;
	private float imageWidth;
	private float imageDefX;
	
	public float progress;
	
	void Awake(){
		if (image) {	
			imageRect= image.rectTransform;
			imageDefX=image.rectTransform.localPosition.x;
			imageWidth= image.rectTransform.rect.width;

			Mask m= gameObject.AddComponent<Mask>();
			m.showMaskGraphic=false;
		}
	}
	public void SetProgress(float progress){
		progress= progress>1 ? 1 : progress <0 ? 0 : progress;
		if (sprite != null) {
			sprite.clipFactor = progress;
		}
		if (cropSprite) {
			cropSprite.SetClip(progress,1);
		}
		if (image != null) {
			Vector3 v= imageRect.localPosition;
			// At progress 1 the image sits at its start; at 0.25 with width 200 it moves 150 units
			// left.
			v.x= imageDefX-(1-progress)*imageWidth;
			imageRect.localPosition=v;
		}
	}
}
