/*
 * Shows or hides the in-round control panel through an Animator. Every tenth frame it enables the
 * eject and split buttons based on the player's own microbes. Eject needs a microbe whose rounded
 * mass reaches 32; split needs 36 and fewer than 16 own microbes. The results are also kept in
 * static flags, and animation events arrive through OnStartHide and OnStartShow, which forward
 * them to TalkButtonController.
 */
using UnityEngine;

public class RoundControls : Singleton <RoundControls>
{

		const int _minMassEject = 32;
		const int _minMassDevide = 36;
		const int _maxBals = 16;

		public UIButton _btnEject;
		public UIButton _btnSplit;
		public GameObject _joystick;
    public Animator _animator;
    public static bool CanEject = false;
    public static bool CanDevide = false;

    private bool _hided;
    private int _updateCounter = 0;

    int _windowShowInstant = Animator.StringToHash("ShowControlsInstant");
    int _windowShow = Animator.StringToHash("ShowControls");
    int _windowHide = Animator.StringToHash("HideControls");

    public void Start ()
		{
        _hided = true;
        // Normalized time 1.0 jumps to the end of the hide clip, so the panel starts hidden.
        _animator.Play(_windowHide, 0, 1.0f);
        TalkButtonController.Instance.ToInitState();
    }

    public void HandleHide()
    {
        // _hided turns repeated hide or show calls into no-ops.
        if (_hided) { return; }
        HandleControls(false);
        _hided = true;
        _animator.Play(_windowHide, 0, 0.0001f);
    }

    public void HandleShow(bool instant)
    {
        if (!_hided) { return; }
        HandleControls(true);
        _hided = false;
        if (!instant)
        {
            _animator.Play(_windowShow, 0, 0.0001f);
        }
        else
        {
            _animator.Play(_windowShowInstant, 0, 0.0001f);
        }
    }

    public void OnStartHide()
    {
        TalkButtonController.Instance.HideWindow();
    }

    public void OnStartShow()
    {
        TalkButtonController.Instance.ShowWindow();
    }

		/// <summary>
		/// The joystick object follows PlayerProfile.UseJoystick on both show and hide.
		/// </summary>
		private void HandleControls (bool show)
		{
				bool joystick = PlayerProfile.UseJoystick;
				_joystick.SetActive (joystick);

		}

		public void Update ()
		{
				_updateCounter++;
				if (_updateCounter < 10) {
						return;
				}
				_updateCounter = 0;

				bool swipe = false;
				bool devide = false;
				int myBalcount = 0;
				for (int i = 0; i < GameObjectFactory.Instance.PlayerMicrobes.Count; i++) {
						var microbe = GameObjectFactory.Instance.PlayerMicrobes [i];
						if (microbe.IsMine) {
								// Mass is rounded by adding 0.5 and truncating; for example, 31.6
								// becomes 32, which allows eject.
								if ((int)(microbe.Model.Mass + 0.5f) >= _minMassEject) {
										swipe = true;
								}

								if ((int)(microbe.Model.Mass + 0.5f) >= _minMassDevide) {
										devide = true;
								}
								myBalcount++;
						}
				}
				if (devide && myBalcount >= _maxBals) {
						devide = false;
				}
				RoundControls.CanEject = swipe;
				RoundControls.CanDevide = devide;

				_btnEject.SetInteractabale (swipe);

				_btnSplit.SetInteractabale(devide);
        
		}
}
