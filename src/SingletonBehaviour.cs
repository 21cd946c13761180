/*
 * Base for MonoBehaviours that keep one static instance per type T. The slot is set in Awake and
 * cleared in OnDestroy, and Instance logs an error when it is read while empty.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : SingletonBehaviour<T>
{
	private static T s_instance;

	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				LogErrorWithLocation("expected instance of " + typeof(T));
			}
			return s_instance;
		}
	}

	public static bool HasInstance
	{
		get
		{
			return s_instance != null;
		}
	}

	protected virtual void Awake()
	{
		if (s_instance != null)
		{
			LogErrorWithLocation("expected no other " + typeof(T) + " around, but found " + s_instance);
		}
		// A second instance logs an error but still takes the slot, so Instance then returns the
		// newer one.
		s_instance = (T)this;
	}

	protected virtual void OnDestroy()
	{
		// The slot is cleared only when it holds this instance, so a live one that took over stays.
		if (s_instance != this)
		{
			LogErrorWithLocation("expected " + gameObject + " to be only T on destroy, but also found" + s_instance);
		}
		else
		{
			s_instance = null;
		}
	}

	private static void LogErrorWithLocation(string msg)
	{
		Debug.LogError(msg + ": " + HelperFuncs.GetLocation(10));
	}
}
