/*
 * Empty singleton component that adds no members of its own.
 */
using UnityEngine;

public class GameControlsController1 : Singleton<GameControlsController1>
{
    
}
