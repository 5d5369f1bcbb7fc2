using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lazy singleton that keeps one pool per key. A new CreatePool for a key replaces its pool, as
/// happens when the scene is loaded again.
/// </summary>
public class ObjectPoolManager
{
	private static ObjectPoolManager instance;
	private IDictionary<string, ObjectPool> pools = new Dictionary<string, ObjectPool>();

	public static ObjectPoolManager Instance {
		get {
			if(instance == null) {
				instance = new ObjectPoolManager();
			}
			return instance;
		}
	}

	public void CreatePool(string key, ObjectPool pool)
	{
		pools[key] = pool;
	}

	/// <summary>
	/// Places an inactive copy and makes it active.
	/// </summary>
	public GameObject Spawn(string key, Vector3 position)
	{
		return pools[key].Spawn(position);
	}

	public void Despawn(string key, GameObject obj)
	{
		pools[key].Despawn(obj);
	}
}
