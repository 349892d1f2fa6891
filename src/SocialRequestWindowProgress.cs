using UnityEngine;

public class SocialRequestWindowProgress : MonoBehaviour
{
    private const float FILL_SIZE  = 720;
    private const float FILL_START = -FILL_SIZE / 2;

    [SerializeField]
    private UIPanel _progress;

    [SerializeField]
    private UILabel _textProgress;

    [SerializeField]
    private UILabel _textButton;

    [SerializeField]
    private GameObject _divNotEnougt;

    [SerializeField]
    private GameObject _divTakeGift;

    public void Setup (int current, int max)
    {
        // Clamping to [0, max] keeps the remaining count non-negative and lets the gift section
        // show exactly when the goal is reached.
        current = Mathf.Min (current, max);
        current = Mathf.Max (current, 0);

        NGUITools.SetActive (_divNotEnougt, current != max);
        NGUITools.SetActive (_divTakeGift, current == max);

        _textProgress.text = string.Format ("{0}/{1}", current, max);
        LangStorage.Translate ("[vkRequest_gift_btn]", (v) => { _textButton.text = v.Replace ("#n", string.Format ("{0}", max - current)); });

        // Offset runs from -360 (empty) to +360 (full); a 3/6 fill gives -360 + 720*0.5 = 0. The
        // clamp keeps it within range even if max is negative; a max of zero shows full.
        _progress.clipOffset = new Vector2 (FILL_START + FILL_SIZE * Mathf.Clamp(max != 0 ? (float)current / max : 1, 0, 1), 0);
    }
}
