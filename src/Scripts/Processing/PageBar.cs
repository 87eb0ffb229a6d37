/*
 * Row of page indicators centered on this transform, with one highlighted for the current page.
 * InitPages lays out and creates the indicators, SelectPage moves the highlight by wrapping or
 * clamping, and Clear destroys them.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageBar : TransformHelper {
    public PageIndicator indicator;

    public float    indicatorWidth = 0.3f;
    public bool     cycled = true;

    List<PageIndicator> pages = new List<PageIndicator>();

    int currPage;

    float fullWidth;
    float elementX;

    public int Page {
        get {
            return currPage;
        }
    }

    /// <summary>
    /// Centers the row: with indicatorWidth 0.3 and 3 pages, fullWidth is 0.9 and elementX starts
    /// at -0.3, giving indicators at -0.3, 0 and 0.3.
    /// </summary>
    public void InitPages(int value) {
        fullWidth = indicatorWidth * value;
        elementX = -(fullWidth - indicatorWidth) / 2;

        for (int i = 0; i < value; i ++) {
            // A non-empty prefix such as "0_" makes AddPage call SetTextPrefix instead of setting
            // content.
            AddPage(i.ToString() + "_", string.Empty, string.Empty, null, null);
        }

        SelectPage(0);
    }

    public void AddPage(string prefix, string text, string text2, Sprite pic1, Sprite pic2) {
        List<string> texts = new List<string>();
        AddPage(prefix, text, text2, texts, pic1, pic2);
    }

    /// <summary>
    /// Places each new indicator at elementX and then advances it by one width, so pages added
    /// later continue the row to the right.
    /// </summary>
    public void AddPage(string prefix, string text, string text2, List<string> texts, Sprite pic1, Sprite pic2) {
        PageIndicator page = Instantiate(indicator) as PageIndicator;
        pages.Add(page);

        page.transform.parent = Transform;

        Vector3 pos = new Vector3(elementX, 0, 0);
        page.transform.localPosition = pos;
        elementX += indicatorWidth;

        if (prefix != string.Empty) {
            page.SetTextPrefix(prefix);
        }
        else {
            page.SetText(text);
            page.SetText2(text2);
            page.SetTexts(texts);
            page.SetPic1(pic1);
            page.SetPic2(pic2);
        }
    }
    
    public void SelectPage(int ind) {
        if (pages.Count == 0) {
            return;
        }

        // Cycled wraps any out-of-range index to the other end: with 3 pages, -1 becomes 2, and 3
        // or 5 become 0. Otherwise the clamps below pin it to 0..Count-1.
        if (cycled) {
            if (ind < 0) {
                ind = pages.Count - 1;
            }
            if (ind > pages.Count - 1) {
                ind = 0;
            }
        }

        if (ind < 0 ) {
            ind = 0;
        }
        if (ind > pages.Count -1) {
            ind = pages.Count - 1;
        }

        currPage = ind;
        for (int i = 0; i < pages.Count; i ++) {
            pages[i].Indicate(i == ind);
        }
    }

    public void IncPage() {
        SelectPage(currPage + 1);
    }

    public void DecPage() {
        SelectPage(currPage - 1);
    }

    public int Pages() {
        return pages.Count;
    }

    public void Clear() {
        while (pages.Count > 0) {
            PageIndicator page = pages[0];
            pages.Remove(page);

            Destroy(page.gameObject);
        }
    }
}
