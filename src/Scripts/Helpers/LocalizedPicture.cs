/*
 * Shows a sprite chosen by language on the attached SpriteRenderer and/or UI Image, and refreshes
 * it each time TextManager raises OnSetLanguage. The language comes from the device when
 * defLanguage is set, otherwise from SaveManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedPicture : MonoBehaviour {
	public Sprite ruPicture;
	public Sprite enPicture;
	public Sprite ruPictureOK;
	public Sprite enPictureOK;
	public Sprite ruPictureVK;
	public Sprite enPictureVK;
	public Sprite ruPictureFB;
	public Sprite enPictureFB;
	public SpriteRenderer spriteRenderer;
	public Image image;
	public bool defLanguage;

    /// <summary>
    /// Fills any missing renderer or image from the same GameObject, subscribes, then applies the
    /// picture once right away.
    /// </summary>
    private void Start() {
        try {
            if (spriteRenderer == null) {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }
            if (image == null) {
                image = GetComponent<Image>();
            }

            TextManager.OnSetLanguage += RefreshImage;
            RefreshImage();
        }
        catch (System.Exception e) {
            Logging.LogWarning("[LocalizedPicture] Start dropped\n" + e);
        }
    }

    /// <summary>
    /// Unsubscribes so the static event does not call into a destroyed component.
    /// </summary>
    private void OnDestroy() {
        TextManager.OnSetLanguage -= RefreshImage;
    }

	/// <summary>
	/// A null sprite is ignored and the current sprite stays; both targets are updated when both
	/// exist.
	/// </summary>
	public void SetSprite(Sprite sprite) {
		if (sprite == null) return;
		if (spriteRenderer) {
			spriteRenderer.sprite = sprite;
		}
		if (image) {
			image.sprite = sprite;
		}
	}

	/// <summary>
	/// The FB variant for the language wins when assigned. Only the exact string "ru" picks the
	/// Russian set, and every other language gets the English one.
	/// </summary>
	public void RefreshImage() {
		string lang;
		if (defLanguage) {
			lang = TextManager.GetDeviceLanguage();
		}
		else {
			lang = Singleton<SaveManager>.Instance.Language;
		}
		if (lang.Equals("ru")) {
			if (ruPictureFB != null) {
				SetSprite(ruPictureFB);
				return;
			}
		}
		else {
			if (enPictureFB != null) {
				SetSprite(enPictureFB);
				return;
			}
		}
		
		if (lang.Equals("ru")) {
			SetSprite(ruPicture);
		}
		else {
			SetSprite(enPicture);
		}
	}
}
