/*
 * Base for scene objects that can animate toward a target and destroy themselves; subclasses
 * implement that move, and the fixed timing and speed values per kind of object are shared with
 * them.
 */
using UnityEngine;

public abstract class Behavior : MonoBehaviour
{
    protected static readonly float _bonusDie_MoveTime = 0.5f;
    protected static readonly float _bonusDie_WaitTime;
    protected static readonly float _bonusDie_SpeedFactor = 155f;

    protected static readonly float _foodDie_MoveTime = 0.5f;
    protected static readonly float _foodDie_WaitTime;
    protected static readonly float _foodDie_SpeedFactor = 155f;

    protected static readonly float _microbeDie_MoveTime = 3.0f;
    protected static readonly float _microbeDie_WaitTime;
    protected static readonly float _microbeDie_SpeedFactorPerSize = 45.0f;

    // Reference to the model component		    
    private Model _model;

    public Model Model
    {
        get
        {
            return _model;
        }
    }

    public virtual void Awake()
    {
        // Caches the Model on the same GameObject, so Model stays unset until Awake runs;
        // subclasses that override Awake must call this base.
        _model = GetComponent<Model>();
    }

    public abstract void MoveToTargetAndDestoroySelf(TransformableBehaviour target);

    public virtual void OnDestroy()
    {
    }
}
