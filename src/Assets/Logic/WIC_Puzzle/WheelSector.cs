/*
 * Shows one prize sector of the lucky wheel and plays its win animation. Setting Reward picks the
 * icon from WindowLuckyWheel's sprite list by the reward item's index and shows the count. ShowWin
 * moves the icon to local x and y of zero, slightly forward, and scales it 2.5 times over 0.3
 * seconds, then calls the wheel's AfterShowWin once that time has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WheelSector : TransformHelper {
	
	public Transform inTransform;
	public SpriteRenderer icon;
	public TextSetter text;

	private Transform iconTransform;
	private WindowAdReward.AdReward reward;
	private Vector3 iconPosition;

	public WindowAdReward.AdReward Reward {
		get {
			return reward;
		}
		set {
			reward = value;
			icon.sprite = LastWindowBehavior<WindowLuckyWheel>.Last().sprites[(int)reward.item];
			text.SetText(reward.count.ToString());
		}
	}

	public override void Awake () {
		base.Awake ();

		iconTransform = icon.transform;
		// The starting icon position is cached so that ToDefault can undo the moves made by
		// ShowWin.
		iconPosition = iconTransform.localPosition;
	}

	public void ToDefault() {
		iconTransform.localPosition = iconPosition;
		iconTransform.localScale = new Vector3 (1, 1, iconTransform.localScale.z);
	}

	public void ShowWin(WindowLuckyWheel wheel) {
		float time = 0.3f;
		LeanTween.moveLocal(iconTransform.gameObject, new Vector3(0, 0, iconPosition.z - 0.2f), time)
           .setEase(LeanTweenType.linear);

		float scaleK = 2.5f;
		LeanTween.scale(iconTransform.gameObject, new Vector3(scaleK, scaleK, iconTransform.localScale.z), time)
          .setEase(LeanTweenType.easeOutBack);

		StartCoroutine(WaitAnim(time, wheel));
	}

	private IEnumerator WaitAnim(float waitTime, WindowLuckyWheel wheel) {
		yield return new WaitForSeconds (waitTime);
		wheel.AfterShowWin ();
	}
	
}
