/*
 * Shows one chest slot. Settup resets the widget through ToInitState, loads the chest's small
 * image asynchronously, and turns on the locker, the timer and one of four buttons according to
 * the chest's state. Every button opens ChestWindow for the same chest id. In the unlocking state,
 * Update counts the remaining seconds down each frame, and at zero the widget marks the chest
 * openable in the player's chest model.
 */
using UnityEngine;

public class ChestWidget : MonoBehaviour
{
	private const string _maskCanUnlockLabel = "Разблок {0}";
	[SerializeField] private UIButton _btnLocked;
	[SerializeField] private UIButton _btnCanUnlock;
	[SerializeField] private UIButton _btnUnlocking;
	[SerializeField] private UIButton _btnCanOpen;
	[SerializeField] private GameObject _divBackground;
	[SerializeField] private GameObject _divBackgroundHolder;
	[SerializeField] private GameObject _divLocker;
	[SerializeField] private GameObject _divTimer;
	[SerializeField] private GameObject _divLoading;
	[SerializeField] private UILabel _labelTimer;
	[SerializeField] private UILabel _labelLocked;
	[SerializeField] private UILabel _labelUnlock;
	[SerializeField] private UITexture _chestTexture;
	private double _chestTimer;
	private bool _chestTimerActive;
	private ChestModel _model;

	private void Awake()
	{
		_btnLocked.onClick.Add(new EventDelegate(OnButton));
		_btnCanUnlock.onClick.Add(new EventDelegate(OnButton));
		_btnUnlocking.onClick.Add(new EventDelegate(OnButton));
		_btnCanOpen.onClick.Add(new EventDelegate(OnButton));
	}

	/// <summary>
	/// Hides every state element and clears the model, the timer flag and the texture, so a reused
	/// widget shows nothing of its previous chest. OnButton reads _model, so Settup has to run
	/// after this before a click.
	/// </summary>
	public void ToInitState()
	{
		_chestTimerActive = false;
		_model = null;
		_divLoading.SetActive(false);
		_divBackground.SetActive(true);
		_divBackgroundHolder.SetActive(true);
		_divLocker.SetActive(false);
		_divTimer.SetActive(false);
		_btnLocked.gameObject.SetActive(false);
		_btnCanUnlock.gameObject.SetActive(false);
		_btnUnlocking.gameObject.SetActive(false);
		_btnCanOpen.gameObject.SetActive(false);
		_chestTexture.mainTexture = null;
	}

	public void Settup(ChestModel model_)
	{
		ToInitState();
		_model = model_;
		// The sprite arrives later through SettupChestTexture, while the holder background is
		// hidden right away.
		SpriteRemoteManager.SetupRemoteSprite(model_.image_small, SettupChestTexture);
		_divBackgroundHolder.SetActive(false);
		switch (model_.state)
		{
			case ChestState.locked:
				_divLocker.SetActive(true);
				_btnLocked.gameObject.SetActive(true);
				break;
			case ChestState.canUnlock:
				_btnCanUnlock.gameObject.SetActive(true);
				_labelUnlock.text = string.Format(_maskCanUnlockLabel, TimeUtils.StringifyTimeFromSeconds(model_.duration), true);
				break;
			case ChestState.unlocking:
				_divTimer.SetActive(true);
				_btnUnlocking.gameObject.SetActive(true);
				// Remaining seconds are the server unlock time minus the corrected current Unix
				// time. For example, unlockedTime "1000" at corrected time 940 gives a 60-second
				// countdown. A time already passed gives a negative value, which the first Update
				// clamps to zero.
				_chestTimer = double.Parse(model_.unlockedTime) - ServerAPIMng.Instance.GetCorrectedUnixTime();
				_chestTimerActive = true;
				break;
			case ChestState.canOpen:
				_btnCanOpen.gameObject.SetActive(true);
				break;
		}
	}

	private void SettupChestTexture(Sprite s, string url)
	{
		_chestTexture.mainTexture = s.texture;
		_chestTexture.fixedAspect = true;
	}

	private void OnButton()
	{
		UIManager.Instance.ShowWindow<ChestWindow>(new ChestWindowOpenArgs(_model.id));
	}

	private void Update()
	{
		if (_chestTimerActive)
		{
			_chestTimer -= Time.deltaTime;
			UpdateTimerLabel();
		}
	}

	private void UpdateTimerLabel()
	{
		// Clamping to zero and clearing the active flag means the canOpen update runs once per
		// countdown rather than every frame.
		if (_chestTimer <= 0)
		{
			_chestTimer = 0;
			_chestTimerActive = false;
			PlayerModelManager.Instance.chestsModel.UpdateChestStateManual(_model.id, ChestState.canOpen);
		}
		_labelTimer.text = TimeUtils.StringifyTime(TimeUtils.SecondsToMilliseconds(_chestTimer));
	}
}
