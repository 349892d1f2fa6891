/*
 * Builds a scrolling list of hat items each time the tab is shown and recycles them when it is
 * hidden. Hats come from the definitions, sorted by key. A hat is listed unless it is sold out and
 * the player does not own it. An item's gear button calls OnHatGeared, which locks the roulette
 * button and sends an equip request. The reply unlocks the button, records the worn hat on success
 * and refreshes every item's state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HatInventoryWindowTab : BaseWindowTab
{
	#region Variables common

	[SerializeField]
	GameObject _scrollItemPrefab;
	[SerializeField]
	UIGrid _scrollContent;
	[SerializeField]
	UIScrollView scrollView;
	
	[SerializeField]
	List<HatWindowItem> _scrollItems = new List<HatWindowItem>();
	
	#endregion

	#region Variables  private

	/// <summary>
	/// Set while an equip request is pending, so OnButtonOpenRulette does nothing until OnEquipHat
	/// runs.
	/// </summary>
	private bool _btnLocked;

	#endregion

	#region Methods

	protected override void Awake()
	{
		
	}
	
	//--------------------------------------
	
	protected override void OnShowTab()
	{
		_btnLocked = false;
		
		SetupScroll();
	}
	
	//--------------------------------------
	
	protected override void OnHideTab()
	{
		// Items are recycled and the list is cleared so that the next OnShowTab spawns a fresh set
		// and does not add duplicates.
		foreach (var item in _scrollItems)
		{
			item.Recycle();
		}
		_scrollItems.Clear();
	}
	
	//--------------------------------------
	
	void SetupScroll()
	{
		var count = 0;
		
		List<string> list = new List<string>();
		foreach (var v in Singleton<DefinitionsManager>.Instance.hatsDefinitions.hats)
		{
			list.Add(v.Key);
			if(!v.Value.soldOut || Singleton<PlayerModelManager>.Instance.hatsModel.hats.ContainsKey(v.Key))
				count++;
		}
		
		// Sorting gives a fixed alphabetical order by key, so item order does not depend on the
		// order in which the hats collection is enumerated.
		list.Sort();
		
		for (int i = 0; i < list.Count; ++i)
		{
			if(!Singleton<DefinitionsManager>.Instance.hatsDefinitions.hats[list[i]].soldOut
			   ||  Singleton<PlayerModelManager>.Instance.hatsModel.hats.ContainsKey(list[i]))
			{
					var go = _scrollItemPrefab.Spawn(_scrollContent.transform);
					// A pooled object can come back with another scale after reparenting, so its
					// scale is reset to 1.
					go.transform.localScale = new Vector3(1,1,1);

					var hatItem = go.GetComponent<HatWindowItem>();

					hatItem.Setup(Singleton<DefinitionsManager>.Instance.hatsDefinitions.hats[list[i]], this);

					_scrollItems.Add(hatItem);
			}
		}

		_scrollContent.enabled = true;
		scrollView.ResetPosition();
		
		// Items only get their gear, locked or geared state here, after every Setup call has run.
		UpdateScroll();
	}

	public void OnButtonOpenRulette()
	{
		if(_btnLocked)
			return;
		
		Singleton<UIManager>.Instance.ShowWindowWithCloseWindow<RouletteWindow, InventoryWindow>();
	}
	
	//--------------------------------------
	
	void UpdateScroll()
	{
		for (int i = 0; i < _scrollItems.Count; ++i)
		{
			_scrollItems[i].UpdateState();
		}
	}
	
	public void OnHatGeared(string hat) {
		_btnLocked = true;
		
		Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>();
		Singleton<ServerAPIMng>.Instance.equipHatRequest.EquipHat(hat, OnEquipHat);
	}

	//--------------------------------------
	
	void OnEquipHat(EquipHatServerRequestArgs args)
	{
		// The lock and the loading popup are cleared whether or not the request succeeded, and
		// UpdateScroll runs in both cases.
		_btnLocked = false;
		
		Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();

		if (args.isSuccess)
		{
			Singleton<PlayerModelManager>.Instance.hatsModel.UserWearedHat(args.hatId);
		}

		UpdateScroll ();
	}

	#endregion
}
