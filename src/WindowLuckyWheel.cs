/*
 * Runs a reward wheel window as a small state machine. Showing the window resets the reel to zero,
 * picks a free or paid reward list and writes one reward into each sector; spinning charges coins
 * unless the spin is free. StartSpin tweens the reel's z angle to a target derived from a randomly
 * chosen reward index, ticking the arrow animation as each sector passes. A coroutine then starts
 * the winning sector's animation, which calls back AfterShowWin to enable collecting. Pressing the
 * spin button again in COLLECT grants the reward and hides the window. State checks keep Close,
 * WaitStop and AfterShowWin from acting out of order.
 */
using UnityEngine;

public class WindowLuckyWheel : LastWindowBehavior<WindowLuckyWheel> {    
    /// <summary>
    /// States advance IDLE, SPIN, ANIMATE_WIN, COLLECT, END; Close does nothing outside IDLE.
    /// </summary>
    enum STATE{IDLE, SPIN, ANIMATE_WIN, COLLECT, END};
    protected bool free;
    protected int cost = 0;
    protected System.Collections.Generic.List<WindowAdReward.AdReward> rewards = null;
    protected int winSector = 0;
    public TextSetter spinPrice = null;
    public GameObject btnFree = null;
    public GameObject btnPaid = null;
    public GameObject btnCollect = null;
    public Transform arrowTransform = null;
    public Transform reelTransform = null;
    public WheelSector []sectors = null;
    public Sprite []sprites = null;
    public AudioClip lotteryReelSpin = null;
    public AudioClip lotteryReelStop = null;
    public ButtonBehaviour btnSpin = null;
    public ButtonBehaviour btnClose = null;
    public GameObject winEffect = null;
    protected GameObject lastWinEffect = null;
    public Animator arrow = null;
    private STATE state = STATE.IDLE;
    private float sectorMoveSize = 0;
    private float sectorSize = 0;
    /// <summary>
    /// Whole sectors passed so far in the current spin, compared on every tween update so the arrow
    /// ticks once per new sector.
    /// </summary>
    public int sectorsRotated = 0;
    private bool autoshowReel;

    public override string TrackName() {
        return "Window lucky wheel";
    }
    
    [Signal]
    public override void showWindow() {
        base.showWindow();
        btnSpin.gameObject.SetActive( true );
        btnClose.gameObject.SetActive( true );
        SetParams();
    }

    private void SetParams() {
        arrow.Play("Idle");
        state = STATE.IDLE;
        foreach( WheelSector sector in sectors ) {
            sector.ToDefault();
        }
        free = Singleton<SaveManager>.Instance.FreeReel;
        // The spin target in StartSpin is computed from the current angle, so starting each
        // showing at zero keeps the winning-sector arithmetic aligned.
        reelTransform.localRotation = Quaternion.Euler( 0, 0, 0 ); // reset
        var timesUsed = Singleton<SaveManager>.Instance.GetWheelsPlayed( true );
        rewards = free ? WindowShop.GetBaseReelRewards( timesUsed == 0 ) : WindowShop.GetPaidReelRewards();
        // The reward list must be no longer than sectors, because reward i goes to sectors[i];
        // winSector later indexes both arrays with the same value.
        int i=0;
        foreach( var reward in rewards ) {
            var sector = sectors[i];
            sector.Reward = reward;
            i++;
        }
        cost = WindowShop.PRICE_SPIN;
        spinPrice.SetText( cost.ToString() );
        btnFree.SetActive( free );
        btnPaid.SetActive( !free );
        btnCollect.SetActive( false );
    }

    [Signal]
    private void Close() {
        if ( state != STATE.IDLE )
            return;
        AnalyticsHelper.Event( "lucky wheel close", Singleton<SaveManager>.Instance.GetMaxLevelStr() );
        hideWindow();
    }
    
    [Signal]
    private void Spin() {
        if ( state == STATE.IDLE ) {
            // A free spin skips DecCoins entirely; for a paid spin, a false result from DecCoins
            // sends the player to the shop instead of spinning.
            if ( free || Singleton<SaveManager>.Instance.DecCoins( cost ) ) {
                if ( free )
                    AnalyticsHelper.Event( "lucky wheel free spin", Singleton<SaveManager>.Instance.GetMaxLevelStr() );
                else
                    AnalyticsHelper.Event( "lucky wheel buy", Singleton<SaveManager>.Instance.GetMaxLevelStr() );
                if ( free )
                    Singleton<SaveManager>.Instance.FreeReel = false;
                Singleton<PlayGamesHelper>.Instance.OnPlayWheel( free );
                StartSpin();
            }
            else {
                AnalyticsHelper.Event( "lucky wheel try buy", Singleton<SaveManager>.Instance.GetMaxLevelStr() );
                if ( LastWindowBehavior<WindowShop>.Last() != null )
                    LastWindowBehavior<WindowShop>.Last().showWindow();
            }
        }
        else if ( state == STATE.COLLECT ) {
            // In COLLECT the spin button serves as the collect button, since AfterShowWin turned
            // btnCollect on.
            if ( lastWinEffect ) {
                Destroy( lastWinEffect );
                lastWinEffect = null;
            }
            state = STATE.END;
            Singleton<TutorialManager>.Instance.DeactivateUI();
            var reward = rewards[winSector];
            WindowAdReward.GrandReward( reward.item, reward.count, false );
            hideWindow();
        }
    }
    
    private void StartSpin() {
        Singleton<SaveManager>.Instance.AddWheelsPlayed( free );
        Singleton<SoundEffectsHelper>.Instance.MakeSound(lotteryReelSpin);
        btnSpin.gameObject.SetActive( false );
        btnClose.gameObject.SetActive( false );
        state = STATE.SPIN;
        float rotationTime = 5;
        // The winning index is picked before the tween so the destination angle can be computed
        // from it.
        winSector = WindowAdReward.RandomRewardIndex( ref rewards );
        sectorsRotated = 0;
        sectorSize = 360f/sectors.Length;
        // A tenth of a sector; the arrow speed is the number of such tenths the reel moved in one
        // update.
        sectorMoveSize = sectorSize / 10;
        float curr = reelTransform.eulerAngles.z;
        float dest = curr + 1800;
        // Truncating to whole turns drops any fractional turn. Example with 8 sectors: sectorSize
        // 45, curr 0, dest 1800, c = 5, winSector 3 gives dest = 1800 + 45 * 2.5 = 1912.5.
        int c = (int)(dest/360);
        dest = c*360 + sectorSize * (winSector - .5f);
        LeanTween.value( base.gameObject, curr, dest, rotationTime ).setEase( LeanTweenType.easeOutCubic ).setOnUpdate( (float value)=>{
            Vector3 euler = reelTransform.eulerAngles;
            // DeltaAngle gives the signed shortest difference between the old and new angle, so
            // spinDelta is the movement in one update even when value is far above 360.
            float spinDelta = Mathf.DeltaAngle( euler.z, value );
            euler.z = value;
            // Uses the unwrapped tween value, so s keeps growing across turns; value 100 with
            // sectorSize 45 gives s = 2.
            int s = (int)value / (int)sectorSize;
            reelTransform.eulerAngles = euler;
            if ( s > sectorsRotated ) {
                float playSpeed = spinDelta / sectorMoveSize;
                // Example: spinDelta 22.5 with sectorMoveSize 4.5 gives 5, the upper bound; a slow
                // reel near the end never plays below normal speed.
                playSpeed = Mathf.Clamp( playSpeed, 1, 5 );
                sectorsRotated = s;
                PlayArrow( playSpeed );
            }
        });
        // The coroutine waits the same 5 seconds the tween runs, then switches to the win display.
        StartCoroutine( WaitStop( rotationTime ) );
        // The first tick plays right away at normal speed, before any sector boundary is crossed.
        PlayArrow( 1 );
    }
            
    void PlayArrow( float speed ) {
        arrow.speed = speed;
        // Replays from normalized time 0 so every tick restarts the arrow animation even if the
        // previous tick is still playing.
        arrow.Play( "Arrow" , -1, 0f);
    }
    
    System.Collections.IEnumerator WaitStop( float waitTime ) {
        yield return new WaitForSeconds( waitTime );
        // The check makes the stop step run only if the spin is still active.
        if ( state == STATE.SPIN ) {
            state = STATE.ANIMATE_WIN;
            Singleton<SoundEffectsHelper>.Instance.MakeSound(lotteryReelStop);
            sectors[winSector].ShowWin(this);
            // Focuses the tutorial mask on the winning sector; Spin in COLLECT calls DeactivateUI
            // to undo this before granting the reward.
            Singleton<TutorialManager>.Instance.MaskToObj( sectors[winSector].Transform, false, -.3f );
            Singleton<TutorialManager>.Instance.SetActiveUI(true,false,false,false,0);
        }
    }

    // called in sector animation
    public void AfterShowWin() {
        if ( state != STATE.ANIMATE_WIN )
            return;
        // show effect
        lastWinEffect = Instantiate(winEffect) as GameObject;
        // Parenting to the sector makes the effect follow it; the local z places it in front.
        lastWinEffect.transform.parent = sectors[winSector].Transform;
        lastWinEffect.transform.localPosition = new Vector3(0f, 0f, -.35f); // center of sector
        btnSpin.gameObject.SetActive( true );
        btnFree.SetActive( false );
        btnPaid.SetActive( false );
        btnCollect.SetActive( true );
        state = STATE.COLLECT;
    }

    public bool AutoShowReel {
        get {
            return autoshowReel;
        }
        set {
            autoshowReel = value;
        }
    }
    
    /// <summary>
    /// Shows the window only when a free spin is saved, the auto-show flag is set and the other
    /// window's check allows it; returns whether it was shown.
    /// </summary>
    public bool TryAutoShow() {
        if ( Singleton<SaveManager>.Instance.FreeReel && autoshowReel && WindowHelpYourFriends.AutoShowAvailable() ) {
            showWindow();
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// On resume this tries an auto-show; any exception is logged and swallowed so pausing and
    /// resuming keep working.
    /// </summary>
    void OnApplicationPause( bool pause ) {
        try {
            if ( !pause )
                TryAutoShow();
        } catch {
            Logging.LogWarning("[WindowLuckyWheel] OnApplicationPause dropped");
        }
    }
}
