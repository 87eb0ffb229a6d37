/*
 * Purchase window for a one-time new-user bundle of magic touch, undo and x-ray boosts. It sets
 * its own price, counts and grant on the WindowBuyBoost base. Start calls the static TryShow gate,
 * which checks several conditions and then shows the bundle only on every SHOW_NUO_TIMES-th
 * counted attempt. A purchase sets NUOPurchased, which closes that gate for good.
 */
using UnityEngine;

public class WindowNewUserOffer : WindowBuyBoost
{
    static WindowNewUserOffer last = null;
    public TextSetter count1;
    public TextSetter count2;
    public TextSetter count3;
    /// <summary>
    /// This is static, so the attempt count is shared across instances and survives a window being
    /// destroyed and recreated.
    /// </summary>
    static int tryTimes = 0;
    
    public static WindowNewUserOffer Last()
    {
        return last;
    }
    
    public override void Awake()
    {
        try
        {
            // As with the other buy windows, the reference stays set even if base.Awake throws.
            last = this;
            base.Awake();
        }
        catch
        {
            Logging.LogWarning("[WindowNewUserOffer] Awake dropped");
        }
    }
    
    public override void OnDestroy()
    {
        if (last == this)
        {
            last = null;
        }
        base.OnDestroy();
    }
    
    public override void RefreshPrices()
    {
        base.RefreshPrices();
        if (count1 != null)
        {
            count1.SetText(WindowShop.COUNT_NUO_MAGIC.ToString());
        }
        if (count2 != null)
        {
            count2.SetText(WindowShop.COUNT_NUO_UNDO.ToString());
        }
        if (count3 != null)
        {
            count3.SetText(WindowShop.COUNT_NUO_XRAY.ToString());
        }
    }
    
    public override int priceCoins()
    {
        return WindowShop.PRICE_NEW_USER_OFFER;
    }
    
    public override void buyItemRelize()
    {
        Singleton<SaveManager>.Instance.MagicTouch += WindowShop.COUNT_NUO_MAGIC;
        Singleton<SaveManager>.Instance.UndoMove += WindowShop.COUNT_NUO_UNDO;
        Singleton<SaveManager>.Instance.XrayVision += WindowShop.COUNT_NUO_XRAY;
        // Once this flag is set, TryShow returns false on every later call.
        Singleton<SaveManager>.Instance.NUOPurchased = true;
    }
    
    public override string TrackName()
    {
        return "Window buy new user offer";
    }
    
    public override string PackName()
    {
        return "New user offer";
    }
    
    public override void Start()
    {
        try
        {
            base.Start();
            // Passing true counts this start as an attempt, so repeated starts move the rotation
            // forward.
            TryShow(true);
        }
        catch
        {
            Logging.LogWarning("[WindowNewUserOffer] Start dropped");
        }
    }
    
    /// <summary>
    /// Every early return exits before the counter is touched, so blocked attempts are not counted.
    /// </summary>
    public static bool TryShow(bool add)
    {
        if (Last() == null)
        {
            return false;
        }
        if (!WindowShop.SHOW_NUO)
        {
            return false;
        }
        if (Singleton<SaveManager>.Instance.NUOPurchased)
        {
            return false;
        }
        if (!WindowHelpYourFriends.AutoShowAvailable())
        {
            return false;
        }
        if (Singleton<SaveManager>.Instance.MaxLevelLess(WindowShop.SHOW_NUO_STAGE, WindowShop.SHOW_NUO_LEVEL))
        {
            return false;
        }
        // For example, with SHOW_NUO_TIMES at 3, counted calls see tryTimes as 0 (show), then 1
        // and 2 (no show), then 3 (show). A call with add false at a non-multiple leaves the
        // counter unchanged.
        if (tryTimes % WindowShop.SHOW_NUO_TIMES == 0)
        {
            // The counter is advanced before showing, so the next call falls off the multiple.
            tryTimes++;
            Last().showWindow();
            return true;
        }
        if (add)
        {
            tryTimes++;
        }
        return false;
    }
}
