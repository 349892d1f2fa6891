/*
 * Renders one stage title, which is a label and a button, in one of two states. Normal shows
 * underlined text in the normal color. Hover shows plain text in the hover color with an outline
 * effect. SetupText and SetupState each store their part and then redraw from both.
 */
using UnityEngine;

public class RoulettePrizeTitle : MonoBehaviour
{
    private const string MASK_NORMAL = "[u]{0}[/u]";
    private const string MASK_HOVER = "{0}";

    [SerializeField]
    private Color _colorNormal;

    [SerializeField]
    private Color _colorHover;

    private string _text;
    private Type _type;

    public enum Type
    {
        normal,
        hover
    }

    public void SetupText(string text_)
    {
        _text = text_;

        UpdateText();
    }

    public void SetupState(Type type_)
    {
        _type = type_;

        UpdateText();
    }

    private void UpdateText()
    {
        UILabel label = GetComponent<UILabel>();
        label.text = string.Format(_type == Type.normal ? MASK_NORMAL : MASK_HOVER, _text);
        label.color = _type == Type.normal ? _colorNormal : _colorHover;
        // The button's default color is kept in step with the label, so the button tint matches
        // the state.
        GetButton().defaultColor = _type == Type.normal ? _colorNormal : _colorHover;
        label.effectStyle = _type == Type.normal ? UILabel.Effect.None : UILabel.Effect.Outline8;
    }

    public UIButton GetButton()
    {
        return GetComponent<UIButton>();
    }
}
