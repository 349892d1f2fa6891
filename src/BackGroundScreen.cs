/*
 * Background screen window whose only behaviour of its own is switching the serialized bubbles
 * object on or off through NGUITools.
 */
using UnityEngine;

public class BackGroundScreen : BaseWindow
{
    [SerializeField] private GameObject bubbles;

    public override void Awake()
    {
        base.Awake();

    }

    protected override void OnShow(BaseWindowOpenArgs args)
    {
    }

    protected override void OnHide()
    {
    }

    public void SetBubblesVisibility(bool isVisible)
    {
        NGUITools.SetActive(bubbles, isVisible);
    }
}
