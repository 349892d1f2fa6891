/*
 * Network-driven projectile that keeps its server Id and moving flag and is absorbed through
 * DieHelper.
 */
using System;

public class BulletBehavior : TransformableBehaviour
{
    public static string Type = "BulletBehavior";

    public int Id { get; protected set; }


    public bool? Moving;

    public override void MoveToTargetAndDestoroySelf(TransformableBehaviour target)
    {
        // The pull starts at the magnitude of the summed velocities of bullet and target, and the
        // speed factor is scaled by the target's size.
        DieHelper.Instance.Add(Model, target, _microbeDie_WaitTime, _microbeDie_MoveTime, _microbeDie_SpeedFactorPerSize * target.Model.Size, (target.Speed + Speed).magnitude);
    }

    public override void OnRecieveDataFromServer(TransformableNetworkData data, int timestamp)
    {
        Id = data.Id;
        // Id is stored before the base class applies the rest of the snapshot.
        base.OnRecieveDataFromServer(data, timestamp);
    }

    public void UpdateMovingState(bool moving_)
    {
        ((VisualBullet) Model.Visual).UpdateState(moving_);

        // The visual is updated before Moving is stored, so Moving keeps the value the visual was
        // last given.
        Moving = moving_;
    }
}
