using System;
using UnityEngine;

/// <summary>
/// Keeps a hash of the guarded values. Any change made outside ModifyValue makes the recomputed
/// hash differ from the stored one.
/// </summary>
public class DataAntiCheating
{
	string data = string.Empty;
	/// <summary>
	/// Static, so once any instance detects cheating, every instance refuses further modifications.
	/// </summary>
	static bool isCheating;
	DateTime latestGetterTime = DateTime.MinValue;
	string systemNickname;
	Func<string> hashGenerator;
	bool computingHash;
	bool initialized;

	public DataAntiCheating(string systemNickname, Func<string> hashGenerator)
	{
		this.systemNickname = systemNickname;
		this.hashGenerator = hashGenerator;
	}

	public void ModifyValue(string valueNickname, Action modifyValueCallback)
	{
		if (isCheating) // error has been already triggered, we won't touch anything more and exit
			return;

		// Checks before writing, so a tampered value is never re-hashed into the stored hash.
		CheckCheating("set_" + valueNickname, false);
		if (!isCheating) // if the current check doesn't reveal cheating we can update the data
		{
			modifyValueCallback();
			UpdateStoredHash();
		}
	}

	public void CheckCheating(string valueNickname, bool isGetter = true)
	{
		// hashGenerator may read guarded getters that call back into this method, and this flag
		// stops that recursion.
		if (computingHash)
			return;

		// getters are checked at most once every 500 ms because the check is slow
		if (isGetter)
		{
			if ((DateTime.Now - latestGetterTime).TotalMilliseconds < 500)
				return;

			latestGetterTime = DateTime.Now;
		}

		// The first check stores the current hash, so it passes.
		if (!initialized)
		{
			initialized = true;
			UpdateStoredHash();
		}

		if (data != ComputeHash())
		{
			isCheating = true;

			var message = systemNickname + " tried to cheat: " + valueNickname;

			if (MetaGame.HasInstance)
				MetaGame.Instance.avoidSaving = true;

			if (UIManager.HasInstance)
				UIManager.Instance.ShowAntiCheatPopup(message);

			throw new Exception(message);
		}
	}

	public long FastHash(string str)
	{
		// Arithmetic wraps modulo 2^64, so the cast to long can give a negative result.
		ulong hash = 3074457345618258791ul;

		for (int i=0; i<str.Length; i++)
		{
			hash += str[i];
			hash *= 3074457345618258799ul;
		}

		return (long) hash;
	}

	public void UpdateStoredHash()
	{
		data = ComputeHash();
	}

	string ComputeHash()
	{
		computingHash = true;
		string result = hashGenerator();
		computingHash = false;
		return result;
	}
}
