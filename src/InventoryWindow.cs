/*
 * Hosts the inventory tabs. Awake builds one hidden instance per configured tab prefab, and
 * ChangeState shows the tab whose type matches curState, hides the others and disables that tab's
 * own button. While the window is visible, it keeps the button handlers and the hero's coin and
 * diamond listeners registered. OnShow adds them and OnHide removes the same set, then hides every
 * tab.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InventoryWindow : BaseWindow
{
    [SerializeField] UIButton avatarModeButton;
    [SerializeField] UIButton hatsModeButton;
    [SerializeField] UIButton tiesModeButton;
    [SerializeField] UIButton boostersModeButton;

    [SerializeField] UIButton closeButton;
    [SerializeField] UILabel coinsLabel;
    [SerializeField] UILabel diamondsLabel;

    [SerializeField] GameObject contentRoot;

    /// <summary>
    /// Links a tab type to its prefab; tab is filled in at Awake and hidden from the inspector.
    /// </summary>
    [Serializable]
    public class TabInfo
    {
        public InventoryWindowShowState type;
        [HideInInspector]
        public BaseWindowTab tab;
        public GameObject prefab;
    }
    [SerializeField] List<TabInfo> tabs;

    public enum InventoryWindowShowState
    {
        Avatars,
        Hats,
        Ties,
        Boosters
    }
    /// <summary>
    /// Serialized, so its inspector value is the default tab; it also keeps the last tab chosen,
    /// which is used when the window is reopened without arguments.
    /// </summary>
    [SerializeField] InventoryWindowShowState curState;
    
    public override void Awake()
    {
        base.Awake();
        
        // Every tab is built up front and deactivated, so switching tabs only shows and hides
        // existing objects.
        foreach (TabInfo ti in tabs)
        {
            GameObject go = NGUITools.AddChild(contentRoot, ti.prefab);
            ti.tab = go.GetComponent<BaseWindowTab>();
            NGUITools.SetActive(go, false);
        }
    }

    protected override void OnShow(BaseWindowOpenArgs args)
    {
        // When open arguments are given, their openState picks the tab; otherwise the remembered
        // curState is used.
        if (args != null)
        {
            InventoryWindowOpenArgs inventoryOpenArgs = args as InventoryWindowOpenArgs;
            this.ChangeState(inventoryOpenArgs.openState);
        }
        else {
            this.ChangeState(this.curState);
        }

        SubscribeToEvent(this.closeButton, this.closeButton.onClick, new EventDelegate.Callback(this.OnPressClose));

        SubscribeToEvent(this.avatarModeButton, this.avatarModeButton.onClick, new EventDelegate.Callback(this.OnPressAvatarMode));
        SubscribeToEvent(this.hatsModeButton, this.hatsModeButton.onClick, new EventDelegate.Callback(this.OnPressHatsMode));
        SubscribeToEvent(this.tiesModeButton, this.tiesModeButton.onClick, new EventDelegate.Callback(this.OnPressTiesMode));
        SubscribeToEvent(this.boostersModeButton, this.boostersModeButton.onClick, new EventDelegate.Callback(this.OnPressBoosterMode));

        Singleton<Hero>.Instance.TotalMoney.AddListenerOnChange(this.OnLevelCoinsChanged);
        Singleton<Hero>.Instance.TotalDiamonds.AddListenerOnChange(this.OnDiamondsChanged);

        // The listeners fire only on change, so the labels are filled once with the current
        // values.
        this.OnLevelCoinsChanged(Singleton<Hero>.Instance.TotalMoney.GetValue());
        this.OnDiamondsChanged(Singleton<Hero>.Instance.TotalDiamonds.GetValue());
    }

    protected override void OnHide()
    {
        UnSubscribeToEvent(this.closeButton, this.closeButton.onClick, new EventDelegate.Callback(this.OnPressClose));

        UnSubscribeToEvent(this.avatarModeButton, this.avatarModeButton.onClick, new EventDelegate.Callback(this.OnPressAvatarMode));
        UnSubscribeToEvent(this.hatsModeButton, this.hatsModeButton.onClick, new EventDelegate.Callback(this.OnPressHatsMode));
        UnSubscribeToEvent(this.tiesModeButton, this.tiesModeButton.onClick, new EventDelegate.Callback(this.OnPressTiesMode));
        UnSubscribeToEvent(this.boostersModeButton, this.boostersModeButton.onClick, new EventDelegate.Callback(this.OnPressBoosterMode));

        Singleton<Hero>.Instance.TotalMoney.RemoveListenerOnChange(this.OnLevelCoinsChanged);
        Singleton<Hero>.Instance.TotalDiamonds.RemoveListenerOnChange(this.OnDiamondsChanged);
        // Hiding the window also hides all tabs, whatever the current state.
        foreach (TabInfo ti in tabs)
            ti.tab.HideTab();
    }

    private void OnLevelCoinsChanged(int ch)
    {
        // The amount is formatted by a helper with the argument 5 before display.
        this.coinsLabel.text = StringUtils2.CreateNumericStringWithCutback(ch, 5);
    }

    private void OnDiamondsChanged(int ch)
    {
        this.diamondsLabel.text = StringUtils2.CreateNumericStringWithCutback(ch, 5);
    }

    private void OnPressAvatarMode()
    {
        this.ChangeState(InventoryWindowShowState.Avatars);
    }

    private void OnPressHatsMode()
    {
        this.ChangeState(InventoryWindowShowState.Hats);
    }

    private void OnPressTiesMode()
    {
        this.ChangeState(InventoryWindowShowState.Ties);
    }

    private void OnPressBoosterMode()
    {
        this.ChangeState(InventoryWindowShowState.Boosters);

    }

    private void OnPressClose()
    {
        Singleton<UIManager>.Instance.HideWindow<InventoryWindow>();
    }
    
    /// <summary>
    /// Buttons are updated before content, and the state is stored first because both steps read
    /// curState.
    /// </summary>
    public void ChangeState(InventoryWindowShowState newState)
    {
        this.curState = newState;
        this.UpdateButtonsState();
        this.UpdateContent();
    }

    private void UpdateContent()
    {
        // A tab is shown for each TabInfo whose type matches, so two entries with the same type
        // would both be visible.
        foreach (TabInfo ti in tabs)
            if (curState == ti.type)
                ti.tab.ShowTab();
            else
                ti.tab.HideTab();
    }

    private void UpdateButtonsState()
    {
        // The active tab's button is disabled, so it cannot be pressed again; every other tab
        // button stays enabled.
        this.avatarModeButton.isEnabled = (this.curState != InventoryWindowShowState.Avatars);
        this.hatsModeButton.isEnabled = (this.curState != InventoryWindowShowState.Hats);
        this.tiesModeButton.isEnabled = (this.curState != InventoryWindowShowState.Ties);
        this.boostersModeButton.isEnabled = (this.curState != InventoryWindowShowState.Boosters);
    }
}
