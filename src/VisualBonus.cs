/*
 * Draws a bonus pickup from its model: the object follows the model's position at a fixed depth,
 * and the bonus image is loaded remotely from the bonus config for the behavior's Type. The view
 * stays hidden while the image loads and is shown, bubble and image without the mask, once a
 * sprite arrives. Update polls Type and reloads the image whenever it changes. The material turns
 * gray when the player's level is below the bonus's minLevel.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisualBonus : Visual
{
    public float _zOffset = 1f;
    public Material _matDefault;
    public Material _matGray;
    public List<Color> _colorVariance;

    public GameObject _objBubble;
    public GameObject _objImage;
    public GameObject _objMask;

    public SpriteRenderer _spriteRendererMask;
    public SpriteRenderer _spriteRendererBonus;

    long _lastType = -1;

    private bool _vivisle = false;

    void Start()
    {
        VisualInited = true;
        SetVisible(false);
    }

    public void SetVisible(bool visible)
    {
        _vivisle = visible;

        _objBubble.SetActive(visible);
        _objImage.SetActive(visible);
        _objMask.SetActive(visible);
    }

    public override void OnSizeChanged()
    {
    }

    public override void OnPositionChanged()
    {
        this.transform.position = new Vector3(_model.Position.x, _model.Position.y, _zOffset);
        
        UpdateBonusImage();
    }
    
    public void UpdateBonusImage()
    {
        ConfigureAsBonus();
    }

    void UpdateMaterial()
    {
        int currentLevel = 0;
        if (Hero.Instance.CurrentLevel != null)
        {
            currentLevel = Hero.Instance.CurrentLevel.Number;
        }
        // At maximum round experience during a started game the level counts one lower: level 5
        // with minLevel 5 then gives 4 and the gray material.
        if (Hero.Instance.GameRoundExperience.IsValid && Hero.Instance.GetIsGameStarted() && Hero.Instance.HasMaxExperienceInGameRound)
            currentLevel--;

        if (currentLevel < ((BonusBehavior) _model.Behavior).minLevel)
        {
            _spriteRendererBonus.material = _matGray;
        }
        else
        {
            _spriteRendererBonus.material = _matDefault;
        }
    }

    void ConfigureAsBonus()
    {
        SetVisible(false);
        // A negative Type loads nothing, so the bonus stays hidden.
        if (((BonusBehavior) _model.Behavior).Type >= 0)
            SpriteRemoteManager.SetupRemoteSprite(BonusConfigMng.GetBonusConfig(((BonusBehavior) _model.Behavior).Type).imageUrl, (v, s) =>
            {
                // Only the first sprite after a hide switches visibility and material; later
                // callbacks just swap the sprite.
                if (!_vivisle)
                {
                    SetVisible(true);
                    _objBubble.SetActive(true);
                    _objImage.SetActive(true);
                    _objMask.SetActive(false);
                    UpdateMaterial();
                }

                _spriteRendererBonus.sprite = v;
            });
    }
    

    void Update()
    {
        // _lastType starts at -1, so the first frame with a non-negative Type triggers a load.
        if (_lastType != ((BonusBehavior) _model.Behavior).Type)
        {
            _lastType = ((BonusBehavior) _model.Behavior).Type;
            UpdateBonusImage();
        }
    }
}
