/*
 * One prize cell in a chest result list. A caller first clears it with Reset, then fills it in one
 * of two ways: as a resource or booster with a count, or from a chest content model with a
 * rarity-coloured title. The icon is requested from ResourcesManager and applied in a callback, so
 * it can appear after the labels and backgrounds are already set.
 */
using UnityEngine;

public class ChestPrizeWidget : MonoBehaviour
{
    const string TXT_LOT = "Часто";
    const string TXT_MID = "Средне";
    const string TXT_LITTLE = "Немного";
    /// <summary>
    /// Count label format: a count of 5 is shown as "#5".
    /// </summary>
    const string MASK_COUNT = "#{0}";

    [SerializeField] private GameObject _backgroundExtraNormal;
    [SerializeField] private GameObject _backgroundEpic;
    [SerializeField] private UILabel _labelTitle;
    [SerializeField] private UILabel _labelCount;
    [SerializeField] private UITexture _iconTexture;

    [SerializeField] private Color _colorTextEpic;
    [SerializeField] private Color _colorTextNormal;

    /// <summary>
    /// Hides both backgrounds and both labels and drops the icon, so a pooled widget keeps nothing
    /// from its previous use. ChestResultWindow calls it right after spawning, before any Settup
    /// method.
    /// </summary>
    public void Reset()
    {
        _backgroundExtraNormal.SetActive(false);
        _backgroundEpic.SetActive(false);
        _labelTitle.text = string.Empty;
        _labelCount.text = string.Empty;
        _labelTitle.gameObject.SetActive(false);
        _labelCount.gameObject.SetActive(false);
        _iconTexture.mainTexture = null;
    }

    /// <summary>
    /// Shows the count label and the normal background, then asks ResourcesManager for the icon by
    /// item name; the icon is applied when the callback fires.
    /// </summary>
    public void SettupResource(string item, int count)
    {
        _labelCount.gameObject.SetActive(true);
        _labelCount.text = string.Format(MASK_COUNT, count);
        _backgroundExtraNormal.SetActive(true);
        Singleton<ResourcesManager>.Instance.GetResourseTexture(item, SettupIconTexture);
    }

    /// <summary>
    /// Works like SettupResource, but item must be a numeric booster id: long.Parse throws on text
    /// that is not an integer, such as "coins".
    /// </summary>
    public void SettupBooster(string item, int count)
    {
        _labelCount.gameObject.SetActive(true);
        _labelCount.text = string.Format(MASK_COUNT, count);
        _backgroundExtraNormal.SetActive(true);
        Singleton<ResourcesManager>.Instance.GetBoosterTexture(long.Parse(item), SettupIconTexture);
    }

    /// <summary>
    /// The icon source is chosen by priority: a non-empty resourceId wins over boosterId, and with
    /// both empty no icon is requested. Epic rarity switches the title to the epic colour and shows
    /// the epic background; any other rarity uses the normal colour and hides it. The count label
    /// stays hidden on this path.
    /// </summary>
    public void Settup(ChestContentModel model_)
    {
        if (model_.resourceId != null && model_.resourceId.Length > 0)
        {
            Singleton<ResourcesManager>.Instance.GetResourseTexture(model_.resourceId, SettupIconTexture);
        }
        else if (model_.boosterId != null && model_.boosterId.Length > 0)
        {
            Singleton<ResourcesManager>.Instance.GetBoosterTexture(long.Parse(model_.boosterId), SettupIconTexture);
        }
        _labelTitle.gameObject.SetActive(true);
        _labelTitle.text = model_.amountName;
        _labelTitle.color = model_.rarity == ChestContentRarity.epic? _colorTextEpic : _colorTextNormal;
        _backgroundEpic.SetActive(model_.rarity == ChestContentRarity.epic);
    }


    /// <summary>
    /// Callback for both texture requests; fixedAspect keeps the icon's proportions inside the
    /// UITexture.
    /// </summary>
    private void SettupIconTexture(Texture t)
    {
        _iconTexture.mainTexture = t;
        _iconTexture.fixedAspect = true;
    }
}
