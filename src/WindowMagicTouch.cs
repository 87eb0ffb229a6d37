/*
 * Purchase window for the magic-touch boost. The WindowBuyBoost base drives buying and showing,
 * and this class supplies the coin price, the pack count on screen and what a purchase grants. A
 * static field holds the most recently awakened instance for global lookup.
 */
using UnityEngine;

public class WindowMagicTouch : WindowBuyBoost
{
    static WindowMagicTouch last = null;
    public GameObject dots;
    public TextSetter count;
    
    public void SetDots(bool value)
    {
        if (dots)
        {
            dots.SetActive(value);
        }
    }
    
    public static WindowMagicTouch Last()
    {
        return last;
    }
    
    public override void Awake()
    {
        try
        {
            // The reference is set before base.Awake runs, so it stays pointing here even when
            // base.Awake throws and only a warning is logged.
            last = this;
            base.Awake();
        }
        catch
        {
            Logging.LogWarning("[WindowMagicTouch] Awake dropped");
        }
    }
    
    public override void OnDestroy()
    {
        // Clears the shared reference only when it still points here, so a newer instance keeps
        // its registration.
        if (last == this)
        {
            last = null;
        }
        base.OnDestroy();
    }
    
    public override void RefreshPrices()
    {
        base.RefreshPrices();
        if (count != null)
        {
            count.SetText(WindowShop.COUNT_MAGIC_TOUCH.ToString());
        }
    }
    
    public override int priceCoins()
    {
        return WindowShop.PRICE_MAGIC_TOUCH;
    }
    
    public override void buyItemRelize()
    {
        // Adds the pack count to the saved stock rather than replacing it.
        Singleton<SaveManager>.Instance.MagicTouch += WindowShop.COUNT_MAGIC_TOUCH;
    }
    
    [Signal]
    private void Buy()
    {
        buy();
    }
    
    [Signal]
    private void ShowWindow()
    {
        showWindow();
    }
    
    public override string TrackName()
    {
        return "Window buy magic touch";
    }
    
    public override string PackName()
    {
        return "Magic touch";
    }
}
