/*
 * Inspector-serializable scale settings; by default interpolation is Disabled and the lerp speed
 * is 0.
 */
using System;

[Serializable]
public class PhotonTransformViewScaleModel
{
    public enum InterpolateOptions
    {
        Disabled,
        MoveTowards,
        Lerp
    }

    public bool SynchronizeEnabled;
    public InterpolateOptions InterpolateOption;
    /// <summary>
    /// At 0, Lerp mode keeps the current scale unchanged.
    /// </summary>
    public float InterpolateLerpSpeed;
    public float InterpolateMoveTowardsSpeed = 1;
}
