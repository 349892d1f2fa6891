using UnityEngine;
using System;

/// <summary>
/// Caches Unix milliseconds so repeated reads within one frame cost a single clock query.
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
				// Milliseconds, as every reader takes them. They wrap around in an int, so only the
				// difference of two readings means anything.
				_timestamp = (int)(long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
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
