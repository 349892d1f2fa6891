/*
 * Keeps the GameObject this component sits on alive across scene loads.
 */
using UnityEngine;

public class ImmortalBehaviour : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
