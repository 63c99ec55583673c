/*
 * Dictionary helpers: the value under a key, or a default when the key is missing.
 */
using System.Collections.Generic;

public static class DictionryUtils
{
	public static V GetValue<K, V>(Dictionary<K, V> dictionary, K key, V defaultValue)
	{
		V value;
		return dictionary.TryGetValue(key, out value) ? value : defaultValue;
	}
}
