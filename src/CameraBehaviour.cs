/*
 * Each LateUpdate, eases the orthographic zoom toward the scale from VisualConfig, moves the
 * camera toward the size-weighted centre of the player's microbes, and places a pulsing tap aim at
 * the last touch point. The microbe list is shared with GameObjectFactory and read every frame.
 * Positioning snaps instantly after a game start. Otherwise it clamps each step relative to zoom,
 * tracks per-microbe offsets, and eases back in after the microbe count changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraBehaviour : Singleton<CameraBehaviour>
{
    public bool _zoomEnabled = true;
    public float _maxDissSpeedChanger = 0.1f;

    private Camera _camera;
    private float _realCameraSize;
    public float _discreetCamereSize;

    private bool _instantChangePosition = true;

    public float FollowFactor = 300.0f;

    private List<MicrobeBehaviour> _playerMicrobes;

    public GameObject _tapAimPrefab;
    private GameObject _tapAim;

    public AnimationCurve ScaleChangeFactor;

    public float _lerpDiffFactor = 40.0f;

    public float _lerpNormalactor1 = 10.0f;
    public float _lerpNormalactor2 = 220.0f;

    public bool SmoothingTrigger;
    public float SmoothingPeriod = 0.8f;
    public float SmoothingTimer;
    public float SmoothingLerp = 120.0f;

    int _lastMicrobesCount = -1;

    /// <summary>
    /// One slot per microbe index, so only the first 16 microbes are tracked for following.
    /// </summary>
    MicrobeOffset[] offsets = new MicrobeOffset[] { new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset(), new MicrobeOffset() };

    public float DiscreetCamereSize
    {
        get { return _discreetCamereSize; }
    }

    public float GetSize()
    {
        return _camera.orthographicSize;
    }

    public void OnStartGame(object data)
    {
        _instantChangePosition = true;
    }

    void Start()
    {
        Singleton<ServerSyncManager>.Instance.OnStartGameEvent += OnStartGame;

        _camera = GetComponent<Camera>();
        _tapAim = Instantiate(_tapAimPrefab);
        _tapAim.SetActive(true);

        _realCameraSize = _camera.orthographicSize;
        _discreetCamereSize = _realCameraSize;
        _playerMicrobes = Singleton<GameObjectFactory>.Instance.PlayerMicrobes;
    }

    public void ResetCamera()
    {
    }

    static readonly float maxChangeFactor = 0.15f;

    void UpdateScale()
    {
        if (!_zoomEnabled)
            return;

        float lerpFactor = 1.0f;

        _realCameraSize = Singleton<VisualConfig>.Instance.GetCameraScale();

        // The ratio is always at least 1 whichever size is larger. For sizes 12 and 10 it is 1.2,
        // which is not above the threshold, so the normal rate applies.
        float factor = Mathf.Max(_discreetCamereSize / _realCameraSize, _realCameraSize / _discreetCamereSize);

        if (factor > 1.2f)
        {
            lerpFactor = _lerpDiffFactor;
        }
        else
        {
            // The normal rate is shaped by the curve at size/220; for example, a size of 110
            // samples the curve at 0.5.
            lerpFactor = _lerpNormalactor1 * ScaleChangeFactor.Evaluate(_discreetCamereSize / _lerpNormalactor2);
        }
        // Converts the per-second rate to this frame's step; MoveTowards never overshoots the
        // target size.
        lerpFactor *= Time.deltaTime;

        _discreetCamereSize = Mathf.MoveTowards(_discreetCamereSize, _realCameraSize, lerpFactor);

        _camera.orthographicSize = _discreetCamereSize;
    }

    public Rect GetViewRect()
    {
        // World-space rectangle spanning the bottom-left and top-right viewport corners.
        return new Rect() { min = _camera.ViewportToWorldPoint(new Vector3(0, 0, 0)), max = _camera.ViewportToWorldPoint(new Vector3(1, 1, 0)) };
    }

    void LateUpdate()
    {
        UpdateScale();
        UpdatePosition();
        UpdateAim();
    }

    /// <summary>
    /// Returns 1 once the timer has run out, clearing the trigger, and 0 while the trigger is set.
    /// Otherwise it returns a cubic ease-in: with 0.4 left of 0.8 it gives 0.5³ = 0.125, rising
    /// toward 1.
    /// </summary>
    float GetSmoothFactor()
    {
        if(SmoothingTimer <= 0)
        {
            SmoothingTrigger = false;
            return 1.0f;
        }
        
        if (SmoothingTrigger)
        {
            return 0.0f;
        }
        var f = 1 - SmoothingTimer / SmoothingPeriod;
        return f * f * f;
    }

    public void OnChangeMicrobesAmount()
    {
        SmoothingTimer = SmoothingPeriod;
    }

    void UpdatePosition()
    {
        if (_playerMicrobes.Count > 0)
        {
            // The -1 start value makes the first frame count as a change, which starts smoothing.
            if (_playerMicrobes.Count != _lastMicrobesCount)
            {
                OnChangeMicrobesAmount();
            }

            _lastMicrobesCount = _playerMicrobes.Count;
            SmoothingTimer -= Time.deltaTime;

            Vector2 pos = new Vector2();
            float totalSize = 0.0f;
            for (int i = 0; i < _playerMicrobes.Count; ++i)
            {
                MicrobeBehaviour mb = _playerMicrobes[i];
                Model m = mb.Model;
                pos += m.Position * m.Size;
                totalSize += m.Size;
            }
            // Size-weighted average: sizes 1 and 3 at x=0 and x=4 give x=3.
            pos /= totalSize;

            if (_instantChangePosition)
            {
                transform.position = new Vector3(pos.x, pos.y, transform.position.z);
                _instantChangePosition = false;
            }
            else
            {
                // new smoothing
                var oldPos = new Vector2(transform.position.x, transform.position.y);

                var delta = pos - oldPos;
                // Limits each frame's step to 0.15 times the camera size. At size 10 a 3-unit jump
                // is 0.3, so it is halved to 1.5.
                var relChange = delta.magnitude / _discreetCamereSize;
                if (relChange > maxChangeFactor)
                {
                    var v = maxChangeFactor / relChange;
                    delta *= v;
                }

                pos = delta + oldPos;

                for(int i = 0, n = Mathf.Min(offsets.Length, _playerMicrobes.Count); i < n; ++i)
                {
                    var off = offsets[i];
                    var microbe = _playerMicrobes[i];
                    var mModel = microbe.Model;
                    // A slot is reliable only if it tracked this same model last frame; otherwise
                    // it restarts from the current offset.
                    off.reliable = off.model == mModel;

                    var d = pos - mModel.Position;
                    if(off.reliable)
                    {
                        // Lerp clamps t to 1, so a high FollowFactor makes the offset take the
                        // current value almost at once.
                        off.delta = Vector3.Lerp(off.delta, d, Time.deltaTime * FollowFactor);
                    }
                    else
                    {
                        off.model = mModel;
                        off.delta = d;
                    }
                }

                var f = GetSmoothFactor();
                
                // While the trigger is set the camera holds still this frame.
                if(SmoothingTrigger)
                {
                    return;
                }

                // The first reliable slot alone sets the target as its microbe position plus
                // offset. If no slot is reliable, the camera does not move this frame.
                for (int i = 0, n = Mathf.Min(offsets.Length, _playerMicrobes.Count); i < n; ++i)
                {
                    var off = offsets[i];
                    if(off.reliable)
                    {
                        var pos2 = off.model.Position + off.delta;
                        transform.position = Vector3.Lerp(transform.position, new Vector3(pos2.x, pos2.y, transform.position.z), SmoothingLerp * Time.deltaTime * GetSmoothFactor());
                        break;
                    }
                }              
            }
        }
    }

    /// <summary>
    /// Remembers which model a slot followed and the camera-minus-microbe offset for it.
    /// </summary>
    class MicrobeOffset
    {
        public Model model;
        public Vector2 delta;
        public bool reliable = false;
    }

    void UpdateAim()
    {
        if (PlayerProfile.UseJoystick)
        {
            SetAimVisibility(false);
        }
        else
        {
            SetAimVisibility(true);
            float scale = DiscreetCamereSize;
            // Pulses the scale by ±7% and rocks the rotation by ±10 degrees over time.
            float aimScaleFactor = Mathf.Sin(5.0f * Time.time) * 0.07f + 1.0f;
            float aimRotationFactor = Mathf.Sin(2.0f * Time.time) * 10.0f;
            _tapAim.transform.rotation = Quaternion.Euler(0.0f, 0.0f, aimRotationFactor);
            // Scaling with camera size keeps the aim the same size on screen as the zoom changes.
            _tapAim.transform.localScale = new Vector3(aimScaleFactor * scale / 10, aimScaleFactor * scale / 10, 1);
            Vector3 pos = UnityEngine.Camera.main.ScreenToWorldPoint(Singleton<SimplePlayerInput>.Instance.prevTouchPos);
            _tapAim.transform.position = new Vector3(pos.x, pos.y, _tapAim.transform.position.z);
        }
    }

    /// <summary>
    /// Toggles the active state only when it differs from the requested one.
    /// </summary>
    void SetAimVisibility(bool v)
    {
        if (v)
        {
            if (!_tapAim.GetActive())
            {
                _tapAim.gameObject.SetActive(true);
            }
        }
        else
        {
            if (_tapAim.GetActive())
            {
                _tapAim.gameObject.SetActive(false);
            }
        }
    }
}
