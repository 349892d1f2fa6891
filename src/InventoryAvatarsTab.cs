/*
 * Lays out avatar pack widgets in a horizontal row the first time the tab is shown; after that,
 * showing the tab only refreshes their state. The "vip" and "open" packs come first and the rest
 * follow, sorted by key. Avatar images load one pack at a time: each pack's completion callback
 * advances curLoadedAvatarPack and starts the next pack.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryAvatarsTab : BaseWindowTab
{
	public GameObject scrollItemPrefab;
	public UIScrollView scrollContent;

	[SerializeField] int widthBetweenItems;
	[SerializeField] int itemBasewidth;
	[SerializeField] int itemWidth;

	public List<AvatarPackWidget> scrollItems = new List<AvatarPackWidget>();

	protected override void Awake()
	{
		
	}
	
	//--------------------------------------
	
	protected override void OnShowTab()
	{
		if(scrollItems.Count == 0)
			SetupScroll();
		else
			foreach(var v in scrollItems)
				v.UpdateState();
	}

	//--------------------------------------
	
	protected override void OnHideTab()
	{
	}

	//--------------------------------------
	
	void SetupScroll()
	{
		List<string> list = new List<string>();

		foreach (var v in Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatarsPacks)
		{
			list.Add (v.Key);
		}
			
		// Both keys are taken out and then put at the front of list2 so that they come before the
		// sorted keys. list2 indexes avatarsPacks, so both keys must exist there.
		list.Remove("vip");
		list.Remove ("open");

		list.Sort ();

		List<string> list2 = new List<string> ();
		list2.Add ("vip");
		list2.Add ("open");
		list2.AddRange (list);

		int prevX = 0;
		int prevItemsWidth = 0;

		for (int i = 0; i < list2.Count; i++) {
			var itemPack = scrollItemPrefab.Spawn(scrollContent.transform);
			itemPack.transform.localScale = Vector3.one;
			
			var packDef = Singleton<DefinitionsManager>.Instance.avatarsDefinition.avatarsPacks[list2[i]];
			
			// Width grows by itemWidth for each started group of four avatars. With 9 avatars,
			// CeilToInt(9/4f) is 3, so width is itemBasewidth + 3 * itemWidth.
			int width = this.itemBasewidth + this.itemWidth * Mathf.CeilToInt(packDef.avatarsInPack.Count / 4f);
			
			// x is the item's centre. Example: a first item 100 wide gets x = 0 + 0 + 50 = 50, and
			// prevX becomes 60 with a gap of 10. A next item 60 wide gets x = 60 + 50 + 30 = 140,
			// so its left edge at 110 sits 10 past the first item's right edge at 100.
			int x = prevX + Mathf.CeilToInt(prevItemsWidth / 2f) + Mathf.CeilToInt(width / 2f);
			
			itemPack.transform.localPosition = new Vector3(x, 0, 0);
			
			prevItemsWidth = width;
			prevX = x + this.widthBetweenItems;
			
			var avatarIcon = itemPack.GetComponent<AvatarPackWidget>();
			avatarIcon.Setup(list2[i], width);
			
			scrollItems.Add(avatarIcon);
		}

		scrollContent.RestrictWithinBounds(true);

		curLoadedAvatarPack = 0;
		LoadAvatarsImages ();
	}
	
	int curLoadedAvatarPack = 0;

	void LoadAvatarsImages() {
		scrollItems[curLoadedAvatarPack].curLoadAvatarId = 0;
		scrollItems[curLoadedAvatarPack].LoadPackAvatars (OnIconsInPackLoaded);
	}

	private void OnIconsInPackLoaded() {
		++curLoadedAvatarPack;
		if (curLoadedAvatarPack < scrollItems.Count) {
			LoadAvatarsImages ();
		}
	}
}
