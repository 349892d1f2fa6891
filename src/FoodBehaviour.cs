/*
 * Positions a food item from server data and, when it is eaten, queues it in DieHelper to fly from
 * rest into the eater.
 */
using Assets.Scripts;

public class FoodBehaviour : Behavior
{
    public void OnRecieveDataFromServer(FoodNetworkData data)
    {
        Model.Position = data.Position;
    }

    public override void MoveToTargetAndDestoroySelf(TransformableBehaviour target)
    {
        DieHelper.Instance.Add(Model, target, _foodDie_WaitTime, _foodDie_MoveTime, _foodDie_SpeedFactor, 0f);
    }
}
