/*
 * Runs the ties tab as a scroll list of TieWindowItem built from the tie upgrade chain, starting
 * at the worn tie. When no tie is worn, the list starts with a "no tie" entry and then the first
 * tie of branch 1. Hiding the tab recycles every item. A successful upgrade rebuilds the list, so
 * the worn and next states follow the new worn tie.
 */
using UnityEngine;
using System.Collections.Generic;

public class TiesInventoryWindowTab : BaseWindowTab
{
    [SerializeField] private GameObject scrollItemPrefab;

    [SerializeField] private UIGrid scrollContent;
    [SerializeField] private UIScrollView scrollView;

    [SerializeField] private List<TieWindowItem> scrollItems = new List<TieWindowItem>();

    /// <summary>
    /// Empty override, so the base Awake does not run for this tab.
    /// </summary>
    protected override void Awake()
    { }

    protected override void OnShowTab()
    {
        // A rebuild happens only when the list is empty; since OnHideTab empties it, each show
        // after a hide builds a fresh list.
        if (this.scrollItems.Count == 0)
            this.SetupScroll();
        else
        {
            foreach (TieWindowItem swi in this.scrollItems)
                swi.UpdateInfo();
        }

    }

    protected override void OnHideTab()
    {
        foreach (TieWindowItem swi in this.scrollItems)
        {
            swi.Remove();
            swi.Recycle();
        }
        this.scrollItems.Clear();
    }

    /// <summary>
    /// Adds one item per tie, following upgradeTo from the start tie, until a tie with upgradeTo of
    /// 0 or less. Ties before the worn tie are not listed. Example: worn "3" upgrades to 4, and 4
    /// has upgradeTo 0, so the list is 3 then 4.
    /// </summary>
    private void SetupScroll()
    {
        string wearedTieDefId = Singleton<PlayerModelManager>.Instance.tiesModel.wearedTieId;
        if (string.IsNullOrEmpty(wearedTieDefId))
        {
            GameObject scrollItemGO = this.scrollItemPrefab.Spawn(this.scrollContent.transform);
            scrollItemGO.transform.localScale = Vector3.one;
            TieWindowItem scrollItem = scrollItemGO.GetComponent<TieWindowItem>();
            scrollItem.SetupFirstTie(this);
            this.scrollItems.Add(scrollItem);
            wearedTieDefId = Singleton<DefinitionsManager>.Instance.tiesDefinitions.GetFirstTieIdForBranch(1);
        }

        TieDefinition curtiedef = Singleton<DefinitionsManager>.Instance.tiesDefinitions.ties[wearedTieDefId];

        // The 1000 limit bounds the walk if the chain ever loops back on itself.
        for (int i = 0; i < 1000; ++i)
        {
            GameObject scrollItemGO = this.scrollItemPrefab.Spawn(this.scrollContent.transform);
            scrollItemGO.transform.localScale = Vector3.one;
            TieWindowItem scrollItem = scrollItemGO.GetComponent<TieWindowItem>();
            scrollItem.Setup(wearedTieDefId, this);
            scrollItem.UpdateInfo();
            this.scrollItems.Add(scrollItem);
            // The current item is added before the check, so the last tie in the chain is
            // included.
            if (curtiedef.upgradeTo <= 0)
                break;
            wearedTieDefId = curtiedef.upgradeTo.ToString();
            curtiedef = Singleton<DefinitionsManager>.Instance.tiesDefinitions.ties[wearedTieDefId];
        }

        this.scrollContent.enabled = true;
        scrollView.ResetPosition();
    }

    public void ReInitTab()
    {
        foreach (TieWindowItem swi in this.scrollItems)
        {
            swi.Remove();
            swi.Recycle();
        }
        this.scrollItems.Clear();
        
        this.SetupScroll();
    }

    /// <summary>
    /// With no worn tie, the pressed tie's id is sent. Otherwise the worn tie's id is sent,
    /// whichever item was pressed.
    /// </summary>
    public void OnPressUpgrade(string defId)
    {
        Singleton<UIManager>.Instance.ShowPopup<LoadingWindow>();

        if (string.IsNullOrEmpty(Singleton<PlayerModelManager>.Instance.tiesModel.wearedTieId))
            Singleton<ServerAPIMng>.Instance.upgradeTieRequest.UpgradeTie(defId, this.OnUpgradeTie);
        else
            Singleton<ServerAPIMng>.Instance.upgradeTieRequest.UpgradeTie(Singleton<PlayerModelManager>.Instance.tiesModel.wearedTieId, this.OnUpgradeTie);
    }

    /// <summary>
    /// The loading popup is removed on any result; the list is rebuilt only on success.
    /// </summary>
    private void OnUpgradeTie(UpgradeTieServerRequestArgs args)
    {
        Singleton<UIManager>.Instance.HidePopup<LoadingWindow>();
        if (args.isSuccess)
            this.ReInitTab();
    }
}
