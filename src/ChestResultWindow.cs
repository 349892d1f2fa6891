/*
 * Window that lists the prizes of an opened chest. OnShow first recycles the widgets left from the
 * previous show and rebinds the two buttons. It then spawns one pooled ChestPrizeWidget per prize,
 * in this order: coins, diamonds, each wallet entry, each item. The widgets are kept in _prizes so
 * that the next Reset can return them to the pool. The chest image loads remotely and is applied
 * in a callback, and both buttons simply hide the window.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChestResultWindow : BaseWindow
{
    [SerializeField] private UIButton _buttonClose;
    [SerializeField] private UIButton _buttonOk;
    [SerializeField] private UITexture _chestTexture;
    [SerializeField] private UILabel _labelTitle;
    [SerializeField] private GameObject _prefabPrizeItem;
    [SerializeField] private GameObject _containerPrizes;
    [SerializeField] private UIGrid _containerAligment;

    /// <summary>
    /// Widgets spawned during the current show; Reset recycles exactly these and then empties the
    /// list.
    /// </summary>
    private List<ChestPrizeWidget> _prizes = new List<ChestPrizeWidget>();

    /// <summary>
    /// Non-null args must be a ChestResultWindowOpenArgs, or the cast throws. With null args or
    /// null contents, the window still opens with its buttons bound but shows no prizes.
    /// </summary>
    protected override void OnShow(BaseWindowOpenArgs args)
    {
        ChestPrizeResultModel model = null;
        if (args != null)
        {
            model = ((ChestResultWindowOpenArgs)args)._model;
        }
        else
        {
            Debug.LogError("ChestResultWindow no args");
        }
        // Reset runs before the handlers are added, so after repeated shows each button's onClick
        // still holds one delegate.
        Reset();
        _chestTexture.mainTexture = null;

        _buttonClose.onClick.Add(new EventDelegate(OnButtonClose));
        _buttonOk.onClick.Add(new EventDelegate(OnButtonOk));

        if (model == null || model.contents == null)
        {
            Debug.LogError("ChestResultWindow.ChestPrizeResultModel content null");
            return;
        }
        // Coins and diamonds each get a widget only when the amount is positive; zero or a
        // negative amount adds nothing.
        if (model.contents.resources.coins > 0)
        {
            ChestPrizeWidget prize = CreatePrizeObject();
            prize.SettupResource("coins", model.contents.resources.coins);
        }

        if (model.contents.resources.diamonds > 0)
        {
            ChestPrizeWidget prize = CreatePrizeObject();
            prize.SettupResource("diamonds", model.contents.resources.diamonds);
        }

        if (model.contents.wallet != null)
        {
            // Wallet entries are read by position with ElementAt on Keys and Values, which relies
            // on both enumerating in the same order so that key i pairs with value i.
            for (int i = 0; i < model.contents.wallet.Count; i++)
            {
                ChestPrizeWidget prize = CreatePrizeObject();
                prize.SettupResource(model.contents.wallet.Keys.ElementAt(i), model.contents.wallet.Values.ElementAt(i));
            }
        }
        if (model.contents.items != null)
        {
            for (int i = 0; i < model.contents.items.Count; i++)
            {
                ChestPrizeWidget prize = CreatePrizeObject();
                // Items go through SettupBooster, so each item's resourceId must parse as a long.
                prize.SettupBooster(model.contents.items[i].resourceId, model.contents.items[i].amount);
            }
        }
        // The grid is enabled only after every widget has been spawned, so its layout covers all
        // of them.
        _containerAligment.enabled = true;
        _labelTitle.text = model.message;
        SpriteRemoteManager.SetupRemoteSprite(model.image_small, SettupChestTexture);
    }

    protected override void OnHide()
    {

    }

    /// <summary>
    /// Remote-sprite callback; the url argument is not used.
    /// </summary>
    private void SettupChestTexture(Sprite s, string url)
    {
        _chestTexture.mainTexture = s.texture;
        _chestTexture.fixedAspect = true;
    }

    /// <summary>
    /// Spawns from the pool under the prize container, then forces scale 1 and clears the widget,
    /// because a recycled object can keep an earlier scale or content.
    /// </summary>
    private ChestPrizeWidget CreatePrizeObject()
    {
        GameObject obj = ObjectPoolExtensions.Spawn(_prefabPrizeItem, _containerPrizes.transform);
        ChestPrizeWidget prize = obj.GetComponent<ChestPrizeWidget>();
        obj.transform.localScale = new Vector3(1, 1, 1);
        prize.Reset();
        _prizes.Add(prize);
        return prize;
    }

    /// <summary>
    /// Besides recycling, this clears both buttons' onClick lists, which drops the handlers added
    /// by earlier shows.
    /// </summary>
    private void Reset()
    {
        for (int i = 0; i < _prizes.Count; i++)
        {
            ObjectPoolExtensions.Recycle(_prizes[i].gameObject);
        }
        _prizes.Clear();
        _buttonClose.onClick.Clear();
        _buttonOk.onClick.Clear();
    }

    private void OnButtonClose()
    {
        Singleton<UIManager>.Instance.HideWindow<ChestResultWindow>();
    }

    private void OnButtonOk()
    {
        Singleton<UIManager>.Instance.HideWindow<ChestResultWindow>();
    }
}
