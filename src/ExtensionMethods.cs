/*
 * Small generic helpers: counting how often each value occurs, copying a component's declared
 * members by reflection, parsing strings to enums, and a depth-first search for a named child
 * transform. CountElementsByType builds on IncrementCount, and IsPartOfEnum builds on ToEnum by
 * treating any parse exception as a no.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;



public static class IDictionaryExtensionMethods {
		
	public static void IncrementCount<T>(this IDictionary<T, int> dictionary, T key) {
		int initialCount;
		// TryGetValue leaves initialCount at 0 for a missing key, so the first call for a key
		// stores 1.
		dictionary.TryGetValue(key, out initialCount);
		dictionary[key] = initialCount + 1;
	}	
}

public static class IListExtensionMethods {
	
	public static Dictionary<T, int> CountElementsByType<T>(this IList<T> elements) {
		Dictionary<T, int> elementCount = new Dictionary<T, int>();
		foreach(T value in elements) {
			elementCount.IncrementCount<T>(value);
		}
		return elementCount;
	}
}

public static class ComponentExtensionMethods {
	
	public static void CopyFrom<T>(this Component dest, T source) where T : Component
	{
		var type = dest.GetType();
		if (type != source.GetType()) { 
			Debug.LogError("CopyPropertiesAndFields: trying to copy different component types! ("+type.Name+"!="+source.GetType().Name+")");
			return; 
		}
		// DeclaredOnly limits the copy to members declared on the concrete type; members inherited
		// from base classes, Component's own included, are not copied.
		var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		var properties = type.GetProperties(flags);
		foreach (var prop in properties) {
			if (!prop.CanWrite) continue;
			try {
				prop.SetValue(dest, prop.GetValue(source, null), null);
			}
			catch {
				// A property whose getter or setter throws is skipped, but the field loop below
				// has no such guard, so a failing field set propagates to the caller.
				continue;
			}
		}
		var fields = type.GetFields(flags);
		foreach (var field in fields) {
			field.SetValue(dest, field.GetValue(source));
		}
	}
}

public static class StringExtensionMethods
{
	public static T ToEnum<T> (this string value, bool ignoreCase)
	{
		return (T)Enum.Parse (typeof(T), value, ignoreCase);
	}
	
	public static bool IsPartOfEnum<T> (this string value, bool ignoreCase = false)
	{
		try {
			// Enum.Parse also accepts numeric strings such as "5" even when no member has that
			// value, so those count as part of the enum here.
			T enumName = value.ToEnum<T>(ignoreCase);
		}
		catch {
			return false;
		}
		
		return true;
	}
}

public static class TransformExtensionMethods
{
	public static Transform FindDeepChild(this Transform theParent, string childName)
	{
		// Find only resolves a name or path under this transform's direct children, so on a miss
		// the loop recurses into each child in order and returns the first match found
		// depth-first.
		var result = theParent.Find(childName);
		if (result != null){ 
			return result;
		}
		foreach(Transform child in theParent)
		{
			result = child.FindDeepChild(childName);
			if (result != null){ 
				return result;	
			}
		}
		return null;
	}
	
}
