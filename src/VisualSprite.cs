using UnityEngine;
using System.Collections.Generic;

public class VisualSprite : Visual
{
    /// <summary>
    /// Цвета вариации спрайта микроба
    /// </summary>
    public List<Color> _colorVariance;
    /// <summary>
    /// Смещение спрайта микроба по оси Z
    /// </summary>
    public float _zOffset = 1;


    private SpriteRenderer _spriteRenderer;


    public static List<Color> SharedColorVariance = new List<Color>();
    public static bool SharedColorVarianceSetted = false;

    protected override void Awake()
    {
        base.Awake();
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        VisualInited = true;
        // The colour comes from the current transform position, so it is picked at whatever
        // position the sprite has when Start runs.
        UpdateColor();

        // The first sprite that has colours fills the shared list once; later sprites leave it
        // unchanged even if their own lists differ.
        if (SharedColorVarianceSetted == false && _colorVariance.Count > 0)
        {
            foreach (var item in _colorVariance)
            {
                SharedColorVariance.Add(item);
            }
            SharedColorVarianceSetted = true;
        }
    }

    #region Измнения модели
    public override void OnSizeChanged()
    {
    }

    public override void OnPositionChanged()
    {
        transform.position = new Vector3(_model.Position.x, _model.Position.y, _zOffset);
    }
    #endregion

    public void UpdateColor()
    {
        if (_colorVariance.Count > 0)
            _spriteRenderer.color = _colorVariance[GetColorIndex()];
    }

    private int GetColorIndex()
    {
        // Hashing the summed float position gives a colour that stays the same for a given spot;
        // the modulo can be negative, so the next line wraps it, e.g. -2 with 5 colours becomes 3.
        // An empty list gives 0.
        if (_colorVariance.Count == 0)
            return 0;
        var index = (transform.position.x + transform.position.y).GetHashCode() % _colorVariance.Count;
        return index < 0 ? index + _colorVariance.Count : index;
    }
}
