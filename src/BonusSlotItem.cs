/*
 * A touchable inventory slot that shows a booster's remote image and count, empties itself on
 * Reset, and sends its slot index to the server when clicked.
 */
using UnityEngine;

public class BonusSlotItem : TouchableUI
{
		private byte slotIndex;
		public UILabel _textCount;
		public UITexture _imageBonus;
		private UIButton _buttonMain;
		private long _currentBonus;

		void Start ()
		{
				_imageBonus.mainTexture = null;
				_buttonMain = GetComponent <UIButton> ();
				// Reset runs after _buttonMain is fetched, because Hide uses it.
				Reset ();

		}

		private void Show ()
		{
				_buttonMain.SetInteractabale (true);
		}

		private void Hide ()
		{
				_imageBonus.mainTexture = null;
				_buttonMain.SetInteractabale (false);
				_textCount.text = string.Empty;
		}

		public void Setup (ServerSyncManager.BattleInventorySetupItem slotItem)
		{
				Show ();
				slotIndex = slotItem.slotIndex;
				// The image is fetched only when the booster id changes; Reset sets _currentBonus
				// to 0, so the next Setup with a nonzero id fetches it again.
				if (_currentBonus != slotItem.boosterId) {
						_currentBonus = slotItem.boosterId;
						SpriteRemoteManager.SetupRemoteSprite (BonusConfigMng.GetBonusConfig (slotItem.boosterId).imageUrl, (sprite, url) => {
								_imageBonus.mainTexture = sprite.texture;
						});
				}
				_textCount.text = string.Format ("#{0}", slotItem.amount.ToString ());
		}

		public void Reset ()
		{
				Hide ();
				_currentBonus = 0;
		}

		public void OnButtonClick ()
		{
        // Sends the index from the most recent Setup, or the default 0 before any Setup.
        Singleton<ServerSyncManager>.Instance.SendUseSlot (slotIndex);
		}

}
