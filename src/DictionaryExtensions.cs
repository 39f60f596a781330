using System;
using System.Collections.Generic;
using System.Linq;

public static class DictionaryExtensions
{
	/// <summary>
	/// Removes the entries for which the predicate holds.
	/// </summary>
	public static void RemoveAll<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, Func<TKey, TValue, bool> predicate)
	{
		foreach (TKey key in dictionary.Where(pair => predicate(pair.Key, pair.Value)).Select(pair => pair.Key).ToList())
		{
			dictionary.Remove(key);
		}
	}
}
