/*
 * Holds one object's server update; null optional fields mean not sent.
 */
using UnityEngine;

public class TransformableNetworkData
{
    public int Id;
    public Vector2 Position;
    public float? Size;

    public int? KillerId;
    public int? CreatorId;
}
