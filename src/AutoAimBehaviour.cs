/*
 * Picks an auto-aim target near the player's first microbe and keeps a marker sprite over it. On a
 * timer, CalculateAutoAim clears the target and runs TryFindTarget over microbes, then over
 * spikes. The microbe result is passed into the spike pass, so a spike replaces it only if it is
 * at least as close. Each frame, LateUpdate moves this object onto the target and sizes the
 * sprite, or hides the sprite when there is no target. GetDestination reads the target directly,
 * so it only has meaning while IsHasTarget returns true.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoAimBehaviour : MonoBehaviour
{
    [SerializeField]
    private float effectMaxDistance;
    [SerializeField]
    private float effectMaxAngle = 30f;
    [SerializeField]
    private float effectRecalculateSeconds = 0.3f;
    [SerializeField]
    private float aimScale;

    [SerializeField]
    private SpriteRenderer sprite;
    [SerializeField]
    private TransformableBehaviour target;

    private Vector3 myNewPos;
    /// <summary>
    /// Scratch state for TryFindTarget, kept as fields and reset at the start of every call; values
    /// left from one call are not used by the next.
    /// </summary>
    private TransformableBehaviour tmpBeh;
    private float tmpDistance = float.MaxValue;
    private float tmpLastBehDistance = float.MaxValue;
    private float tmpLastTargetDistance = float.MaxValue;

    public bool IsHasTarget()
    {
        return target != null;
    }

    private void Awake()
    {
        sprite.enabled = false;
    }

    private void Start()
    {
        // The method is found by its string name, so renaming CalculateAutoAim stops the search
        // without any error; the first search runs one interval after Start, and until then the
        // target is null and the sprite stays hidden.
        InvokeRepeating("CalculateAutoAim", effectRecalculateSeconds, effectRecalculateSeconds);
    }

    private void LateUpdate()
    {
        if (target != null)
        {
            myNewPos = target.transform.position;
            // The marker sits 10 units along negative z from the target, at a different depth than
            // the target itself.
            myNewPos.z -= 10f;
            transform.position = myNewPos;

            // A microbe target sets the marker's scale to its model Size, so the marker grows with
            // the cell; spikes use the fixed aimScale.
            if(target is MicrobeBehaviour)
            {
                sprite.transform.localScale = Vector3.one * target.Model.Size;
            } else
            {
                sprite.transform.localScale = Vector3.one * aimScale;
            }
            sprite.enabled = true;
        } else
        {
            sprite.enabled = false;
        }
    }

    private Vector2 playerDir = new Vector2();
    private Vector2 rivalDir = new Vector2();
    private Vector3 rivalDirv3 = new Vector3(0, 0, 0);
    private void CalculateAutoAim()
    {
        // Clearing first means a target is never carried over between searches; with no player
        // microbes it stays null and LateUpdate hides the sprite.
        target = null;
        if (GameObjectFactory.Instance.PlayerMicrobes.Count == 0) return;

        target = TryFindTarget(GameObjectFactory._microbeBehaviours, GameObjectFactory.Instance.PlayerMicrobes[0], target);
        target = TryFindTarget(GameObjectFactory._spikeBehaviours, GameObjectFactory.Instance.PlayerMicrobes[0], target);
    }

    /// <summary>
    /// Returns the nearest candidate that passes four tests: it is not farther than lastTarget, it
    /// is strictly closer than effectMaxDistance, it lies inside the effectMaxAngle cone around the
    /// input direction, and it does not beat a closer pick already made. If no candidate passes,
    /// lastTarget is returned. Example: lastTarget is at 5; a cell at 4 is inside the cone and a
    /// cell at 3 is outside it, so the cell at 4 wins.
    /// </summary>
    private TransformableBehaviour TryFindTarget<T>(Dictionary<int, T> objectCollection, MicrobeBehaviour playerMicrobe, TransformableBehaviour lastTarget) where T: TransformableBehaviour
    {
        tmpBeh = null;
        tmpLastBehDistance = float.MaxValue;
        tmpLastTargetDistance = float.MaxValue;
        if (lastTarget != null)
        {
            tmpLastTargetDistance = Vector3.Distance(playerMicrobe.transform.position, lastTarget.transform.position);
        }

        foreach (KeyValuePair<int, T> item in objectCollection)
        {
            // The player's own cells and cells flagged IsMass are never candidates.
            if (item.Value is MicrobeBehaviour && ((item.Value as MicrobeBehaviour).IsMine || (item.Value as MicrobeBehaviour).IsMass))
            {
                continue;
            }

            tmpDistance = Vector3.Distance(playerMicrobe.transform.position, item.Value.transform.position);
            // Uses > rather than >=, so a candidate at exactly the previous target's distance can
            // still replace it.
            if (tmpDistance > tmpLastTargetDistance) continue;
            if (tmpDistance > tmpLastBehDistance) continue;

            if (tmpDistance >= effectMaxDistance) continue;

            // GetMoveVector is treated as a world point, so playerDir runs from the microbe toward
            // the input position.
            playerDir.Set(SimplePlayerInput.Instance.GetMoveVector().x - playerMicrobe.transform.position.x, SimplePlayerInput.Instance.GetMoveVector().y - playerMicrobe.transform.position.y);
            rivalDirv3 = item.Value.transform.position - playerMicrobe.transform.position;
            rivalDir = new Vector2(rivalDirv3.x, rivalDirv3.y);
            // Vector2.Angle is unsigned (0 to 180), so the cone spans effectMaxAngle on each side
            // of playerDir; with the default 30 the cone is 60 degrees wide.
            if (Vector2.Angle(playerDir, rivalDir) >= effectMaxAngle) continue;

            tmpBeh = item.Value;
            tmpLastBehDistance = tmpDistance;
        }

        if (tmpBeh != null)
        {
            return tmpBeh;
        }

        return lastTarget;
    }

    public Vector2 GetDestination()
    {
        return new Vector2(target.transform.position.x, target.transform.position.y);
    }
}
