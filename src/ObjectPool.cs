using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Inactive copies of one prefab, made up front and handed out by ObjectPoolManager.
/// </summary>
public class ObjectPool
{
	private GameObject prefab;
	private Action<GameObject> onCreate;
	private Stack<GameObject> objects = new Stack<GameObject>();

	public ObjectPool(GameObject prefab, int size, Action<GameObject> onCreate)
	{
		this.prefab = prefab;
		this.onCreate = onCreate;
		for (int i = 0; i < size; i++) {
			objects.Push(Create());
		}
	}

	private GameObject Create()
	{
		GameObject obj = GameObject.Instantiate(prefab);
		obj.SetActive(false);
		onCreate(obj);
		return obj;
	}

	/// <summary>
	/// An empty pool makes one more copy.
	/// </summary>
	public GameObject Spawn(Vector3 position)
	{
		GameObject obj = (objects.Count > 0) ? objects.Pop() : Create();
		obj.transform.position = position;
		obj.SetActive(true);
		return obj;
	}

	public void Despawn(GameObject obj)
	{
		obj.SetActive(false);
		objects.Push(obj);
	}
}
