using UnityEngine;

/// <summary>
/// One live instance per type, reachable through Instance. The constraint is MonoBehaviour, not
/// Singleton&lt;T&gt;, so any behaviour type (e.g. a window) can be looked up the same way.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			// Instances may be read before their Awake has run, and types that do not derive from
			// Singleton never register, so an unset instance is looked up among the live objects.
			if (_instance == null)
			{
				_instance = (T)FindObjectOfType(typeof(T));
			}
			return _instance;
		}
	}

	protected virtual void Awake()
	{
		_instance = this as T;
	}

	public virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
