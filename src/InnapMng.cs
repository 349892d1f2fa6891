/*
 * Static hub for in-app purchases, built on the entries in AppConfigManager.Innaps. ProcessBuy
 * turns a SKU type into a product id and passes it to NativeManager.MakeInnap. The OnPurchase
 * methods take a product id and find its entry. They either call the listeners added through
 * AddOnSucceded and AddOnFailed, or store price, coins and benefit on that entry. The
 * GetInnapPrice overloads read the stored price back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SampleClassLibrary;

[AttributeUsage(AttributeTargets.Property)]
public class DisplayFieldAttribute : Attribute {
}

public class InnapMng : Singleton<InnapMng> {
	/// <summary>
	/// Set on the first OnPurchaseGettedInfo call, even for an unknown id, and never cleared here.
	/// </summary>
	public static bool InnapInfoGetted = false;

	public enum InnapSKUType { 
		coin_pack_200 = 0,
		coin_pack_1100 = 1,
		coin_pack_2500 = 2,
		coin_pack_7500 = 3,
		coin_pack_20000 = 4,
        coin_pack_99999 = 5,
        coin_pack_promo_1100 = 6,
        coin_pack_promo_2500 = 7,
		vip_forever = 8,

		tickets_4 = 9,
		tickets_22 = 10,
		tickets_120 = 11,

		chests_boss1 = 12,
		chests_boss2 = 13,

		chests_gold = 14,
		chests_metal = 15,
		chests_wood = 16,
	}

	/// <summary>
	/// _price stays empty and _coins stays 0 until the price and info callbacks fill them.
	/// </summary>
	public class InnapInfo {
		public InnapSKUType _type;
		public int _coins = 0;

		public string _benefit = string.Empty;
		public string _price = string.Empty;
		public string _discountId = string.Empty;
		public string _id = string.Empty;

		public InnapInfo(string id_, InnapSKUType t_) {
			_id = id_;
			_type = t_;
		}
	}

	/// <summary>
	/// These lists are shared by every caller. Adding the same action twice makes it run twice, and
	/// each Remove takes out one copy.
	/// </summary>
	static List<Action<string>> _onPurchaseSucceded = new List<Action<string>>();
	static List<Action<string>> _onPurchaseFailed = new List<Action<string>>();

	public static void AddOnSucceded(Action<string> c) { 
		_onPurchaseSucceded.Add(c);
	}

	public static void AddOnFailed(Action<string> c) { 
		_onPurchaseFailed.Add(c);
	}

	public static void RemoveOnSucceded(Action<string> c) { 
		_onPurchaseSucceded.Remove(c);
	}

	public static void RemoveOnFailed(Action<string> c) { 
		_onPurchaseFailed.Remove(c);
	}

	/// <summary>
	/// Uses the first entry with this type. If no entry matches, nothing is bought and no error is
	/// logged.
	/// </summary>
	public static void ProcessBuy(InnapSKUType t_) {
		for (int i = 0; i < Singleton<AppConfigManager>.Instance.Innaps.Count; ++i) {
			if (Singleton<AppConfigManager>.Instance.Innaps[i]._type == t_) {
				NativeManager.MakeInnap(Singleton<AppConfigManager>.Instance.Innaps[i]._id);
				return;
			}
		}
	}

	/// <summary>
	/// The server sync and the purchased flag run before the id lookup, so they happen even for an
	/// id not in the list. The listeners run only for a known id, and the return makes them fire
	/// once even if the id appears twice.
	/// </summary>
	public static void OnPurchaseSucceded(string id_) { 

		HandleLoginInfo();

		PlayerProfile.SetHasAnyItemPurchased();

		for (int i = 0; i < Singleton<AppConfigManager>.Instance.Innaps.Count; ++i) {
			if (Singleton<AppConfigManager>.Instance.Innaps[i]._id.Equals(id_)) {
				for (int j = 0; j < _onPurchaseSucceded.Count; ++j) { 
					_onPurchaseSucceded[j].Invoke(id_);
				}
				return;
			}
		}
	} 

	/// <summary>
	/// Failure listeners run only when the id is in the list, and only once.
	/// </summary>
	public static void OnPurchaseFailed(string id_) { 
		for (int i = 0; i < Singleton<AppConfigManager>.Instance.Innaps.Count; ++i) {
			if (Singleton<AppConfigManager>.Instance.Innaps[i]._id.Equals(id_)) {
				for (int j = 0; j < _onPurchaseFailed.Count; ++j) { 
					_onPurchaseFailed[j].Invoke(id_);
				}
				return;
			}
		}
	}

	/// <summary>
	/// For example, "75,00 ₽" becomes "75,00 руб." and then "75 руб.". Unlike the purchase
	/// callbacks, this loop does not stop at the first match, so it updates every entry with this
	/// id.
	/// </summary>
	public static void OnPurchaseGettedPrice(string id_, string price_) { 
		price_ = price_.Replace("₽", "руб.");
		price_ = price_.Replace(",00", string.Empty);
		price_ = price_.Replace(".00", string.Empty);

		for (int i = 0; i < Singleton<AppConfigManager>.Instance.Innaps.Count; ++i) {
			if (Singleton<AppConfigManager>.Instance.Innaps[i]._id.Equals(id_)) {
				Singleton<AppConfigManager>.Instance.Innaps[i]._price = price_;
			}
		}
	} 

	/// <summary>
	/// If discountId_ is omitted, the default "" overwrites any discount id stored earlier.
	/// </summary>
	public static void OnPurchaseGettedInfo(string id_, int coins_, string benefit_, string discountId_ = "") { 
		InnapInfoGetted = true;

		for (int i = 0; i < Singleton<AppConfigManager>.Instance.Innaps.Count; ++i) {
			if (Singleton<AppConfigManager>.Instance.Innaps[i]._id.Equals(id_)) {
				Singleton<AppConfigManager>.Instance.Innaps[i]._coins = coins_;
				Singleton<AppConfigManager>.Instance.Innaps[i]._benefit = benefit_;
				Singleton<AppConfigManager>.Instance.Innaps[i]._discountId = discountId_;
			}
		}
	} 

	/// <summary>
	/// Returns the first match. It gives an empty string both for an unknown id and for a known one
	/// whose price has not arrived yet.
	/// </summary>
	public static string GetInnapPrice(string id_) { 
		for (int i = 0; i < Singleton<AppConfigManager>.Instance.Innaps.Count; ++i) {
			if (Singleton<AppConfigManager>.Instance.Innaps[i]._id.Equals(id_)) {
				return Singleton<AppConfigManager>.Instance.Innaps[i]._price;
			}
		}

		return string.Empty;
	} 

	public static string GetInnapPrice(InnapSKUType id_) { 
		for (int i = 0; i < Singleton<AppConfigManager>.Instance.Innaps.Count; ++i) {
			if (Singleton<AppConfigManager>.Instance.Innaps[i]._type.Equals(id_)) {
				return Singleton<AppConfigManager>.Instance.Innaps[i]._price;
			}
		}

		return string.Empty;
	} 

	static void HandleLoginInfo() { 
		Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(null);
	}
}
