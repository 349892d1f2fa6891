/*
 * Inspector-serializable settings that the rotation control reads for syncing and smoothing
 * rotations.
 */
using System;

[Serializable]
public class PhotonTransformViewRotationModel
{
    public enum InterpolateOptions
    {
        Disabled,
        RotateTowards,
        Lerp
    }

    public bool SynchronizeEnabled;
    public InterpolateOptions InterpolateOption = InterpolateOptions.RotateTowards;
    /// <summary>
    /// Degrees per second for RotateTowards; Lerp instead uses a per-second blend factor.
    /// </summary>
    public float InterpolateRotateTowardsSpeed = 180;
    public float InterpolateLerpSpeed = 5;
}
