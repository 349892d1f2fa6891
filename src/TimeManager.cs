using UnityEngine;
using System;

/// <summary>
/// Caches Unix seconds so repeated reads within one frame cost a single clock query.
/// </summary>
public class TimeManager : MonoBehaviour 
{
	public static bool _needUpdate = true;
	private static int _timestamp = 0;
	
	public static int Timestamp
	{
		get
		{
			if(_needUpdate)
			{
				// The int cast holds seconds up to 2^31-1, past which it overflows.
				_timestamp = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
				_needUpdate = false;
			}
			
			return _timestamp;
		}
	}
	
	public void Update() 
	{
		_needUpdate = true;
	}
}
