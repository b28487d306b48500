using System;
using System.Collections.Generic;

/// <summary>
/// A key/value pair with public fields, so arrays of them can be read from and written to JSON
/// (KeyValuePair's read-only properties cannot be filled).
/// </summary>
[Serializable]
public struct sKeyValuePair<K, V>
{
	public K Key;
	public V Value;

	public static implicit operator sKeyValuePair<K, V>(KeyValuePair<K, V> kvp)
	{
		sKeyValuePair<K, V> pair;
		pair.Key = kvp.Key;
		pair.Value = kvp.Value;
		return pair;
	}
}
