/*
 * Adds GetActive to GameObject, true when it is active in the hierarchy.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}
