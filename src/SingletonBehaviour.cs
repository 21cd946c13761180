using UnityEngine;

/// <summary>
/// Base for scene objects with one live instance per concrete type T.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
	private static T s_instance;

	public static T Instance
	{
		get
		{
			if (SingletonBehaviour<T>.s_instance == null)
			{
				// Only logs the missing instance; the getter still returns null.
				SingletonBehaviour<T>.LogErrorAndQuit("expected instance of " + typeof(T));
			}
			return SingletonBehaviour<T>.s_instance;
		}
	}

	public static bool HasInstance
	{
		get
		{
			return SingletonBehaviour<T>.s_instance != null;
		}
	}

	protected virtual void Awake()
	{
		// A second instance logs but then replaces the first as the stored instance.
		if (SingletonBehaviour<T>.s_instance != null)
		{
			SingletonBehaviour<T>.LogErrorAndQuit("expected no other " + typeof(T) + " around, but found " + SingletonBehaviour<T>.s_instance);
		}
		SingletonBehaviour<T>.s_instance = (T)this;
	}

	protected virtual void OnDestroy()
	{
		// The slot is cleared only when it holds this instance, so a live one that took over stays.
		if (SingletonBehaviour<T>.s_instance != this)
		{
			SingletonBehaviour<T>.LogErrorAndQuit("expected " + base.gameObject + " to be only T on destroy, but also found" + SingletonBehaviour<T>.s_instance);
		}
		else
		{
			SingletonBehaviour<T>.s_instance = (T)((object)null);
		}
	}

	private static void LogErrorAndQuit(string msg)
	{
		Debug.LogError(msg + ": " + HelperFuncs.GetLocation(10));
	}
}
