/*
 * Loads the shop's configuration from the server once, keeps it in static fields, and fills the
 * window's item slots from it. It also turns purchase callbacks and in-game currency spends into
 * credits in the save data. Awake fills the reward lists with defaults, subscribes to
 * SocialNetwork.OnPurchase and sends the shop request, while GetShop applies the reply and retries
 * on failure. All prices, counts, ad settings, reward lists and shop items are static, so every
 * instance and every caller of the static getters sees the same values. The per-instance
 * initialized flag decides whether a new request is sent. Purchases resolve to a ShopItemData,
 * update SaveManager, save, and close this window and the discount offer window.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Soomla;
using Soomla.Store;

public class WindowShop : LastWindowBehavior<WindowShop>
{
    #region static events
    public delegate void ShopAction();
    /// <summary>
    /// Raised from GetShop after a server configuration has been applied. If a handler throws, the
    /// handlers after it in the invocation list are not run, and the exception only produces a
    /// warning.
    /// </summary>
    public static event ShopAction OnShopChanged;
    private static void callOnShopChanged()
    {
        try
        {
            if (null != OnShopChanged)
                OnShopChanged();
        }
        catch
        {
            Logging.LogWarning("[WindowShop] OnShopChanged dropped");
        }
    }
    
    /// <summary>
    /// Raised from hideWindow before the in-app billing service is stopped. As with OnShopChanged,
    /// a throwing handler is logged and stops the rest of the invocation list.
    /// </summary>
    public static event ShopAction OnClose;
    private void callOnClose()
    {
        try
        {
            if (null != OnClose)
                OnClose();
        }
        catch
        {
            Logging.LogWarning("[WindowShop] OnClose dropped");
        }
    }
    #endregion
    #region static parameters
    /// <summary>
    /// UI slots that InitShop fills in list order with the items marked onShop. Null entries are
    /// skipped and take no item.
    /// </summary>
    [SerializeField]
    public List<ShopItem> items;
    [SerializeField]
    public Sprite btnBase, btnPopular, btnBest;
    [SerializeField]
    public Sprite iconInfCoins, iconInfLives, iconCoins;
    [SerializeField]
    public GameObject videoAdsBtn;
    public AudioClip OnPurchaseSound;
    
    /// <summary>
    /// Per instance and set only at the end of a successful GetShop. Once true, RequestShop sends
    /// nothing and GetShop ignores further replies.
    /// </summary>
    private bool initialized;
    
    /// <summary>
    /// Shared item list. It is replaced only when a reply contains a "shop" key. Every DataBy
    /// lookup scans it in order and returns the first match.
    /// </summary>
    private static List<ShopItemData> shopItems = new List<ShopItemData>();
    /// <summary>
    /// The initializers below are the defaults used until a server reply overrides them. GetShop
    /// passes each current value as the fallback, so a key missing from the reply keeps the value
    /// already held.
    /// </summary>
    protected static int login_bonus        = 200;
    protected static int price_recharge     = 150,
                         price_save         = 220;
    protected static int quest_price_magic_touch    = 60,
                         quest_price_extra_tiles    = 90,
                         quest_price_xray           = 20;
    protected static int count_magic_touch  = 2,
                         price_magic_touch  = 120,
                         count_extra_tiles  = 2,
                         price_extra_tiles  = 180,
                         count_xray         = 3,
                         price_xray         = 60,
                         count_undo_move    = 5,
                         price_undo_move    = 60;
    protected static int price_super_offer  = 280,
                         count_so_magic_touch  = 2,
                         count_so_extra_tiles  = 2,
                         count_so_xray         = 2;
    protected static int price_new_user_offer = 300,
                         count_nuo_magic = 2,
                         count_nuo_undo  = 10,
                         count_nuo_xray  = 5,
                         show_nuo_times  = 2,
                         show_nuo_stage  = 1,
                         show_nuo_level  = 7;
    protected static bool show_nuo          = false;
    protected static int ads_adcol          = 50;
    protected static int ads_vungle         = 50;
    protected static int ads_unity          = 50;
    protected static int ads_woobi          = 150;
    protected static bool show_offer_discount = false;
    protected static int show_offer_discount_times = 2,
                         show_offer_discount_stage = 1,
                         show_offer_discount_level = 5;
    /// <summary>
    /// Filled from the "offer_base_lives", "offer_disk_lives", "offer_base_coins" and
    /// "offer_disk_coins" keys, whose names differ from these fields.
    /// </summary>
    protected static string show_offer_discount_purchaseBase1   = String.Empty,
                            show_offer_discount_purchase1       = String.Empty,
                            show_offer_discount_purchaseBase2   = String.Empty,
                            show_offer_discount_purchase2       = String.Empty;
    protected static int price_key          = 50,
                         count_moves        = 5,
                         price_moves        = 45,
                         price_spin         = 75;
    protected static string tutorial_mt     = "1_3",
                            tutorial_xr     = "1_11",
                            tutorial_et     = "1_12";
    protected static int lives_restore_min = 30,
                         lives_restore_sec = 0;
    /// <summary>
    /// Built once from the default minutes and seconds at type initialization. GetShop rebuilds it
    /// after reading both parts, because changing the int fields alone does not update it.
    /// </summary>
    public static TimeSpan LIVES_RESTORE_TIME = new TimeSpan(0, lives_restore_min, lives_restore_sec);
    protected static bool ads_admob         = false;
    protected static int admob_after_stage = 1,
                         admob_after_level = 0,
                         admob_show_counter = 0;
    protected static int banners_admob      = 50,
                         banners_woobi      = 50;
    protected static int rateus_after_stage = 1,
                         rateus_after_level = 3;
    protected static int video_push         = 600;
    
    /// <summary>
    /// Reward tables handed out by the getters below. The Default methods fill them in Awake, and
    /// GetShop replaces them with server data or falls back to the defaults.
    /// </summary>
    private static List<WindowAdReward.AdReward> adRewards = new List<WindowAdReward.AdReward>();
    private static List<WindowAdReward.AdReward> baseReelRewards = new List<WindowAdReward.AdReward>();
    private static List<WindowAdReward.AdReward> firstBaseReelRewards = new List<WindowAdReward.AdReward>();
    private static List<WindowAdReward.AdReward> paidReelRewards = new List<WindowAdReward.AdReward>();
    #endregion
    
    #region Awake
    /// <summary>
    /// The ad button is toggled before the try block, so it is set even if the rest of Awake fails.
    /// </summary>
    public override void Awake()
    {
        if(null != videoAdsBtn) videoAdsBtn.SetActive(AdsManager.TotalAvailable());
        
        try
        {
            base.Awake();
            
            // Defaults are loaded before the request is sent, so the reward getters return full
            // tables even if no reply ever succeeds.
            DefaultAdRewards();
            DefaultBaseReelRewards();
            DefaultFirstBaseReelRewards();
            DefaultPaidReelRewards();
            
            // SocialNetwork.OnPurchase
            SocialNetwork.OnPurchase += OnPurchase;
            // The request completes through the GetShop callback, which then sets initialized.
            RequestShop();
            // Scene WindowShop - Awake: OFF all shop items
            HideAllItems();
        }
        catch
        {
            Logging.LogWarning("[WindowShop] Awake dropped");
        }
    }
    #endregion
    
    #region OnDestroy
    /// <summary>
    /// Unsubscribes so that the static SocialNetwork event no longer holds or calls this destroyed
    /// instance.
    /// </summary>
    void OnDestroy () {
        // SocialNetwork.OnPurchase
        SocialNetwork.OnPurchase -= OnPurchase;
    }
    #endregion
    
    /// <summary>
    /// Builds one pack per entry in shopItems, in list order, including items not marked onShop.
    /// Before any shop data arrives, it returns an empty array.
    /// </summary>
    public static VirtualCurrencyPack[] GetCurrencyPacks()
    {
        List<VirtualCurrencyPack> packs = new List<VirtualCurrencyPack>();
        foreach(ShopItemData item in shopItems) packs.Add(item.virtualCurrencyPack());
        return packs.ToArray();
    }
    
    #region HideAllItems
    void HideAllItems()
    {
        // A null list leaves nothing to hide, and null entries are skipped in the loop.
        if(null == items) return;
        
        foreach (ShopItem item in items) if(null != item) item.gameObject.SetActive(false);
    }
    #endregion
    
    // public
    #region RequestShop
    public void RequestShop()
    {
        try
        {
            // After a successful GetShop this returns at once. That includes the retry scheduled
            // by Invoke, which turns retries into no-ops.
            if(initialized) return;
            
            // The path is always the fixed "/shop/android" with "_inf" appended.
            string url = "/shop/android";
            url += "_inf";
            
            Singleton<NetworkHelper>.Instance.SendRequest (url, GetShop, false);
        }
        catch
        {
            Logging.LogWarning("[WindowShop] RequestShop dropped");
        }
    }
    #endregion
    #region RestorePurchases
    public static void RestorePurchases()
    {
        try
        {
            SoomlaStore.RestoreTransactions();
        }
        catch
        {
            Logging.LogWarning("[WindowShop] RestorePurchases dropped");
        }
    }
    #endregion
    #region showWindow
    /// <summary>
    /// Runs the base show first, so the window opens even if loading below fails and lands in the
    /// catch.
    /// </summary>
    [Signal]
    public override void showWindow()
    {
        base.showWindow();
        
        try
        {
            // Sends a request only if no reply has been applied yet.
            RequestShop();
            
            // Fills the slots from whatever shopItems holds now. Before data arrives the list is
            // empty, so every slot stays hidden until GetShop calls InitShop again.
            InitShop();
            
            // Starts the billing service in the background while the shop is open. hideWindow
            // stops it again.
            SoomlaStore.StartIabServiceInBg();
            
            Singleton<Game>.Instance.StartRefreshShop();
        }
        catch
        {
            Logging.LogWarning("[WindowShop] showWindow dropped");
        }
    }
    #endregion
    
    #region GetShop
    // Load shop config from server
    public void GetShop(Dictionary<string, object> data)
    {
        // After the first successful reply, later calls change nothing. This return also skips the
        // final InitShop refresh at the end.
        if(initialized) return;
        
        try
        {
            // GetValueL returns the value for the key, or the given fallback when the key is
            // absent, and the result is cast to int. The default unchecked context drops the high
            // bits of values outside the int range. Example: with no "login_bonus" key the
            // fallback 200 comes back and login_bonus stays 200.
            login_bonus         = (int)                 data.GetValueL("login_bonus", login_bonus);
            price_recharge      = (int)                 data.GetValueL("price_recharge", price_recharge);
            price_save          = (int)                 data.GetValueL("price_save", price_save);
            quest_price_magic_touch = (int)             data.GetValueL("quest_price_magic_touch", quest_price_magic_touch);
            quest_price_extra_tiles = (int)             data.GetValueL("quest_price_extra_tiles", quest_price_extra_tiles);
            quest_price_xray        = (int)             data.GetValueL("quest_price_xray", quest_price_xray);
            count_magic_touch   = (int)                 data.GetValueL("count_magic_touch", count_magic_touch);
            price_magic_touch   = (int)                 data.GetValueL("price_magic_touch", price_magic_touch);
            count_extra_tiles   = (int)                 data.GetValueL("count_extra_tiles", count_extra_tiles);
            price_extra_tiles   = (int)                 data.GetValueL("price_extra_tiles", price_extra_tiles);
            count_xray          = (int)                 data.GetValueL("count_xray", count_xray);
            price_xray          = (int)                 data.GetValueL("price_xray", price_xray);
            count_undo_move     = (int)                 data.GetValueL("count_undo_move", count_undo_move);
            price_undo_move     = (int)                 data.GetValueL("price_undo_move", price_undo_move);
            price_super_offer   = (int)                 data.GetValueL("price_super_offer", price_super_offer);
            count_so_magic_touch  = (int)               data.GetValueL("count_so_magic_touch", count_so_magic_touch);
            count_so_extra_tiles  = (int)               data.GetValueL("count_so_extra_tiles", count_so_extra_tiles);
            count_so_xray       = (int)                 data.GetValueL("count_so_xray", count_so_xray);
            price_new_user_offer= (int)                 data.GetValueL("price_new_user_offer", price_new_user_offer);
            count_nuo_magic     = (int)                 data.GetValueL("count_nuo_magic", count_nuo_magic);
            count_nuo_undo      = (int)                 data.GetValueL("count_nuo_undo", count_nuo_undo);
            count_nuo_xray      = (int)                 data.GetValueL("count_nuo_xray", count_nuo_xray);
            show_nuo_times      = (int)                 data.GetValueL("show_nuo_times", show_nuo_times);
            show_nuo_stage      = (int)                 data.GetValueL("show_nuo_stage", show_nuo_stage);
            show_nuo_level      = (int)                 data.GetValueL("show_nuo_level", show_nuo_level);
            // Boolean settings use GetValueB with the current value as the fallback, so an absent
            // key leaves the flag as it was.
            show_nuo            =                       data.GetValueB("show_nuo", show_nuo);
            
            ads_adcol           = (int)                 data.GetValueL("ads_adcol", ads_adcol);
            ads_unity           = (int)                 data.GetValueL("ads_unity", ads_unity);
            ads_vungle          = (int)                 data.GetValueL("ads_vungle", ads_vungle);
            ads_woobi           = (int)                 data.GetValueL("ads_woobi", ads_woobi);
            
            show_offer_discount = data.GetValueB("show_offer_discount", show_offer_discount);
            show_offer_discount_times = (int)           data.GetValueL("show_offer_discount_times", show_offer_discount_times);
            show_offer_discount_stage = (int)           data.GetValueL("show_offer_discount_stage", show_offer_discount_stage);
            show_offer_discount_level = (int)           data.GetValueL("show_offer_discount_level", show_offer_discount_level);
            show_offer_discount_purchaseBase1 =         data.GetValueS("offer_base_lives", show_offer_discount_purchaseBase1);
            show_offer_discount_purchase1 =             data.GetValueS("offer_disk_lives", show_offer_discount_purchase1);
            show_offer_discount_purchaseBase2 =         data.GetValueS("offer_base_coins", show_offer_discount_purchaseBase2);
            show_offer_discount_purchase2 =             data.GetValueS("offer_disk_coins", show_offer_discount_purchase2);
            
            price_key           = (int)                 data.GetValueL("price_key", price_key);
            count_moves         = (int)                 data.GetValueL("count_moves", count_moves);
            price_moves         = (int)                 data.GetValueL("price_moves", price_moves);
            price_spin          = (int)                 data.GetValueL("price_spin", price_spin);
            
            tutorial_mt         =                       data.GetValueS("tutorial_mt", tutorial_mt);
            tutorial_xr         =                       data.GetValueS("tutorial_xr", tutorial_xr);
            tutorial_et         =                       data.GetValueS("tutorial_et", tutorial_et);
            
            lives_restore_min   = (int)                 data.GetValueL("lives_restore_min", lives_restore_min);
            lives_restore_sec   = (int)                 data.GetValueL("lives_restore_sec", lives_restore_sec);
            // TimeSpan normalizes the parts. For example, lives_restore_min 29 with
            // lives_restore_sec 90 gives 30 minutes 30 seconds.
            LIVES_RESTORE_TIME  = new TimeSpan(0, lives_restore_min, lives_restore_sec);
            
            ads_admob           = data.GetValueB("ads_admob", ads_admob);
            admob_after_stage   = (int)                 data.GetValueL("admob_after_stage", admob_after_stage);
            admob_after_level   = (int)                 data.GetValueL("admob_after_level", admob_after_level);
            admob_show_counter  = (int)                 data.GetValueL("admob_show_counter", admob_show_counter);
            banners_admob       = (int)                 data.GetValueL("banners_admob", banners_admob);
            banners_woobi       = (int)                 data.GetValueL("banners_woobi", banners_woobi);
            
            rateus_after_stage  = (int)                 data.GetValueL("rateus_after_stage", rateus_after_stage);
            rateus_after_level  = (int)                 data.GetValueL("rateus_after_level", rateus_after_level);
            
            video_push          = (int)                 data.GetValueL("video_push", video_push);
            
            // adRewards
            if(data.ContainsKey("adRewards"))
            {
                // The `as` cast gives null when the value is not a list. Otherwise InitRewards
                // fills adRewards by reference, and a false result restores the defaults. The
                // three blocks below follow the same pattern.
                List<object> arr = data["adRewards"] as List<object>;
                if(!WindowAdReward.InitRewards(ref arr, ref adRewards))
                {
                    DefaultAdRewards();
                }
            }else{
                DefaultAdRewards();
            }
            // baseReelRewards
            if(data.ContainsKey("baseReelRewards"))
            {
                List<object> arr = data["baseReelRewards"] as List<object>;
                if(!WindowAdReward.InitRewards(ref arr, ref baseReelRewards))
                {
                    DefaultBaseReelRewards();
                }
            }else{
                DefaultBaseReelRewards();
            }
            // firstBaseReelRewards
            if(data.ContainsKey("firstBaseReelRewards"))
            {
                List<object> arr = data["firstBaseReelRewards"] as List<object>;
                if(!WindowAdReward.InitRewards(ref arr, ref firstBaseReelRewards))
                {
                    DefaultFirstBaseReelRewards();
                }
            }else{
                DefaultFirstBaseReelRewards();
            }
            // paidReelRewards
            if(data.ContainsKey("paidReelRewards"))
            {
                List<object> arr = data["paidReelRewards"] as List<object>;
                if(!WindowAdReward.InitRewards(ref arr, ref paidReelRewards))
                {
                    DefaultPaidReelRewards();
                }
            }else{
                DefaultPaidReelRewards();
            }
            
            // shop
            if (data.ContainsKey("shop"))
            {
                // The list is cleared before the loop. If "shop" is not a list, arr is null and
                // the foreach throws, so the catch runs with shopItems left empty.
                List<object> arr = data["shop"] as List<object>;
                shopItems.Clear();
                foreach (object o in arr)
                {
                    // Each element is handed to ShopItemData as a dictionary, and `as` gives null
                    // for any element that is not one.
                    ShopItemData item = new ShopItemData(o as Dictionary<string, object>);
                    shopItems.Add(item);
                }
            }
            
            // Refills the slots of the instance returned by Last() so it shows the new items.
            if (Last() != null) Last().InitShop();
            
            // Subscribers are notified before initialized is set, so a handler that calls
            // RequestShop here would still send a request.
            callOnShopChanged();
            
            // Set before SoomlaStore.Initialize. If Initialize throws, the catch still schedules a
            // retry, but that retry returns at the initialized check.
            initialized = true;
            
            SoomlaStore.Initialize(Singleton<StoreHelper>.Instance);
        }
        catch
        {
            Logging.LogWarning("[WindowShop] GetShop dropped");
            // NetworkHelper: get shop dropped
            Singleton<StatInformer>.Instance.RequestsDropped++;
            
            // Unity calls RequestShop on this instance after one second. A reply that fails again
            // schedules another retry, so retries repeat until one succeeds.
            Invoke("RequestShop", 1);
        }
        
        // Runs after both success and failure, so a reply that arrives while the shop is showing
        // refreshes the visible slots. On success this is the second InitShop call, after the one
        // above.
        if(Last().IsShowed) Last().InitShop();
    }
    #endregion
    #region InitShop
    /// <summary>
    /// Pairs each non-null slot with the next onShop item and shows or hides the slot to match.
    /// </summary>
    public void InitShop()
    {
        try
        {
            Logging.Log("[WindowShop] InitShop");
            
            HideAllItems();
            
            // The cursor i walks shopItems across all slots, so an item is never given to two
            // slots. Example: items A (on), B (off), C (on) and three slots give A to the first
            // slot, C to the second (B is skipped), and null to the third, which is then hidden.
            int i = 0;
            // If items is null, this foreach throws and the catch logs a warning, unlike
            // HideAllItems, which checks for null.
            foreach(ShopItem item in items)
            {
                if(null == item) continue;
                
                ShopItemData itemData = null;
                while (i < shopItems.Count && null == itemData)
                {
                    itemData = shopItems[i];
                    if (!itemData.onShop) itemData = null;
                    i++;
                }
                // UpdateData is also called with null when the on-shop items run out, before the
                // slot is hidden.
                item.UpdateData(itemData);
                item.gameObject.SetActive(null != itemData);
            }
            Logging.Log("[WindowShop] InitShop done");
        }
        catch
        {
            Logging.LogWarning("[WindowShop] InitShop dropped");
        }
    }
    #endregion
    #region Buy
    /// <summary>
    /// Looks the item up by its iap id and starts the purchase. The store credits it later through
    /// a purchase callback, except in the editor.
    /// </summary>
    public void Buy(string iap)
    {
        try
        {
            ShopItemData itemData = DataByProduct(iap);
            if(null == itemData)
            {
                Logging.LogWarning("[WindowShop] Buy with null itemData\niap: "+iap);
                return;
            }
            
            AnalyticsHelper.Event(name, "try buy", itemData.iap, (int)itemData.price);
            
            // In the Unity editor the store is skipped and the item is credited at once with empty
            // purchase info.
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsEditor)
            {
                // test
                OnPurchase(itemData, string.Empty);
            }
            else
            {
                // On devices this only starts the store purchase of the item's currency pack.
                // Nothing is credited here.
                StoreInventory.BuyItem(itemData.virtualCurrencyPack().ItemId);
            }
        }
        catch
        {
            Logging.LogWarning("[WindowShop] UpdateBalances dropped");
        }
    }
    #endregion
    
    /// <summary>
    /// Exact match on iap. The first match wins, and null is returned when nothing matches.
    /// </summary>
    public static ShopItemData DataByProduct(string id)
    {
        foreach(ShopItemData item in shopItems) if(item.iap == id) return item;
        return null;
    }
    public static ShopItemData DataByAmount(int amount)
    {
        // The price is cast to int, which drops its fraction before the comparison. For example, a
        // price of 4.99 matches amount 4, and when several items share that whole part, the first
        // one wins.
        foreach(ShopItemData item in shopItems) if((int)item.price == amount) return item;
        return null;
    }
    public static ShopItemData DataByCoins(int coins)
    {
        // Exact match on the coins count, first match first.
        foreach(ShopItemData item in shopItems) if(item.coins == coins) return item;
        return null;
    }
    public static ShopItemData DataByInf(bool coins, bool lives)
    {
        // Returns the first item whose flag matches either requested kind. With both arguments
        // true, that is the first item with either flag set.
        foreach(ShopItemData item in shopItems) if((coins && item.infCoins) || (lives && item.infLives)) return item;
        return null;
    }
    
    /// <summary>
    /// Spends an in-game currency on a shop item. The matching amount is taken from the store
    /// inventory, and the item is then credited like a purchase.
    /// </summary>
    public void Take(int count, VirtualCurrency c)
    {
        ShopItemData itemData = null;
        // Only these three currency IDs are handled. Any other ID, or an ID with no matching item,
        // takes nothing and credits nothing.
        if (c.ID.Equals("coins"))
        {
            itemData = DataByCoins(count);
            // The amount taken is the item's coins, which equals count because the item was found
            // by that value.
            if(null != itemData) StoreInventory.TakeItem (c.ID, itemData.coins);
        }
        else if (c.ID.Equals("inf_coins"))
        {
            itemData = DataByInf(true, false);
            if(null != itemData) StoreInventory.TakeItem (c.ID, 1);
        }
        else if (c.ID.Equals("int_lives"))
        {
            itemData = DataByInf(false, true);
            if(null != itemData) StoreInventory.TakeItem (c.ID, 1);
        }
        
        // Crediting reuses the purchase path with empty info, so it also saves and closes this
        // window and the discount window.
        if(null != itemData) OnPurchase(itemData, string.Empty);
    }
    
    #region OnPurchase
    /// <summary>
    /// Handler for SocialNetwork.OnPurchase. It turns the product id and amount into a ShopItemData
    /// and then credits it.
    /// </summary>
    private void OnPurchase(string product, int amount, string info)
    {
        try
        {
            Logging.LogWarning("[WindowShop] OnPurchase: "+product+" "+amount+" "+info);
            
            AnalyticsHelper.Event(name, "on purchase", product+" "+amount, 0);
            
            ShopItemData itemData = null;
            // While the discount offer window is showing, its own lookup by amount is tried first.
            // Then come this shop's lookup by product id and finally the lookup by the integer
            // part of the price. Example: with the offer hidden and an unknown product id, amount
            // 2 resolves to the first item priced 2.x.
            if(null != LastWindowBehavior<WindowOfferDiscount>.Last() && LastWindowBehavior<WindowOfferDiscount>.Last().IsShowed)
            {
                itemData = LastWindowBehavior<WindowOfferDiscount>.Last().DataByAmount(amount);
            }
            if(null == itemData)
            {
                itemData = DataByProduct(product);
            }
            if(null == itemData)
            {
                itemData = DataByAmount(amount);
            }
            if(null == itemData)
            {
                // When no lookup matches, the purchase is only logged and sent to analytics.
                // Nothing is credited.
                Logging.LogWarning("[WindowShop] OnPurchase empty itemData\nproduct: "+product+"\namount: "+amount+"\ninfo: "+info);
                AnalyticsHelper.Event(name, "buy empty item", product, amount);
                return;
            }
            
            OnPurchase(itemData, info);
        }
        catch
        {
            Logging.LogWarning("[WindowShop] OnPurchase dropped\nproduct: "+product+"\namount: "+amount+"\ninfo: "+info);
        }
    }
    /// <summary>
    /// Applies a resolved purchase: analytics, the PlayGames notice, the saved purchase record,
    /// coins and flags. It then saves and closes this window and the discount offer window.
    /// </summary>
    private void OnPurchase(ShopItemData itemData, string info)
    {
        try
        {
            Logging.LogWarning("[WindowShop] OnPurchase: "+itemData.iap+" "+info);
            
            AnalyticsHelper.Event(name, "buy", itemData.iap, (int)itemData.price);
            AnalyticsHelper.Event("Pack "+itemData.iap+" buy", "Level "+Singleton<SaveManager>.Instance.GetMaxLevelStr(), Singleton<SaveManager>.Instance.IAps(itemData.iap).ToString(), 0);
            AnalyticsHelper.Transaction("transaction id", itemData.price, "USD", itemData.name, itemData.iap);
            
            // PlayGames: Get resource OnPurchase
            Singleton<PlayGamesHelper>.Instance.OnPurchase(itemData);
            
            // The purchase is recorded with the store's info string, which is empty for editor
            // buys and for Take.
            Singleton<SaveManager>.Instance.AddPurchase(info, itemData.iap);
            Singleton<SaveManager>.Instance.AddCoins(itemData.coins);
            // The unlimited and ads-free flags are only ever set to true here. An item without a
            // flag leaves the earlier value unchanged.
            if(itemData.infCoins)
            {
                Singleton<SaveManager>.Instance.UnlimitedCoins = true;
            }
            if(itemData.infLives)
            {
                Singleton<SaveManager>.Instance.UnlimitedLives = true;
            }
            if(itemData.adsFree)
            {
                Singleton<SaveManager>.Instance.AdsFree = true;
            }
            
            Singleton<SoundEffectsHelper>.Instance.MakeSound(OnPurchaseSound);
            // Save
            Singleton<SaveManager>.Instance.Save();
            
            // hideWindow raises OnClose and stops the billing service. The discount window is
            // closed whenever an instance of it exists, not only when it is showing.
            hideWindow();
            if(null != LastWindowBehavior<WindowOfferDiscount>.Last()) LastWindowBehavior<WindowOfferDiscount>.Last().hideWindow();
        }
        catch
        {
            Logging.LogWarning("[WindowShop] OnPurchase dropped");
        }
    }
    #endregion
    #region hideWindow
    /// <summary>
    /// OnClose and the billing stop run inside the try, and base.hideWindow runs after it, so the
    /// window closes even if either of them throws.
    /// </summary>
    [Signal]
    public override void hideWindow()
    {
        try{
            callOnClose();
            SoomlaStore.StopIabServiceInBg();
        }
        catch{
            Logging.LogWarning("[WindowShop] hideWindow dropped");
        }
        
        base.hideWindow();
    }
    #endregion
    #region FreeCoins
    /// <summary>
    /// Logs the request to analytics and starts a video ad through AdsManager. Nothing is credited
    /// here.
    /// </summary>
    [Signal]
    private void FreeCoins()
    {
        AnalyticsHelper.Event(name, "free coins", string.Empty, 0);
        Singleton<AdsManager>.Instance.VideoAds();
    }
    #endregion
    
    #region GetParams
    /// <summary>
    /// Read-only views of the shared settings. Each returns its default until a GetShop call
    /// succeeds and overrides it.
    /// </summary>
    static public int LOGIN_BONUS { get{return login_bonus;} }
    static public int PRICE_RECHARGE { get{return price_recharge;} }
    static public int PRICE_SAVE { get{return price_save;} }
    static public int QUEST_PRICE_MAGIC_TOUCH { get{return quest_price_magic_touch;} }
    static public int QUEST_PRICE_EXTRA_TILES { get{return quest_price_extra_tiles;} }
    static public int QUEST_PRICE_XRAY { get{return quest_price_xray;} }
    static public int COUNT_MAGIC_TOUCH { get{return count_magic_touch;} }
    static public int PRICE_MAGIC_TOUCH { get{return price_magic_touch;} }
    static public int COUNT_EXTRA_TILES { get{return count_extra_tiles;} }
    static public int PRICE_EXTRA_TILES { get{return price_extra_tiles;} }
    static public int COUNT_XRAY { get{return count_xray;} }
    static public int PRICE_XRAY { get{return price_xray;} }
    static public int COUNT_UNDO_MOVE { get{return count_undo_move;} }
    static public int PRICE_UNDO_MOVE { get{return price_undo_move;} }
    static public int PRICE_SUPER_OFFER { get{return price_super_offer;} }
    static public int COUNT_SO_MAGIC_TOUCH { get{return count_so_magic_touch;} }
    static public int COUNT_SO_EXTRA_TILES { get{return count_so_extra_tiles;} }
    static public int COUNT_SO_XRAY { get{return count_so_xray;} }
    static public int PRICE_NEW_USER_OFFER { get{return price_new_user_offer;} }
    static public int COUNT_NUO_MAGIC { get{return count_nuo_magic;} }
    static public int COUNT_NUO_UNDO { get{return count_nuo_undo;} }
    static public int COUNT_NUO_XRAY { get{return count_nuo_xray;} }
    static public int SHOW_NUO_TIMES { get{return show_nuo_times;} }
    static public int SHOW_NUO_STAGE { get{return show_nuo_stage;} }
    static public int SHOW_NUO_LEVEL { get{return show_nuo_level;} }
    static public bool SHOW_NUO { get{return show_nuo;} }
    static public int ADS_ADCOL { get{return ads_adcol;} }
    static public int ADS_UNITY { get{return ads_unity;} }
    static public int ADS_VUNGLE { get{return ads_vungle;} }
    static public int ADS_WOOBI { get{return ads_woobi;} }
    static public bool SHOW_OFFER_DISCOUNT { get{return show_offer_discount;} }
    static public int SHOW_OFFER_DISCOUNT_TIMES { get{return show_offer_discount_times;} }
    static public int SHOW_OFFER_DISCOUNT_STAGE { get{return show_offer_discount_stage;} }
    static public int SHOW_OFFER_DISCOUNT_LEVEL { get{return show_offer_discount_level;} }
    static public string OFFER_DISCOUNT_PURCHASE_BASE_1 { get{return show_offer_discount_purchaseBase1;} }
    static public string OFFER_DISCOUNT_PURCHASE_1 { get{return show_offer_discount_purchase1;} }
    static public string OFFER_DISCOUNT_PURCHASE_BASE_2 { get{return show_offer_discount_purchaseBase2;} }
    static public string OFFER_DISCOUNT_PURCHASE_2 { get{return show_offer_discount_purchase2;} }
    static public int PRICE_KEY { get{return price_key;} }
    static public int COUNT_MOVES { get{return count_moves;} }
    static public int PRICE_MOVES { get{return price_moves;} }
    static public int PRICE_SPIN { get{return price_spin;} }
    static public string TUTORIAL_MT { get{return tutorial_mt;} }
    static public string TUTORIAL_XR { get{return tutorial_xr;} }
    static public string TUTORIAL_ET { get{return tutorial_et;} }
    static public bool ADS_ADMOB { get{return ads_admob;} }
    static public int ADMOB_AFTER_STAGE { get{return admob_after_stage;} }
    static public int ADMOB_AFTER_LEVEL { get{return admob_after_level;} }
    static public int ADMOB_SHOW_COUNTER { get{return admob_show_counter;} }
    static public int BANNERS_ADMOB { get{return banners_admob;} }
    static public int BANNERS_WOOBI { get{return banners_woobi;} }
    static public int RATEUS_AFTER_STAGE { get{return rateus_after_stage;} }
    static public int RATEUS_AFTER_LEVEL { get{return rateus_after_level;} }
    static public int VIDEO_PUSH { get{return video_push;} }
    
    /// <summary>
    /// Returns the shared list itself, not a copy, so a caller that changes it changes the rewards
    /// for every later user.
    /// </summary>
    static public List<WindowAdReward.AdReward> GetAdRewards() { return adRewards; }
    /// <summary>
    /// Clears first so that a later call, after a failed server parse, replaces the five entries
    /// instead of adding a second copy.
    /// </summary>
    private static void DefaultAdRewards()
    {
        adRewards.Clear();
        
        WindowAdReward.AdReward reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.COINS, 5, 25);
        adRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.COINS, 10, 25);
        adRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.LIFE, 1, 25);
        adRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.UNDO, 1, 25);
        adRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.XRAY, 1, 25);
        adRewards.Add(reward);
    }
    
    /// <summary>
    /// The first flag picks firstBaseReelRewards. Otherwise it returns baseReelRewards, again as
    /// the shared list itself.
    /// </summary>
    static public List<WindowAdReward.AdReward> GetBaseReelRewards(bool first)
    {
        if(first) return firstBaseReelRewards;
        return baseReelRewards;
    }
    /// <summary>
    /// Clears and adds the same eight entries each time, in a fixed order.
    /// </summary>
    private static void DefaultBaseReelRewards()
    {
        baseReelRewards.Clear();
        
        WindowAdReward.AdReward reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.LIFE, 1, 20);
        baseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.MAGIC, 1, 7);
        baseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.COINS, 15, 15);
        baseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.EXTRA, 1, 5);
        baseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.LIFE, 2, 15);
        baseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.UNDO, 2, 13);
        baseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.COINS, 10, 20);
        baseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.XRAY, 1, 5);
        baseReelRewards.Add(reward);
    }
    /// <summary>
    /// Has the same item types and second arguments as the base reel list, in the same order. The
    /// third argument is 0 for every entry except the second LIFE entry, which has 100.
    /// </summary>
    private static void DefaultFirstBaseReelRewards()
    {
        firstBaseReelRewards.Clear();
        
        WindowAdReward.AdReward reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.LIFE, 1, 0);
        firstBaseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.MAGIC, 1, 0);
        firstBaseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.COINS, 15, 0);
        firstBaseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.EXTRA, 1, 0);
        firstBaseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.LIFE, 2, 100);
        firstBaseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.UNDO, 2, 0);
        firstBaseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.COINS, 10, 0);
        firstBaseReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.XRAY, 1, 0);
        firstBaseReelRewards.Add(reward);
    }
    
    /// <summary>
    /// Returns the shared paid reel list, which GetShop may have replaced from server data.
    /// </summary>
    static public List<WindowAdReward.AdReward> GetPaidReelRewards() { return paidReelRewards; }
    /// <summary>
    /// Clears and refills the list with eight fixed entries, including two MAGIC and two XRAY
    /// entries that differ in their arguments.
    /// </summary>
    private static void DefaultPaidReelRewards()
    {
        paidReelRewards.Clear();
        
        WindowAdReward.AdReward reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.LIFE, 5, 18);
        paidReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.MAGIC, 2, 7);
        paidReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.XRAY, 8, 20);
        paidReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.EXTRA, 1, 10);
        paidReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.COINS, 75, 15);
        paidReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.MAGIC, 1, 5);
        paidReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.XRAY, 4, 5);
        paidReelRewards.Add(reward);
        reward = new WindowAdReward.AdReward(WindowAdReward.ITEM.UNDO, 8, 20);
        paidReelRewards.Add(reward);
    }
    #endregion
    
    // Window
    public override string TrackName()
    {
        // A fixed name that is the same for every instance and does not depend on any loaded
        // settings.
        return "Window shop";
    }
}
