// Stand-in for Soomla Store (unity3d-store): local balances; a market purchase answers unpaid unless a test approved it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store {
	public interface IStoreAssets {
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem {
		public string ID { get; protected set; }
		public string ItemId { get { return ID; } }
	}

	public class VirtualCurrency : VirtualItem {
		public VirtualCurrency(string name, string description, string itemId) { ID = itemId; }
	}

	public abstract class PurchaseType {}

	public class PurchaseWithMarket : PurchaseType {
		/// <summary>
		/// In this stub, the product id and price are dropped; Soomla's PurchaseWithMarket keeps
		/// them as its market item.
		/// </summary>
		public PurchaseWithMarket(string productId, double price) {}
	}

	public abstract class PurchasableVirtualItem : VirtualItem {
		public PurchaseType PurchaseType { get; protected set; }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem {
		public readonly int CurrencyAmount;
		public readonly string CurrencyItemId;
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType) {
			ID = itemId; CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; PurchaseType = purchaseType;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem {}
	public class EquippableVG : VirtualGood {}
	public class UpgradeVG : VirtualGood {}
	public class VirtualCategory {}

	public static class StoreEvents {
		public static Action OnBillingNotSupported, OnBillingSupported, OnIabServiceStarted, OnIabServiceStopped, OnRestoreTransactionsStarted, OnSoomlaStoreInitialized;
		public static Action<bool> OnRestoreTransactionsFinished;
		public static Action<EquippableVG> OnGoodEquipped, OnGoodUnEquipped;
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static Action<PurchasableVirtualItem, string> OnItemPurchased;
		public static Action<PurchasableVirtualItem> OnItemPurchaseStarted, OnMarketPurchaseCancelled, OnMarketPurchaseStarted, OnMarketRefund;
		public static Action<string> OnUnexpectedErrorInStore;
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged;
		public static Action<VirtualGood, UpgradeVG> OnGoodUpgrade;
	}

	public static class SoomlaStore {
		internal static readonly Dictionary<string, VirtualItem> Items = new Dictionary<string, VirtualItem>();
		internal static bool approved;
		static int orders;

		public static bool Initialize(IStoreAssets storeAssets) {
			Items.Clear();
			foreach (VirtualItem i in storeAssets.GetCurrencies()) Items[i.ID] = i;
			foreach (VirtualItem i in storeAssets.GetGoods()) Items[i.ID] = i;
			foreach (VirtualItem i in storeAssets.GetCurrencyPacks()) Items[i.ID] = i;
			Debug.Log("[Soomla] initialized with " + Items.Count + " items");
			StoreEvents.OnSoomlaStoreInitialized?.Invoke();
			return true;
		}

		// Test-only: the next market purchase is paid.
		public static void ApproveNextPurchase() { approved = true; }

		public static void StartIabServiceInBg() { Debug.Log("[Soomla] IAB service started"); StoreEvents.OnIabServiceStarted?.Invoke(); }

		public static void StopIabServiceInBg() { Debug.Log("[Soomla] IAB service stopped"); StoreEvents.OnIabServiceStopped?.Invoke(); }

		/// <summary>
		/// In this stub, the restore finishes at once with success and restores nothing, whereas
		/// Soomla asks the platform's billing service for past purchases.
		/// </summary>
		public static void RestoreTransactions() {
			StoreEvents.OnRestoreTransactionsStarted?.Invoke();
			Debug.Log("[Soomla] restore: no purchases to restore");
			StoreEvents.OnRestoreTransactionsFinished?.Invoke(true);
		}

		internal static string NewOrder() { return "local-order-" + (++orders); }
	}

	public static class StoreInventory {
		/// <summary>
		/// Balances live only in this in-memory dictionary, so they are lost when the process ends;
		/// Soomla keeps them in its own device storage.
		/// </summary>
		static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId) {
			int b;
			return balances.TryGetValue(itemId, out b) ? b : 0;
		}

		public static void TakeItem(string itemId, int amount) { Change(itemId, -amount); }

		public static void BuyItem(string itemId) {
			VirtualItem item;
			PurchasableVirtualItem pvi = SoomlaStore.Items.TryGetValue(itemId, out item) ? item as PurchasableVirtualItem : null;
			if (pvi == null || !(pvi.PurchaseType is PurchaseWithMarket)) {
				Debug.LogWarning("[Soomla] BuyItem: no market item " + itemId);
				StoreEvents.OnUnexpectedErrorInStore?.Invoke("no market item " + itemId);
				return;
			}
			StoreEvents.OnMarketPurchaseStarted?.Invoke(pvi);
			if (!SoomlaStore.approved) {
				Debug.Log("[Soomla] purchase of " + itemId + " not paid: cancelled");
				StoreEvents.OnMarketPurchaseCancelled?.Invoke(pvi);
				return;
			}
			SoomlaStore.approved = false;
			string order = SoomlaStore.NewOrder();
			Debug.Log("[Soomla] purchase of " + itemId + " paid: " + order);
			StoreEvents.OnMarketPurchase?.Invoke(pvi, order, new Dictionary<string, string> { { "orderId", order } });
			VirtualCurrencyPack pack = pvi as VirtualCurrencyPack;
			if (pack != null) Change(pack.CurrencyItemId, pack.CurrencyAmount);
			StoreEvents.OnItemPurchased?.Invoke(pvi, "");
		}

		static void Change(string itemId, int amount) {
			int balance = Math.Max(0, GetItemBalance(itemId) + amount);
			balances[itemId] = balance;
			Debug.Log("[Soomla] balance of " + itemId + " = " + balance);
			VirtualItem item;
			if (SoomlaStore.Items.TryGetValue(itemId, out item) && item is VirtualCurrency) StoreEvents.OnCurrencyBalanceChanged?.Invoke((VirtualCurrency)item, balance, amount);
		}
	}
}
