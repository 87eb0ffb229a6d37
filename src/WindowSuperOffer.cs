/*
 * A buy-boost window for the super offer bundle. Its overrides supply the coin price, the three
 * item counts that are both shown and granted, and the names used for tracking. A static field
 * remembers the most recently awoken window, which Last() returns.
 */
using UnityEngine;

public class WindowSuperOffer : WindowBuyBoost
{
    static WindowSuperOffer last = null;
    public TextSetter count1;
    public TextSetter count2;
    public TextSetter count3;
    
    public static WindowSuperOffer Last()
    {
        return last;
    }
    
    public override void Awake()
    {
        try
        {
            // This is set before base.Awake, so Last() returns this window even if the base Awake
            // throws.
            last = this;
            base.Awake();
        }
        catch
        {
            Logging.LogWarning("[WindowSuperOffer] Awake dropped");
        }
    }
    
    public override void OnDestroy()
    {
        // The field is cleared only when this window is still the latest one, so destroying an
        // older instance leaves a newer one reachable.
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
            // Each label is optional; an unassigned one is skipped, and the others still update.
            count1.SetText(WindowShop.COUNT_SO_MAGIC_TOUCH.ToString());
        }
        if (count2 != null)
        {
            count2.SetText(WindowShop.COUNT_SO_EXTRA_TILES.ToString());
        }
        if (count3 != null)
        {
            count3.SetText(WindowShop.COUNT_SO_XRAY.ToString());
        }
    }
    
    public override int priceCoins()
    {
        return WindowShop.PRICE_SUPER_OFFER;
    }
    
    public override void buyItemRelize()
    {
        // This adds the same three WindowShop counts that RefreshPrices displays, so the numbers
        // shown match what the player receives.
        Singleton<SaveManager>.Instance.MagicTouch += WindowShop.COUNT_SO_MAGIC_TOUCH;
        Singleton<SaveManager>.Instance.ExtraTiles += WindowShop.COUNT_SO_EXTRA_TILES;
        Singleton<SaveManager>.Instance.XrayVision += WindowShop.COUNT_SO_XRAY;
    }
    
    public override string TrackName()
    {
        return "Window buy super offer";
    }
    
    public override string PackName()
    {
        return "Super offer";
    }
}
