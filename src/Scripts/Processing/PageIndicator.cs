/*
 * One page indicator that can also carry text and pictures. Every single field is null-checked, so
 * a prefab may leave any of them unassigned; only the texts list must be set.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class PageIndicator : MonoBehaviour {
    public GameObject indicate;
    public Animator indicateAnimator;

    public TextSetter text;
    public TextSetter text2;
    public List<TextSetter> texts;

    public SpriteRenderer pic1;
    public SpriteRenderer pic2;

    public void SetTextPrefix(string value) {
        if (text != null) {
            text.SetPrefix(value);
        }
    }

    public void SetText(string value) {
        if (text != null) {
            text.SetText(value);
        }
    }

    public void SetText2(string value) {
        if (text2 != null) {
            text2.SetText(value);
        }
    }

    /// <summary>
    /// Fills labels in order and blanks the rest: 2 values on 4 labels clear labels 2 and 3, and
    /// values beyond the label count are ignored. Both lists must be non-null.
    /// </summary>
    public void SetTexts(List<string> values) {
        int count = Mathf.Min(values.Count, texts.Count);
        for (int i = 0; i < count; i ++) {
            texts[i].SetText(values[i]);
        }
        for (int i = count; i < texts.Count; i ++) {
            texts[i].SetText(string.Empty);
        }
    }

    /// <summary>
    /// Toggles the plain object and sets the animator's indicate bool, whichever of the two is
    /// assigned.
    /// </summary>
    public void Indicate(bool value) {
        if (indicate != null) {
            indicate.SetActive(value);
        }
        if (indicateAnimator != null) {
            indicateAnimator.SetBool("indicate", value);
        }
    }

    public void SetPic1(Sprite sprite) {
        if (pic1 != null) {
            pic1.sprite = sprite;
        }
    }

    public void SetPic2(Sprite sprite) {
        if (pic2 != null) {
            pic2.sprite = sprite;
        }
    }
}
