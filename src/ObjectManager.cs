using System;
using UnityEngine;
using branoren;

public class ObjectManager : MonoBehaviour
{
	public float probability;
	
	public string[] prefabList;

	public ObjectManager()
	{
	}
	
	/// <summary>
	/// Creates an object based on probability.
	/// </summary>
	/// <returns>The GameObject.</returns>
	public virtual GameObject createObject()
	{
		// probability is the chance per call and the prefab is picked uniformly; prefabList must
		// be non-empty whenever probability is above 0.
		if (UnityEngine.Random.value < probability)
		{
			int index = UnityEngine.Random.Range(0, prefabList.Length);
			return ObjectPool.getInstance(prefabList[index]);
		}
		else
		{
			return null;
		}
	}
}
