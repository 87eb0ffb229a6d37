/*
 * Tutorial cat component that passes its click and disappear signals to the tutorial manager
 * singleton along with itself, and can restart the animations on its five texts.
 */
using UnityEngine;

public class TutorialCat : MonoBehaviour
{
	public TextSetter Text1;
	public TextSetter Text2;
	public TextSetter Text3;
	public TextSetter Text4;
	public TextSetter Text5;
	
	[Signal]
	public void RefreshTexts()
	{
		Text1.ResetAnimation();
		Text2.ResetAnimation();
		Text3.ResetAnimation();
		Text4.ResetAnimation();
		Text5.ResetAnimation();
	}
	
	[Signal]
	void ClickOnCat()
	{
		Singleton<TutorialManager>.Instance.OnClickTutorialCat(this);
	} 
	
	[Signal]
	void OnDissapearCat()
	{
		Singleton<TutorialManager>.Instance.OnDissapearCat(this);
	} 
}
