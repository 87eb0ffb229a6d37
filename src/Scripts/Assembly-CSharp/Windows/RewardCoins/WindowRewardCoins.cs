/*
 * Shows a coin reward. GetReward stores the amount, writes it into three texts and opens the
 * window; ClickOk credits the coins and hands control back to WindowWin's AfterShowReward.
 */
using UnityEngine;

public class WindowRewardCoins : LastWindowBehavior<WindowRewardCoins>
{
	public TextSetter body1;
	public TextSetter body2;
	public TextSetter body3;
	
	long reward = 0;
	
	[Signal]
	void ClickOk() {
		// The long reward is narrowed to int for AddCoins. This click doesn't hide the window.
		Singleton<SaveManager>.Instance.AddCoins((int)reward);
		LastWindowBehavior<WindowWin>.Last().AfterShowReward();
	}
	
	public void GetReward(long _reward) {
		reward = _reward;
		
		body1.SetText(reward.ToString(), string.Empty, string.Empty);
		body2.SetText(reward.ToString(), string.Empty, string.Empty);
		body3.SetText(reward.ToString(), string.Empty, string.Empty);
		
		showWindow();
	}
	
	public override string TrackName() {
		return "Window win reward";
	}
}
