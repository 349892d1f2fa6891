/*
 * Shows a prize wheel. On show it loads wheel data from the server, builds one slot per wheel
 * entry and keeps a side list of timed prizes in step with the server. Pressing play takes a
 * ticket, starts a fixed-step coroutine that moves a highlight around the slots, and sends a spin
 * request. The spin reply triggers a second wheel-data request, and only that reply hands the
 * winning slot to the coroutine, which slows down, blinks and lands on it. A failed or
 * out-of-range spin stops the animation and rebuilds the wheel from the cached data, and a
 * ten-second timer closes the window if no spin reply arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RouletteWindow : BaseWindow
{
    private const float TABLET_SCALE_R = 0.7f;
    /// <summary>
    /// Number of blink ticks in step 3; the parity of the remaining count decides whether the lamps
    /// are on.
    /// </summary>
    private const int _aBlinkToBlink = 15;
    /// <summary>
    /// Slots passed during the slowdown step; SlotToAnimationStep2 offsets the landing start by
    /// this count so the highlight stops exactly on the winning slot.
    /// </summary>
    private const int _aSlotsToPass = 40;
    /// <summary>
    /// Seconds between slot moves while waiting for the result, and the base delay added to the
    /// curve during slowdown.
    /// </summary>
    private const float _aTimeStep0 = 0.02f;
    private const float _aTimeStep2 = 0.02f;
    private const float _aTimeStep3 = 0.1f;
    /// <summary>
    /// Width-to-height ratio below which ReScaleObjects shrinks the objects in _objectToScale.
    /// </summary>
    private const float _minumunUnscaledRatio = 1.75f;

    [SerializeField]
    private GameObject _prizeItemPrefab;
    [SerializeField]
    private UIGrid _prizeGrid;
    [SerializeField]
    private UIScrollView _prizeScroll;


    [SerializeField]
    private UIButton _buttonClose;
    [SerializeField]
    private UIButton _buttonPlay;
    [SerializeField]
    private GameObject _objectsMain;
    [SerializeField]
    private GameObject _objectLoading;
    [SerializeField]
    private GameObject _objectTitle;
    [SerializeField]
    private GameObject _slotPrefab;
    [SerializeField]
    private Transform _slotContainer;
    [SerializeField]
    private UILabel _labelTickets;
    /// <summary>
    /// Sampled with t from 0.025 up to 1 during slowdown; its value is added to the 0.02 s base
    /// delay per slot, so rising values slow the wheel.
    /// </summary>
    [SerializeField]
    private AnimationCurve _slowdownCurve;
    [SerializeField]
    private List<GameObject> _objectToScale = new List<GameObject>();
    [SerializeField]
    private List<UIWidget> _objectsOfCircle = new List<UIWidget>();
    [SerializeField]
    private GameObject _anchorCenter;
    [SerializeField]
    private GameObject _anchorLeft;

    private int _tickets = 0;
    private Coroutine WheelCoroutine;

    List<RoulettePrizeItem> _prizeItemData = new List<RoulettePrizeItem>();
    List<RouletteItem> _slotItems = new List<RouletteItem>();
    /// <summary>
    /// Slots replaced by the latest rebuild, kept here until RemoveOldItems recycles them two fixed
    /// updates later.
    /// </summary>
    List<RouletteItem> b_slotItems = new List<RouletteItem>();

    /// <summary>
    /// Index of the last winning slot, highlighted again after each rebuild; -1 means none.
    /// </summary>
    private int _lastSelected = -1;

    /// <summary>
    /// OnServerSpinUpdateRequest fills both before OnAnimationDone rebuilds the wheel from the
    /// second.
    /// </summary>
    RouletteSpinServerRequestArgs _chachedSpinData;
    RouletteServerRequestArgs _chachedServerData;

    /// <summary>
    /// Set from the spin reply; OnButtonPlay sets it to -1, which keeps the coroutine in step 0.
    /// </summary>
    private int _victorySlot = 0;
    private int _victoryId = -2;

    /// <summary>
    /// Animation state: 0 spins until a result, 1 runs to the landing start, 2 slows down, 3
    /// blinks, 4 shows the win, 99 idles.
    /// </summary>
    private int _aStep = 0;
    private int _aSelectedSlot = 0;
    private int _aPassedSlots = 0;
    private int _aBlinked = 0;
    private float _aTimer = 0f;

    bool _waitingResult = false;
    /// <summary>
    /// Seconds left before Update closes the window for lack of a spin reply.
    /// </summary>
    double _waitngTimer = 0.0d;

    void Start()
    {
        ReScaleObjects();
    }

    protected override void OnShow(BaseWindowOpenArgs args)
    {
        // init forces the left anchor even though no prize items exist yet.
        AlignCircle(true);

        SubscribeToEvent(_buttonClose, _buttonClose.onClick, OnButtonClose);
        SubscribeToEvent(_buttonPlay, _buttonPlay.onClick, OnButtonPlay);

        _objectsMain.SetActive(false);
        // The loading object stays up until OnServerRequest succeeds and calls OnRequestDone.
        _objectLoading.SetActive(true);
        _lastSelected = -1;
        Singleton<ServerAPIMng>.Instance.rouletteDataRequest.RequestWheelData(OnServerRequest);
        UpdateControlsActive(true);
    }

    protected override void OnHide()
    {
        UnSubscribeToEvent(_buttonClose, _buttonClose.onClick, OnButtonClose);
        UnSubscribeToEvent(_buttonPlay, _buttonPlay.onClick, OnButtonPlay);
    }

    /// <summary>
    /// _tickets is kept at zero or above; the label prints c as given.
    /// </summary>
    public void UpdateTickets(int c)
    {
        _tickets = c;
        _tickets = Mathf.Max(0, _tickets);
        _labelTickets.text = string.Format("{0}",c);
    }

    /// <summary>
    /// First stage of a spin reply: the result is cached, then fresh wheel data is fetched before
    /// the result is acted on.
    /// </summary>
    private void OnServerSpinRequest(RouletteSpinServerRequestArgs args)
    {
        _chachedSpinData = args;
        Singleton<ServerAPIMng>.Instance.rouletteDataRequest.RequestWheelData(OnServerSpinUpdateRequest);
    }
    private void OnServerSpinUpdateRequest(RouletteServerRequestArgs args)
    {
        _chachedServerData = args;

        // Any reply, good or bad, cancels the ten-second timeout.
        StopWaitingResult();

        // A failed spin or a slot outside the wheel stops the animation; the reload in
        // OnAnimationDone shows the server's tickets again, the one taken in OnButtonPlay included.
        if (!_chachedSpinData.isSuccess || (_chachedSpinData.slot < 0 || _chachedSpinData.slot>= _slotItems.Count))
        {
            StopCoroutine(WheelCoroutine);
            OnAnimationDone();
            UpdateTickets(_tickets);
        }
        else
        {
            // Moving _victorySlot off -1 takes the running coroutine out of step 0 on its next
            // tick.
            _victorySlot = _chachedSpinData.slot;
            _victoryId = _chachedSpinData.id;
            Singleton<ServerAPIMng>.Instance.syncServerRequest.SyncServer(null);
        }
    }


    private void OnServerRequest(RouletteServerRequestArgs args)
    {
        RouletteModel wheelData = Singleton<PlayerModelManager>.Instance.rouletteModel;

        // Current slots move to b_slotItems instead of being recycled at once; RemoveOldItems
        // frees them after the new ones exist.
        b_slotItems.AddRange(_slotItems);
        _slotItems.Clear();

        // On failure the window closes, but the old slots are still recycled below and _slotItems
        // stays empty.
        if (!args.isSuccess || wheelData == null)
        {
            Singleton<UIManager>.Instance.HideWindow<RouletteWindow>(withoutShowing: false);
        }
        else
        {
            // Each slot gets an equal share of the circle; for example, 8 slots get 45 degrees
            // each.
            float slotSize = 360f / wheelData.slots.Count;
            for(int i = 0; i< wheelData.slots.Count; i++)
            {
                GameObject newSlotGO = _slotPrefab.Spawn(_slotContainer);
                RouletteItem item = newSlotGO.GetComponent<RouletteItem>();
                item.Settup(i, slotSize,
                    wheelData.slots[i].image,
                    wheelData.slots[i].color,
                    wheelData.slots[i].text);
                _slotItems.Add(item);
            }

            // Prize items are spawned for prizes not listed yet. Listed ones are updated in place, and
            // those no longer offered are removed.
            List<RoulettePrizeItem> unlisted = new List<RoulettePrizeItem>(_prizeItemData);

            for (int i = 0; i < wheelData.prizes.Count; i++)
            {
                RouletteModelPrize prizeData = wheelData.prizes[i];
                // Expired prizes are skipped, so a listed item for one stays in unlisted and is
                // destroyed below.
                if (prizeData.timer <= 0) continue;

                // A listed item matches only if both its id and CompareModel agree; otherwise a
                // new item is spawned and the old one ends up destroyed.
                RoulettePrizeItem listed = unlisted.Find(p => p.IsHasId(prizeData.id) && p.GetModel().CompareModel(prizeData));
                if (listed == null)
                {
                    GameObject newItem = _prizeItemPrefab.Spawn(_prizeGrid.transform);
                    RoulettePrizeItem prizeItem = newItem.GetComponent<RoulettePrizeItem>();
                    newItem.transform.localScale = new Vector3(1, 1, 1);
                    _prizeItemData.Add(prizeItem);
                    prizeItem.SetupPrize(prizeData);
                }
                else
                {
                    listed.UpdateModel(prizeData);
                    unlisted.Remove(listed);
                }
            }
            foreach (RoulettePrizeItem p in unlisted)
            {
                _prizeItemData.Remove(p);
                Destroy(p.gameObject);
            }
            _prizeGrid.enabled = true;

            UpdateTickets(wheelData.tickets);

            // Runs after the prize list changes, so the anchor and title follow the new prize
            // count.
            AlignCircle();

            OnRequestDone();
        }
        // The last win is highlighted again only if its index still fits the rebuilt wheel.
        if (_lastSelected != -1 && _lastSelected < _slotItems.Count)
        {
            _slotItems[_lastSelected].SetSelected(true);
        }
        StartCoroutine(RemoveOldItems());
    }

private IEnumerator RemoveOldItems()
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        for (int i = 0; i < b_slotItems.Count; i++)
        {
          b_slotItems[i].gameObject.Recycle();
        }
        b_slotItems.Clear();
    }

    private void UpdateControlsActive(bool value)
    {
        _buttonClose.gameObject.SetActive(value);
        _buttonPlay.gameObject.SetActive(value);
    }

    void OnRequestDone()
    {
        _objectsMain.SetActive(true);
        _objectLoading.SetActive(false);
    }

    void OnButtonClose()
    {
        Singleton<UIManager>.Instance.HideWindow<RouletteWindow>(withoutShowing: false);
    }

    void OnButtonPlay()
    {
        // Only an exact zero opens the ticket window; UpdateTickets keeps the count from going
        // negative.
        if (_tickets == 0)
        {
            Singleton<UIManager>.Instance.ShowWindow<RouletteTicketsWindow>(null, withoutClose: false);
            return;
        }

        UpdateControlsActive(false);
        ResetISlottems();
        for (int i = 0; i < _slotItems.Count; i++)
        {
            _slotItems[i].Reset();
        }

        // A running animation is stopped so two coroutines never move the highlight at once.
        if (WheelCoroutine != null)
        {
            StopCoroutine(WheelCoroutine);
        }
        // -1 keeps the new coroutine cycling in step 0 until a spin reply arrives.
        _victorySlot = -1;

        WheelCoroutine = StartCoroutine(AnimateWheelCourutine());

        // The ticket is taken before the server replies; if the spin fails,
        // OnServerSpinUpdateRequest shows the server's count again.
        _tickets--;
        UpdateTickets(_tickets);

        StartWaitingResult();

        Singleton<ServerAPIMng>.Instance.wheelSpinRequest.RequestWheelSpin(OnServerSpinRequest);
    }

    void ResetISlottems()
    {
        for (int i = 0; i < _slotItems.Count; i++)
        {
            _slotItems[i].Reset();
        }
    }

    /// <summary>
    /// Ticks once per fixed update, and each step acts once whenever _aTimer drops below zero. A
    /// continue after a step change skips the yield, so the next step's countdown starts in the
    /// same tick; the step-2-to-3 change sets the timer to 0, so the first blink happens at once.
    /// </summary>
    IEnumerator AnimateWheelCourutine()
    {
        _aStep = 0;

        _aTimer = _aTimeStep0;
        _aPassedSlots = _aSlotsToPass;
        _aSelectedSlot = 0;
        _aBlinked = _aBlinkToBlink;

        while (true)
        {
            _aTimer -= Time.fixedDeltaTime;

            if (_aTimer < 0f)
            {
                if (_aStep == 0)
                {
                    SelectNextSlot();
                    _aTimer = _aTimeStep0;

                    if (_victorySlot != -1)
                    {
                        _aStep = 1;
                        continue;
                    }
                }

                if (_aStep == 1)
                {
                    SelectNextSlot();
                    _aTimer = _aTimeStep2;

                    // Step 1 advances until the highlight reaches the landing start; for example,
                    // with 12 slots and victory slot 3 it stops at slot 11.
                    if (SlotToAnimationStep2() == _aSelectedSlot)
                    {
                        _aStep = 2;
                        continue;
                    }
                }

                if(_aStep == 2)
                {
                    SelectNextSlot();
                    _aPassedSlots--;
                    // t runs 1/40, 2/40 … 40/40 as the slots pass.
                    float t = Mathf.Clamp((_aSlotsToPass - _aPassedSlots) / (float)_aSlotsToPass, 0f, 1f);
                    _aTimer = _aTimeStep0 + _slowdownCurve.Evaluate(t);

                    // After 40 moves from the landing start, the highlight sits on the victory
                    // slot.
                    if(_aPassedSlots == 0)
                    {
                        _aStep = 3;
                        _aTimer = 0f;
                        continue;
                    }
                }

                if(_aStep == 3)
                {
                    _aTimer = _aTimeStep3;
                    _aBlinked--;

                    BlinkLamps();

                    if(_aBlinked <= 0)
                    {
                        _aStep = 4;
                        continue;
                    }
                }

                if(_aStep == 4)
                {
                    _slotItems[_victorySlot].AnimateWin(_victoryId);
                    _lastSelected = _victorySlot;
                    // 99 matches no step, so the coroutine yields idly until it is stopped.
                    _aStep = 99;
                }
            }

            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Returns the slot from which 40 more moves land on _victorySlot: with 12 slots and victory 3,
    /// 3 - 40 % 12 = -1 wraps to 11, and 11 + 40 = 51, which is 3 modulo 12.
    /// </summary>
    int SlotToAnimationStep2()
    {
        int v = _victorySlot - (_aSlotsToPass % _slotItems.Count);
        if (v < 0)
        {
            v = _slotItems.Count +  v;
        }

        return v;
    }

    void BlinkLamps()
    {
        for(int i = 0; i < _slotItems.Count; i++)
        {
            // Lamps are on at even counts (14, 12, …), so they alternate on each blink tick.
            _slotItems[i].SetLight(_aBlinked % 2 == 0);
        }
    }

    /// <summary>
    /// Moves the highlight one slot forward, wrapping to 0, clears all slots, selects the new one
    /// and lights the slot just left.
    /// </summary>
    void SelectNextSlot()
    {
        _aSelectedSlot++;
        // prevSlot is the slot just left: on wrap, the last one.
        int prevSlot = _aSelectedSlot - 1;
        if (_aSelectedSlot >= _slotItems.Count)
        {
            _aSelectedSlot = 0;
            prevSlot = _slotItems.Count - 1;
        }

        ResetISlottems();
        _slotItems[_aSelectedSlot].SetSelected(true);
        _slotItems[prevSlot].SetLight(true);
    }

    public void OnAnimationDone()
    {
        // Rebuilds the wheel from the cached wheel data, which also refreshes tickets and
        // highlights _lastSelected again; _chachedServerData must already be set.
        ResetISlottems();
        UpdateControlsActive(true);
        OnServerRequest(_chachedServerData);
    }

    void StartWaitingResult()
    {
        _waitingResult = true;
        _waitngTimer = 10.0d;
    }

    void StopWaitingResult()
    {
        _waitingResult = false;
    }

    private void Update()
    {
        if (_waitingResult)
        {
            _waitngTimer -= Time.deltaTime;
            // After 10 s without a spin reply the window closes.
            if (_waitngTimer < 0.0d)
            {
                Singleton<UIManager>.Instance.HideWindow<RouletteWindow>(withoutShowing: false);
                StopWaitingResult();
            }
        }
    }

    /// <summary>
    /// Returns the first prize item with a matching id, or null.
    /// </summary>
    public RoulettePrizeItem GetPrizeItemById(int id_)
    {
        foreach (RoulettePrizeItem item in _prizeItemData)
        {
            if (item.IsHasId(id_)) return item;
        }

        return null;
    }

    void AlignCircle(bool init = false)
    {
        foreach (UIWidget w in _objectsOfCircle)
        {
            // Anchors left when prize items exist or init is set, and centres otherwise.
            w.SetAnchor((_prizeItemData.Count > 0 || init) ? _anchorLeft : _anchorCenter);
        }

        _objectTitle.SetActive(_prizeItemData.Count > 0);
    }

    public void OnPrizeTake(string type, string id)
    {
        Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>(null);
        // The reply value is ignored: the wheel data is reloaded in any case, rebuilding slots and
        // prizes, and the loading popup is hidden.
        Singleton<ServerAPIMng>.Instance.wheelPrizeRequest.RequestWheelPrize(type, id, (v) =>
        {
            Singleton<ServerAPIMng>.Instance.rouletteDataRequest.RequestWheelData(OnServerRequest);
            Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
        });
    }

    private void ReScaleObjects()
    {
        // For example, 1920x1080 gives about 1.78 and no scaling, while 1024x768 gives about 1.33
        // and a scale of about 0.76.
        float q = (float)Screen.width / (float)Screen.height;
        float r = 1f;
        if (q < _minumunUnscaledRatio)
        {
            r = q / _minumunUnscaledRatio;
        }

        for (var i = 0; i < _objectToScale.Count; i++)
        {
            _objectToScale[i].transform.localScale = new Vector3(r, r, r);
        }
    }
}
