/// <summary>
/// Spikes skip the DieHelper animation and destroy their model at once when absorbed;
/// SpikeNetworkData adds no fields.
/// </summary>
public class SpikeBehaviour : TransformableBehaviour
{
    public override void MoveToTargetAndDestoroySelf(TransformableBehaviour target)
    {
        Model.Destroy();
    }
}

public class SpikeNetworkData : TransformableNetworkData
{
}
