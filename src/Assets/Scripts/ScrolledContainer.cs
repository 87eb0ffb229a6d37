/*
 * Scrolls a parent transform of stacked child items vertically, clamping its offset and hiding
 * children outside a window one item beyond the visible range. Callers count items with
 * OnAddedItem, set SetItemSize, then call CalcBorders.
 */
using UnityEngine;

public class ScrolledContainer : SwipeDetector {
	
	public Transform scroll;
	public int visibleElements=4;
	protected int addedItems;
	public float swipeSpeed=0.1f;
	public float scrollSpeed=0.5f;
	protected float itemSize;
	protected float topBorder;
	protected float bottomBorder;
	protected float topLock;
	protected float bottomLock;
	protected float topMoveBorder;
	protected float bottomMoveBorder;
	public ProgressBar progress;
	
	protected bool swipeActive;
	
	public void SwipeActive	(bool value){
		swipeActive=value;
	}
	public override void OnSwipe(Vector2 direction){
		if (addedItems<= visibleElements) return;
		if (!swipeActive) return;
		float deltaY=-direction.y*swipeSpeed;
		Vector3 pos= scroll.localPosition;
		float nextPosY= pos.y + deltaY;
		
		// Item size 1, 4 visible and 6 items give an offset range of 0 to 2.
		nextPosY= Mathf.Clamp(nextPosY,bottomMoveBorder,topMoveBorder);
		pos.y=nextPosY;
		scroll.localPosition=pos;
		
		float deltaT= topLock    -scroll.localPosition.y;
		float deltaB= bottomLock -scroll.localPosition.y;
		foreach (Transform t in scroll) {
			// Bounds are exclusive, so in that example at offset 0 only children with y between -4
			// and 1 stay active.
			bool toggle=t.localPosition.y< deltaT &&  t.localPosition.y>deltaB;
			t.gameObject.SetActive(toggle);
		}
		nextPosY-=topMoveBorder;
		// Progress is 1 at offset 0 and 0 at topMoveBorder.
		nextPosY= nextPosY/(bottomMoveBorder-topMoveBorder);
		if (progress!=null) progress.SetProgress(nextPosY);
	}
	[Signal]
	private void ScrollUp(){
		OnSwipe(new Vector2(0,-scrollSpeed));
	}
	[Signal]
	private void ScrollDown(){
		OnSwipe(new Vector2(0,scrollSpeed));
	}
	
	public void OnAddedItem(Vector3 pos){
		addedItems++;
	}
	public void SetItemSize(float size){
		itemSize=size;
	}
	
	public void CalcBorders(){
		topBorder= 0;
		bottomBorder= -itemSize*(visibleElements-1);
		
		topMoveBorder= itemSize * (addedItems-1) + bottomBorder;
		bottomMoveBorder=0;
		
		topLock= topBorder + itemSize;
		bottomLock= bottomBorder - itemSize;
		if (progress!=null) progress.gameObject.SetActive(addedItems>visibleElements);
		Prepare();
	}
	public void Clear(){
		addedItems=0;
		foreach (Transform t in scroll) {
			Destroy(t.gameObject);
		}
	}
	public  void Prepare(){
		
		// A zero move applies clamping and visibility even while swiping is off.
		bool swapedValue=swipeActive;
		swipeActive=true;
		OnSwipe(new Vector2(0,0));
		swipeActive=swapedValue;
	}
}
