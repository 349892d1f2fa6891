/*
 * Models a push that fades over time: a direction Vector, remaining and initial Duration, and a
 * Power that tapers as Duration shrinks.
 */
using UnityEngine;

public struct Acceleration
{
	public static readonly Acceleration zero = new Acceleration (0, Vector2.zero, 0);
	public float Duration; 
	public readonly float InitialDuration;
	public float Factor { get { return InitialDuration > 0 ? Duration / InitialDuration : 0; } }
	readonly float InitialPower;
	/// <summary>
	/// Returns 0 for zero InitialDuration and full InitialPower while more than 0.6 of the duration
	/// remains. Below that it returns factor squared times 2.7 times InitialPower, so factor 0.5
	/// gives 0.675 × InitialPower.
	/// </summary>
	public float Power { get 
		{ 
            if(InitialDuration ==0 ) return 0;
			float factor = Duration / InitialDuration;
			return factor > 0.6f ? InitialPower : (factor > 0.8 ? 0.1f : factor * factor * 2.7f *InitialPower );
		} 
	}
	public Vector2 Vector;
	public Acceleration(float duration, Vector2 vector, float power )
	{
		InitialDuration = duration;
		Duration = duration;
		Vector = vector;
		InitialPower = power;
	}
}
