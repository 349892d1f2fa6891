/*
 * Shows one purchasable shop item and forwards clicks on it. A click passes the item type to the
 * shop or the discount window controller, whichever the owner selects. The text fields show coins,
 * an optional benefit and a price.
 */
using UnityEngine;
using UnityEngine.UI;

public class InnapVisualIten : MonoBehaviour
{
    public enum Owner
    {
        shopWindow,
        discountWindow	
    };

    public ShopWindowController.VisualInnapType _type;

    public Text _textPriceOld;
    public Text _textPrice;
    public Text _textCoins;
    public Text _textBenefit;
    public Owner _owner;
    public void OnInnap()
    {
        switch (_owner)
        {
            case Owner.shopWindow:
                Singleton<ShopWindowController>.Instance.OnInnap(_type);
                break;
            case Owner.discountWindow:
                Singleton<DiscountWindowController>.Instance.OnInnap(_type);
                break;
        }
    }

    /// <summary>
    /// Shows placeholders until SetupInfo fills in real values, and hides the benefit label and the
    /// old price.
    /// </summary>
    public void Reset()
    {
        _textPrice.text = "...";
        _textBenefit.text = "...";
        _textCoins.text = "...";
        _textBenefit.gameObject.SetActive(false);

        // The old-price text may be unassigned on some items, so it is checked before use.
        if (_textPriceOld != null)
        {
            _textPriceOld.gameObject.SetActive(false);
        }
    }

    public void SetupInfo(int coins, string benefit, string price)
    {
        _textCoins.text = string.Format("{0}", coins);
        _textBenefit.text = string.Format("{0}", benefit);
        // An empty benefit hides its label; benefit must not be null.
        _textBenefit.gameObject.SetActive(benefit.Length > 0);
        _textPrice.text =string.Format("{0}", price);
    }

    /// <summary>
    /// A later Reset hides the old price again.
    /// </summary>
    public void SetupOldPrice(string price)
    {
        if (_textPriceOld != null)
        {
            _textPriceOld.gameObject.SetActive(true);
            _textPriceOld.text = price;
        }
     }
}
