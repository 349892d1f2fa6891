/*
 * Animates a bullet from its model's IntegerIdentity. Configure looks up that identity's animation
 * in BonusConfigMng once, retrying on each position change until it succeeds, and it also loads
 * the thorn image. UpdateState switches between the moving bullet object and the idle thorn
 * object. Update advances frames on a timer, taking them from the configured animation while
 * moving and from the manager's default bullet frames while idle.
 */
using UnityEngine;

public class VisualBullet : Visual
{

    public float _zOffset = -1f;
    
    public SpriteRenderer _sSpriteRenderer;
    public SpriteRenderer _sThorn;

    public SpriteRenderer _sThornImage;

    public GameObject _sThornObject;
    public GameObject _sBulletObject;

    private bool _isMoving;
    bool _configurated;
    BonusConfigMng.BulletAnimation _config;
    float _timer;

    void Start()
    {
        VisualInited = true;
        Configure();
        UpdateState(false);
    }

    public override void OnSizeChanged()
    {
    }

    public override void OnPositionChanged()
    {
        this.transform.position = new Vector3(_model.Position.x, _model.Position.y, _zOffset);
        Configure();
    }

    public void UpdateAngle(float angle)
    {
        this.transform.localRotation = Quaternion.Euler(0, 0, angle);
    }

    public void UpdateState(bool isMoving_)
    {
        if (isMoving_ != _isMoving)
        {
            _isMoving = isMoving_;

            _sBulletObject.SetActive(isMoving_);
            _sThornObject.SetActive(!isMoving_);

            if (_isMoving)
            {
                SpriteRemoteManager.SetupRemoteSprite(BonusConfigMng.GetBonusConfig(_model.IntegerIdentity).imageUrl, (v, s) => { _sThornImage.sprite = v; });
            }
        }
    }

    public void Configure()
    {
        // Identity 0 is skipped without logging. A missing animation logs an error and leaves
        // _configurated false, so the next call tries again.
        if (!_configurated && _model.IntegerIdentity != 0)
        {
            if (BonusConfigMng.Instance.BulletAnimations.ContainsKey(_model.IntegerIdentity))
            {
                _config = BonusConfigMng.Instance.BulletAnimations[_model.IntegerIdentity];
                _config.Initialize();
                // The first frame lands on whichever renderer matches _isMoving at that moment,
                // which is the thorn renderer when called from Start.
                SetupFrame(_config.GetNextFrame());

                SpriteRemoteManager.SetupRemoteSprite(BonusConfigMng.GetBonusConfig(_model.IntegerIdentity).imageUrl, (v, s) => { _sThornImage.sprite = v; });

                _configurated = true;
            }
            else
            {
                Debug.LogError("No bullet configuration: " + _model.IntegerIdentity);
            }
        }
    }

    public void Update()
    {
        // The sprite's scale is forced back to one every frame.
        _sSpriteRenderer.gameObject.transform.localScale = new Vector3(1, 1, 1);

        if (_configurated)
        {
            _timer += Time.deltaTime;
            // The timer restarts in SetupFrame. With timing 0.1 and frames of about 0.0167
            // seconds, a new frame shows every seventh frame. The idle animation uses the same
            // timing.
            if (_timer > _config.timing)
            {
                if (_isMoving)
                {
                    SetupFrame(_config.GetNextFrame());
                }
                else
                {
                    SetupFrame(BonusConfigMng.Instance.GetNextDefaultBulletFrame());
                }
            }
        }
    }

    void SetupFrame(Sprite sprite_)
    {
        // The sprite goes to the bullet renderer while moving and to the thorn renderer while
        // idle.
        if (_isMoving)
        { 
            _sSpriteRenderer.sprite = sprite_;
        }
        else
        {
            _sThorn.sprite = sprite_;
        }
        
        _timer = 0;
    }

    public override void OnDestroy()
    {
        // Clearing the flags lets a later Configure call look up the animation again.
        _timer = 0;
        _config = null;
        _isMoving = false;
        _configurated = false;
        base.OnDestroy();
    }
}
