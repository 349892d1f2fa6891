/*
 * Shows the reward stored in the friend-request prize model as pooled items in a grid. On each
 * show, items from the previous show are recycled first. Then one item is spawned for each booster
 * entry, or, if there are no boosters, a single coin item, or else a single diamond item. Each
 * item's count is set at once, and its icon arrives later through a texture callback. The close
 * and inventory buttons are subscribed on show and unsubscribed on hide.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SocialRequestPrizeWindow : BaseWindow {
    #region Constants
    #endregion

    #region Types and enums
    #endregion

    #region Variables
    [SerializeField]
    private GameObject _itemPrefab;
    [SerializeField]
    private UIGrid _itemGrid;
    [SerializeField]
    private UIButton _buttonClose;
    [SerializeField]
    private UIButton _buttonInventory;

    private List <SocialRequestPrizeWindowItem> _prizes = new List <SocialRequestPrizeWindowItem>();
    #endregion

    #region Properties
    #endregion

    #region Unity lifecycle
    #endregion

    #region Public methods
    #endregion

    #region Private methods
    protected override void OnShow ( BaseWindowOpenArgs args ) {
        
        SubscribeToEvent(_buttonClose, _buttonClose.onClick, OnButtonClose);
        SubscribeToEvent(_buttonInventory, _buttonInventory.onClick, OnButtonInventory);

        for ( int i = 0; i < _prizes.Count; i++ ) {
            // Items are returned to the pool before the list is cleared, so repeated shows do not
            // stack old prizes in the grid.
            _prizes[ i ].gameObject.Recycle();
        }
        _prizes.Clear();
        ConfigureWindow();
    }
    protected override void OnHide () {
        UnSubscribeToEvent(_buttonClose, _buttonClose.onClick, OnButtonClose);
        UnSubscribeToEvent(_buttonInventory, _buttonInventory.onClick, OnButtonInventory);
    }

	private void OnButtonClose() {
		UIManager.Instance.HideWindow<SocialRequestPrizeWindow>(false);
	}
    private void OnButtonInventory() {
        UIManager.Instance.ShowWindowWithCloseWindow<InventoryWindow, SocialRequestPrizeWindow>();
    }
    private void ConfigureWindow() {
        SocialFriendRequestPrizeModel model = PlayerModelManager.Instance.friendRequestPrizeModel;
        // Boosters take priority: coins are shown only when there are no boosters, and diamonds
        // only when there are also no coins.
        if ( model.reward.boosters != null && model.reward.boosters.Count > 0 ) {
            for ( int i = 0; i < model.reward.boosters.Count; i++ ) {
                // Count and id are taken from the same position in Values and Keys, which pairs
                // them as one booster entry.
                int cnt = model.reward.boosters.Values.ElementAt ( i );
                string id = model.reward.boosters.Keys.ElementAt ( i );

                // The item is spawned with its count before the texture request, and SetupTexture
                // fills its icon whenever the texture arrives.
                ResourcesManager.Instance.GetBoosterTexture ( long.Parse( id ), CreateNewPrize ( cnt ).SetupTexture );
            }
        } else if ( model.reward.resources.coins > 0 ) {
            ResourcesManager.Instance.GetResourseTexture ( "coins", CreateNewPrize (model.reward.resources.coins ).SetupTexture );
        } else if ( model.reward.resources.diamonds > 0 ) {
            ResourcesManager.Instance.GetResourseTexture ( "diamonds", CreateNewPrize ( model.reward.resources.diamonds ).SetupTexture );
        }

        _itemGrid.enabled = true;
    }

    /// <summary>
    /// Spawns from the pool, resets scale and content, sets the count and records the item so the
    /// next OnShow can recycle it.
    /// </summary>
    private SocialRequestPrizeWindowItem CreateNewPrize ( int count ) {
        GameObject item = _itemPrefab.Spawn( _itemGrid.transform );
        item.transform.localScale = new Vector3 ( 1f, 1f, 1f );
        SocialRequestPrizeWindowItem itemComponent = item.GetComponent<SocialRequestPrizeWindowItem> ();
        itemComponent.Reset ();
        itemComponent.SetupCount (count);
        _prizes.Add ( itemComponent );
        return itemComponent;
    }
    #endregion
}
