/*
 * Shows a staged prize panel. SetupPrize spawns one dot and one clickable title per stage, with
 * separators between titles. It then treats the first stage whose have flag is not 1 as the actual
 * stage and selects it. SelectItem refreshes the highlight, description, remote image and scroll
 * arrows. UpdateProgressInfo compares the selected stage with the actual one to show the locked
 * view, the progress view or the take button. Update counts the timer down every frame.
 * UpdateModel replaces data and progress but reuses the dots and titles already built.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RoulettePrizeItem : MonoBehaviour
{
    /// <summary>
    /// Filled with _progressCounter as a percentage.
    /// </summary>
    private const string PROGRESS_MASK = "Завершено: {0}%";

    [SerializeField]
    public UIGrid _titlesGrid;

    [SerializeField]
    public GameObject _titlesPrefab;

    [SerializeField]
    public GameObject _titlesSeparatorPrefab;

    [SerializeField]
    public UIGrid _dotsGrid;

    [SerializeField]
    public GameObject _dotsPrefab;

    [SerializeField]
    public UILabel _labelProgress;

    [SerializeField]
    public UILabel _labelDesc;

    [SerializeField]
    public UILabel _labelTimer;

    [SerializeField]
    public UITexture _textureIcon;

    [SerializeField]
    public UIButton _buttonOpen;

    [SerializeField]
    public UIButton _buttonLeft;

    [SerializeField]
    public UIButton _buttonRight;

    [SerializeField]
    public GameObject _divProgress;

    [SerializeField]
    public GameObject _divLocked;

    private RouletteModelPrize _data;
    /// <summary>
    /// Seconds left, counted down in Update and never below 0.
    /// </summary>
    private double _time;

    private string _type;
    private int _id;

    private List<GameObject> _dots = new List<GameObject>();
    private List<RoulettePrizeTitle> _titles = new List<RoulettePrizeTitle>();

    /// <summary>
    /// _selectedItem is the stage on display and _actualItem is the current stage. Both start at 0.
    /// </summary>
    private int _selectedItem;
    private int _actualItem;

    private int _progressCounter;

    public RouletteModelPrize GetModel()
    {
        return _data;
    }

    private void Start()
    {
        _buttonOpen.onClick.Add(new EventDelegate(OnButtonTake));
        _buttonLeft.onClick.Add(new EventDelegate(OnButtonScrollLeft));
        _buttonRight.onClick.Add(new EventDelegate(OnButtonScrollRight));
    }

    private void SetupTimer(long time)
    {
        _time = time;
    }

    private void SetupProgress(int counter, string type, int id)
    {
        _progressCounter = counter;
        _type = type;
        _id = id;

        _labelProgress.text = string.Format(PROGRESS_MASK, _progressCounter);
        UpdateProgressInfo();
    }

    public void SetupPrize(RouletteModelPrize data)
    {
        _data = data;

        // Stage order follows the enumeration order of stages.Values, and ElementAt walks that
        // collection on each call.
        for (int i = 0; i < _data.stages.Count; i++)
        {
            // Copied so each title's click handler selects its own index rather than the loop
            // variable's final value.
            var val = i;

            GameObject dot = ObjectPoolExtensions.Spawn(_dotsPrefab, _dotsGrid.transform);
            dot.transform.localScale = new Vector3(1, 1, 1);
            _dots.Add(dot);

            GameObject t = ObjectPoolExtensions.Spawn(_titlesPrefab, _titlesGrid.transform);
            RoulettePrizeTitle title = t.GetComponent<RoulettePrizeTitle>();
            t.transform.localScale = new Vector3(1, 1, 1);
            title.SetupText(_data.stages.Values.ElementAt(i).title);
            title.GetButton().onClick.Add(new EventDelegate(() => { SelectItem(val); }));
            _titles.Add(title);

            // Separators go only between titles, so 3 stages give 3 titles and 2 separators.
            if (i >= _data.stages.Count - 1)
                continue;

            GameObject s = ObjectPoolExtensions.Spawn(_titlesSeparatorPrefab, _titlesGrid.transform);
            s.transform.localScale = new Vector3(1, 1, 1);
        }

        _dotsGrid.enabled = true;
        _titlesGrid.enabled = true;

        // Defaults the selection to the last stage, which stays selected if every stage has have
        // == 1. In that case _actualItem keeps its earlier value. With zero stages the index is
        // -1, and ElementAt throws.
        SelectItem(data.stages.Count - 1);
        SetupProgress(data.counter, data.type, data.id);
        SetupTimer(data.timer);

        // For example, have values 1, 1, 0 make stage 2 both the actual and the selected stage.
        for (int i = 0; i < data.stages.Count; i++)
        {
            if (_data.stages.Values.ElementAt(i).have != 1)
            {
                _actualItem = i;
                SelectItem(i);
                return;
            }

        }
    }

    /// <summary>
    /// Dots and titles are not rebuilt, so the new data is expected to have the same stages.
    /// </summary>
    public void UpdateModel(RouletteModelPrize data)
    {
        Debug.Log("Roulette Prize Item MOdel Updated");
        _data = data;

        SetupProgress(data.counter, data.type, data.id);
        SelectItem(_selectedItem);
    }

    private void SelectItem(int index)
    {
        _selectedItem = index;

        // The selected dot is scaled to 1.4 and the others to 1.
        for (int i = 0; i < _dots.Count; i++)
        {
            float scale = _selectedItem == i ? 1.4f : 1;
            _dots[i].transform.localScale = new Vector3(scale, scale, scale);
        }

        for (int i = 0; i < _titles.Count; i++)
        {
            RoulettePrizeTitle.Type type = i == _selectedItem ? RoulettePrizeTitle.Type.hover : RoulettePrizeTitle.Type.normal;
            _titles[i].SetupState(type);
        }

        _labelDesc.text = _data.stages.Values.ElementAt(index).desc;

        // Cleared first so the previous stage's image does not linger while the new one loads.
        _textureIcon.mainTexture = null;
        SpriteRemoteManager.SetupRemoteSprite(_data.stages.Values.ElementAt(index).image, SetupMainTexture);

        UpdateProgressInfo();

        // The left arrow hides on the first stage and the right arrow on the last.
        _buttonLeft.gameObject.SetActive(_selectedItem != 0);
        _buttonRight.gameObject.SetActive(_selectedItem < _data.stages.Count - 1);
    }

    private void SetupMainTexture(Sprite s, string url)
    {
        // An image of an earlier selected stage that arrives late is dropped.
        if (url != _data.stages.Values.ElementAt(_selectedItem).image) return;
        _textureIcon.mainTexture = s.texture;
    }

    private void UpdateProgressInfo()
    {
        // The three branches exclude each other. On the actual stage the take button appears only
        // when the counter is exactly 100; otherwise the progress view shows.
        if (_selectedItem == _actualItem)
        {
            NGUITools.SetActive(_divLocked, false);
            _buttonOpen.gameObject.SetActive(_progressCounter == 100);
            _divProgress.SetActive(!(_progressCounter == 100));
        }

        if (_selectedItem > _actualItem)
        {
            NGUITools.SetActive(_divLocked, true);
            _buttonOpen.gameObject.SetActive(false);
            _divProgress.SetActive(false);
        }

        if (_selectedItem < _actualItem)
        {
            NGUITools.SetActive(_divLocked, false);
            _buttonOpen.gameObject.SetActive(false);
            _divProgress.SetActive(false);
        }
    }

    private void OnButtonTake()
    {
        // The id is passed as a string.
        Singleton<UIManager>.Instance.GetOpenedWindow<RouletteWindow>().OnPrizeTake(_type, string.Format("{0}", _id));
    }

    private void OnButtonScrollLeft()
    {
        var i = _selectedItem;
        i--;

        // Clamped at the first stage even though the left button is hidden there.
        if (i < 0)
            i = 0;

        SelectItem(i);
    }

    private void OnButtonScrollRight()
    {
        var i = _selectedItem;
        i++;

        if (i >= _data.stages.Count)
            i = _data.stages.Count - 1;

        SelectItem(i);
    }

    private void Update()
    {
        // Once the timer reaches 0 it stays at 0. The label is still rewritten each frame, after
        // converting seconds to milliseconds for TimeUtils.
        if (_time > 0)
        {
            _time -= Time.deltaTime;
        }
        else
        {
            _time = 0;
        }

        _labelTimer.text = string.Format("Успей за {0}", TimeUtils.StringifyTime(TimeUtils.SecondsToMilliseconds(_time), false, false));
    }

    public bool IsHasId(int id_)
    {
        // Compares against the id stored by the last SetupProgress call.
        return _id == id_;
    }

    public Vector3 GetGlobalIconPosition()
    {
        return _textureIcon.gameObject.transform.position;
    }
}
