/*
 * Supplies Soomla's store with its asset list and listens to Soomla store events. As IStoreAssets
 * it reports three virtual currencies, no goods or categories, and currency packs taken from
 * WindowShop. Start subscribes the handlers once, guarded by the initialized flag, and OnDestroy
 * removes the same set. Balance changes and store initialization are forwarded to StoreHelperInfo.
 */
using Soomla.Store;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static hooks that StoreHelper calls when a currency or good balance changes and when the Soomla
/// store reports it is initialized.
/// </summary>
public static class StoreHelperInfo
{
	public static void UpdateBalances()
	{
		
	}
	
	public static void Init()
	{
		
	}
}

public class StoreHelper : Singleton<StoreHelper>, IStoreAssets
{
	/// <summary>
	/// Item IDs passed to the currency definitions below; each currency is identified in the store
	/// by its ID, so these strings must stay stable.
	/// </summary>
	public const string COINS_CURRENCY_ITEM_ID = "coins";
	
	public const string INF_COINS_ITEM_ID = "inf_coins";
	
	public const string INF_LIVES_ITEM_ID = "int_lives";

    /// <summary>
    /// Shared static definitions created once with the class; GetCurrencies hands out these same
    /// instances on every call.
    /// </summary>
    public static VirtualCurrency COINS_CURRENCY = new VirtualCurrency(
        "Coins",                                                        // name
        "",                                                             // description
        COINS_CURRENCY_ITEM_ID                                          // item id
    );
    
    public static VirtualCurrency INF_COINS_CURRENCY = new VirtualCurrency(
        "Endless coins",                                                // name
        "",                                                             // description
        INF_COINS_ITEM_ID                                               // item id
    );
    
    public static VirtualCurrency INF_LIVES_CURRENCY = new VirtualCurrency(
        "Endless lives",                                                // name
        "",                                                             // description
        INF_LIVES_ITEM_ID                                               // item id
    );
    
	/// <summary>
	/// Guards AddEvents so the handlers are subscribed at most once per instance; a double
	/// subscription would run each handler twice per event.
	/// </summary>
	protected bool initialized = false;
	
	/// <summary>
	/// The protected constructor prevents outside code from creating instances with new.
	/// </summary>
	protected StoreHelper()
	{
	}
	
	public void Prepare()
	{
	}

	void Start()
	{
		try
		{
			if(initialized)
			{
				return;
			}
			
			initialized = true;
			
			AddEvents();
		}
		catch
		{
			Logging.LogWarning("[StoreHelper] Start dropped");
		}
	}
	
	/// <summary>
	/// If unsubscribing throws, the warning is logged and the method returns before base.OnDestroy
	/// runs.
	/// </summary>
	public override void OnDestroy()
	{
		try
		{
			RemoveEvents();
		}
		catch
		{
			Logging.LogWarning("[StoreHelper] RemoveEvents dropped");
			
			return;
		}

		base.OnDestroy();
	}
	
	/// <summary>
	/// Each subscription here has a matching removal in RemoveEvents. Adding an event to one list
	/// needs the same entry in the other, or the handler stays attached to the static StoreEvents
	/// after this object is destroyed.
	/// </summary>
	private void AddEvents()
	{		
		// Market Purchase
        StoreEvents.OnMarketPurchase += onMarketPurchase;
        // Market Refund
        StoreEvents.OnMarketRefund += onMarketRefund;
        // Item Purchased
        StoreEvents.OnItemPurchased += onItemPurchased;
        // Goods Events
        StoreEvents.OnGoodEquipped += onGoodEquipped;
        StoreEvents.OnGoodUnEquipped += onGoodUnequipped;
        // Upgraded, upgrades may reference a first upgrade (for all upgrade)
        StoreEvents.OnGoodUpgrade += onGoodUpgrade;
        // Billing supported
        StoreEvents.OnBillingSupported += onBillingSupported;
        // Billing not supported
        StoreEvents.OnBillingNotSupported += onBillingNotSupported;
        // Market purchase started
        StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
        // item purchase started
        StoreEvents.OnItemPurchaseStarted += onItemPurchaseStarted;
        // Unexpected error in store
        StoreEvents.OnUnexpectedErrorInStore += onUnexpectedErrorInStore;
        // Currency balance changed
        StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
        // Goods balance changed
        StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
        // Market purchase cancelled
        StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
        // Transactions restoring
        StoreEvents.OnRestoreTransactionsStarted += onRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;

        ///SoomlaStore is loaded and ready
        StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;

		StoreEvents.OnIabServiceStarted += onIabServiceStarted;
		StoreEvents.OnIabServiceStopped += onIabServiceStopped;
	}
    
	/// <summary>
	/// Removes each of the handlers that AddEvents attaches, one for one.
	/// </summary>
	private void RemoveEvents()
    {
		// Market Purchase
        StoreEvents.OnMarketPurchase -= onMarketPurchase;
        // Market Refund
        StoreEvents.OnMarketRefund -= onMarketRefund;
        // Item Purchased
        StoreEvents.OnItemPurchased -= onItemPurchased;
        // Goods Events
        StoreEvents.OnGoodEquipped -= onGoodEquipped;
        StoreEvents.OnGoodUnEquipped -= onGoodUnequipped;
        // Upgraded, upgrades may reference a first upgrade (for all upgrade)
        StoreEvents.OnGoodUpgrade -= onGoodUpgrade;
        // Billing supported
        StoreEvents.OnBillingSupported -= onBillingSupported;
        // Billing not supported
        StoreEvents.OnBillingNotSupported -= onBillingNotSupported;
        // Market purchase started
        StoreEvents.OnMarketPurchaseStarted -= onMarketPurchaseStarted;
        // item purchase started
        StoreEvents.OnItemPurchaseStarted -= onItemPurchaseStarted;
        // Unexpected error in store
        StoreEvents.OnUnexpectedErrorInStore -= onUnexpectedErrorInStore;
        // Currency balance changed
        StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
        // Goods balance changed
        StoreEvents.OnGoodBalanceChanged -= onGoodBalanceChanged;
        // Market purchase cancelled
        StoreEvents.OnMarketPurchaseCancelled -= onMarketPurchaseCancelled;
        // Transactions restoring
        StoreEvents.OnRestoreTransactionsStarted -= onRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished -= onRestoreTransactionsFinished;
        // SoomlaStore is loaded and ready
        StoreEvents.OnSoomlaStoreInitialized -= onSoomlaStoreInitialized;

		StoreEvents.OnIabServiceStarted -= onIabServiceStarted;
		StoreEvents.OnIabServiceStopped -= onIabServiceStopped;
    }
	
	/// <summary>
	/// The reported asset version is fixed at 0.
	/// </summary>
	public int GetVersion()
    {
        return 0;
    }
	
	/// <summary>
	/// Builds a new array on each call holding the three shared currency objects, in the order
	/// coins, endless coins, endless lives.
	/// </summary>
	public VirtualCurrency[] GetCurrencies()
    {
        return new VirtualCurrency[]{COINS_CURRENCY, INF_COINS_CURRENCY, INF_LIVES_CURRENCY};
    }
	
	/// <summary>
	/// No virtual goods or categories are declared, so Soomla receives empty arrays rather than
	/// null.
	/// </summary>
	public VirtualGood[] GetGoods()
    {
        return new VirtualGood[]{};
    }
	
	/// <summary>
	/// Currency packs are defined by WindowShop, so pack contents are changed there rather than
	/// here.
	/// </summary>
	public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return WindowShop.GetCurrencyPacks();
    }
 
    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[]{};
    }
	
	// purchasableVirtualItem, purchaseToken, payload and order id
    public void onMarketPurchase(PurchasableVirtualItem pvi, string purchaseToken, Dictionary<string, string> payload_orderId)
    {
    }
	
	// purchasableVirtualItem
    public void onMarketRefund(PurchasableVirtualItem pvi)
    {
    }
	
	// purchasableVirtualItem, payload
    public void onItemPurchased(PurchasableVirtualItem pvi, string payload)
    {
    }
	
	// good
    public void onGoodEquipped(EquippableVG good)
    {
    }
	
	// good
    public void onGoodUnequipped(EquippableVG good)
    {
    }
	
	// good, currentUpgrade
    public void onGoodUpgrade(VirtualGood good, UpgradeVG currentUpgrade)
    {
    }
	
    public void onBillingSupported()
    {
    }
	
    public void onBillingNotSupported()
    {
    }
	
	// purchasableVirtualItem
    public void onMarketPurchaseStarted(PurchasableVirtualItem pvi)
    {
    }
	
	// purchasableVirtualItem
    public void onItemPurchaseStarted(PurchasableVirtualItem pvi)
    {
    }
	
	// purchasableVirtualItem
    public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
    }
	
	// message
    public void onUnexpectedErrorInStore(string message)
    {
    }
	
	// virtualCurrency, balance, amountAdded
    public void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)
    {
		// Both balance callbacks ignore their arguments and only call
		// StoreHelperInfo.UpdateBalances, so any currency or good change leads to the same call.
		StoreHelperInfo.UpdateBalances();
    }
	
	// virtualGood, balance, amountAdded
    public void onGoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
    {
		StoreHelperInfo.UpdateBalances();
    }
	
    public void onRestoreTransactionsStarted()
    {
    }
	
	// success
    public void onRestoreTransactionsFinished(bool success)
    {
    }
		
    public void onSoomlaStoreInitialized()
    {
		// Runs when Soomla reports the store loaded and ready, and hands off to
		// StoreHelperInfo.Init.
		StoreHelperInfo.Init();
    }
	
    public void onIabServiceStarted()
    {
    }
	
    public void onIabServiceStopped()
    {
    }
}
