/*
 * Applies a bonus item's server snapshot to its model and, when the bonus is collected, queues its
 * pull-in animation in DieHelper.
 */
using System;
using Assets.Scripts;

public class BonusBehavior : Behavior
{
    public int minLevel;
    public long Type;
    public int? ItemOwner;

    public int Percentage { get; protected set; }

    public void OnRecieveDataFromServer(BonusNetworkData data)
    {
        Model.Position = data.Position;
        ItemOwner = data.ItemOwner;
        Type = (long)data.Type;
        // The config lookup uses the Type set on the line above, so these two lines must stay in
        // this order.
        minLevel = BonusConfigMng.GetBonusConfig(Type).minLevel;

        //visual init
        ((VisualBonus)Model.Visual).UpdateBonusImage();

        Percentage = data.Percentage;
    }
    
    public bool IsDiamond()
    {
        return Type == (long)BonusType.diamond;
    }

    public override void MoveToTargetAndDestoroySelf(TransformableBehaviour target)
    {
        // The initial speed is 0, so the bonus starts from rest and DieHelper accelerates it
        // toward the collector.
        DieHelper.Instance.Add(Model, target, _bonusDie_WaitTime, _bonusDie_MoveTime, _bonusDie_SpeedFactor, 0f);
    }
}
