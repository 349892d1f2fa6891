/*
 * Buys an avatar pack: the base form plus the pack id is posted to /api/shop/buyAvatarsPack, and
 * the reply is read into ResponceData. When success is 1, player data is refreshed, the skin-pack
 * model records the returned pack number as a string, and the callback gets that number.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class BuyAvatarsPackRequest : BaseServerRequest<BuyItemServerRequestArgs>
{
	public BuyAvatarsPackRequest(ServerAPIMng manager) : base (manager)
	{
	}

	public void RequestBuyAvatarsPack(string packDefId, Action<BuyItemServerRequestArgs> _callback=null)
	{
		WWWForm form = GetBaseForm ();
		form.AddField ("pack", packDefId);

		SendRequest ("/api/shop/buyAvatarsPack", form, _callback);
	}

	protected override void ParceServerAnswer(string jsonResponce)
	{
		Debug.Log("BuyAvatarsPackRequest: " + jsonResponce);
		ResponceData responce = JsonUtils.GetObjectFromJson<ResponceData> (jsonResponce);
		if (responce.success != 1)
		{
			CallCallback (new BuyItemServerRequestArgs ());
			return;
		}

		serverApiManager.ParsePlayerData (new JSONObject(jsonResponce));
		Singleton<PlayerModelManager>.Instance.skinPacksModel.UserBuyAvatarPack (responce.buyedAvatarsPack.ToString());
		CallCallback (new BuyItemServerRequestArgs (true, jsonResponce, responce.buyedAvatarsPack));
	}

	public class ResponceData
	{
		public int success;
		public int coins;
		/// <summary>
		/// The reply's pack field carries the bought pack as a number.
		/// </summary>
		[JsonProperty("pack")]
		public int buyedAvatarsPack;
	}

}
