/*
 * Shows only the lower-left fraction of a target sprite by replacing it with a cropped copy,
 * rebuilt on Awake and whenever SetClip changes the fractions. Each rebuild destroys the previous
 * copy and hides the original.
 */
using UnityEngine;

public class CropSprite : MonoBehaviour {
	public GameObject spriteToCrop;   
	private GameObject croppedSpriteObj;   

	private float wPercent = 1f;
	private float hPercent = 1f;
	
	void Awake () {
		cropSprite();
	}

	public void SetClip (float _wPercent, float _hPercent) {
		// Unchanged fractions skip the rebuild, so repeated calls don't recreate objects.
		if (_wPercent == wPercent && _hPercent == hPercent) {
			return;
		}
		wPercent = _wPercent;
		hPercent = _hPercent;
		cropSprite();
	}

	void cropSprite () {
		Transform spriteTransform = spriteToCrop.transform;
		SpriteRenderer spriteRenderer = spriteToCrop.GetComponent<SpriteRenderer>();
		Sprite originalSprite = spriteRenderer.sprite;
        
		Texture2D originalTexture = originalSprite.texture;
		float pixelsPerUnit = originalSprite.pixelsPerUnit;
        
		// Fractions should stay within 0 to 1 so the rect fits the texture; a 256-pixel width at
		// 0.5 gives 128.
		float toTextureWidth = originalTexture.width * wPercent;
		float toTextureHeight = originalTexture.height * hPercent;
        
		// The (0,0) pivot anchors the sprite at its bottom-left corner.
		Sprite newSprite = Sprite.Create(originalTexture, new Rect(0, 0, toTextureWidth, toTextureHeight), new Vector2(0, 0), pixelsPerUnit);
        
		if (croppedSpriteObj) {
			Destroy(croppedSpriteObj.GetComponent<SpriteRenderer>().sprite);
			Destroy(croppedSpriteObj);
		}
        
		croppedSpriteObj = new GameObject("CroppedSprite");
		SpriteRenderer croppedRenderer = croppedSpriteObj.AddComponent<SpriteRenderer>();
		croppedRenderer.sprite = newSprite;
        
		croppedSpriteObj.transform.parent = spriteTransform.parent;
		croppedSpriteObj.transform.localScale = spriteTransform.localScale;
		// This puts the copy's bottom-left pivot at the original's corner, assuming the original
		// sprite is centred; 200 pixels at 100 per unit and scale 1 shifts it one unit left.
		croppedSpriteObj.transform.position = new Vector3(spriteTransform.position.x - (originalTexture.width / pixelsPerUnit) * spriteTransform.lossyScale.x / 2, spriteTransform.position.y - (originalTexture.height / pixelsPerUnit) * spriteTransform.lossyScale.y / 2, spriteTransform.position.z);
		// The hidden original stays the source for later rebuilds.
		spriteToCrop.SetActive(false);
	}
}
