using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reuses objects made from the prefabs in objectPrefabs. The pool key is the prefab's name, and
/// every object handed out carries exactly that name, so IsPooled can be asked with an instance's
/// name as well.
/// </summary>
public class ObjectPool : MonoBehaviour
{
	public static ObjectPool Instance;

	/// <summary>
	/// The pooled prefabs, set on the scene object.
	/// </summary>
	public GameObject[] objectPrefabs;

	// Inactive objects waiting for reuse, by key.
	private Dictionary<string, List<GameObject>> _pooled = new Dictionary<string, List<GameObject>>();

	protected void Awake()
	{
		Instance = this;
	}

	GameObject GetPrefab(string objectType)
	{
		if (objectPrefabs != null)
		{
			for (int i = 0; i < objectPrefabs.Length; i++)
			{
				if (objectPrefabs[i] != null && objectPrefabs[i].name == objectType)
				{
					return objectPrefabs[i];
				}
			}
		}
		return null;
	}

	public bool IsPooled(string objectType)
	{
		return GetPrefab(objectType) != null;
	}

	/// <summary>
	/// Hands out a free object of that type, active and without a parent. When none is free, a new
	/// one is made unless onlyPooled is set. Returns null for a type that is not pooled.
	/// </summary>
	public GameObject GetObjectForType(string objectType, bool onlyPooled)
	{
		GameObject prefab = GetPrefab(objectType);
		if (prefab == null)
		{
			Debug.LogError("ObjectPool has no prefab named " + objectType);
			return null;
		}

		List<GameObject> free;
		if (_pooled.TryGetValue(objectType, out free))
		{
			while (free.Count > 0)
			{
				GameObject obj = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
				// Skips objects destroyed while they waited.
				if (obj != null)
				{
					obj.transform.parent = null;
					obj.SetActive(true);
					return obj;
				}
			}
		}

		if (onlyPooled)
		{
			return null;
		}

		GameObject created = (GameObject)Instantiate(prefab);
		created.name = objectType;
		return created;
	}

	/// <summary>
	/// Deactivates the object and keeps it under the pool for reuse. An object whose name is not a
	/// pooled type is destroyed; null is ignored.
	/// </summary>
	public void PoolObject(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}

		if (!IsPooled(obj.name))
		{
			Destroy(obj);
			return;
		}

		List<GameObject> free;
		if (!_pooled.TryGetValue(obj.name, out free))
		{
			free = new List<GameObject>();
			_pooled[obj.name] = free;
		}
		if (free.Contains(obj))
		{
			return;
		}

		obj.SetActive(false);
		obj.transform.parent = transform;
		free.Add(obj);
	}
}
