/*
 * Spawns falling obstacles under the obstacles child, choosing each prefab by the cumulative
 * weights in probabilityScale, whose indices match prefabList. createObject's spawn chance grows
 * with the logarithm of the current score. toXMLString writes each obstacle's controller, local
 * position, rotation and rigidbody velocity as an obstacle element. Start must run before any
 * spawning, since it finds obstacles and returns any obstacles already placed there to the pool.
 */
using System;
using UnityEngine;
using branoren;

/// <summary>
/// Object manager for falling items.
/// </summary>
public class FallingManager : ObjectManager
{
	private SkyscraperController skyscraperController;
	public float[] probabilityScale;
	private Transform obstaclesTransform;
	private float counter = 0f;
	
	public void Start()
	{
		obstaclesTransform = transform.Find("obstacles");
		
		while (obstaclesTransform.childCount > 0)
		{
			Transform child = obstaclesTransform.GetChild(0);
			ObjectPool.poolInstance(child.gameObject);
		}
		
		skyscraperController = SkyscraperController.instance;
	}
	
	private GameObject addItem()
	{
		float probabilitySum = 0f;
		float randomValue = UnityEngine.Random.value;
		
		for (int i=0; i<probabilityScale.Length; i++)
		{
			probabilitySum += probabilityScale[i];
	
			// With weights {0.5, 0.3, 0.2} and a draw of 0.65, the running sums are 0.5 and then
			// 0.8, so index 1 is picked.
			if (probabilitySum > randomValue)
			{
				GameObject result = ObjectPool.getInstance(prefabList[i]);
				result.transform.parent = obstaclesTransform;
				return result;
			}
		} 
		
		throw new UnityException("Cannot add item because of probability probabilityScale wrong data.");
	}
	
	/// <summary>
	/// Creates an object based on probability.
	/// </summary>
	/// <returns>The GameObject.</returns>
	public override GameObject createObject()
	{
		float score = 1f + SettingManager.score;
		// A score of 0 gives log10(16/25) < 0, so nothing spawns until the score passes 9. A score
		// of 240 gives log10(256/25) * 0.08 ≈ 0.081.
		float prob = Mathf.Log10((score + 15)/25) * 0.08f;
		
		if (UnityEngine.Random.value < prob)
		{
			return addItem();
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Converts manager state to the XML document string.
	/// </summary>
	/// <returns>System that can restore manager state.</returns>
	public string toXMLString()
	{ 
		string result = "<obstacleList>\n";
		
		for (int i=0; i < obstaclesTransform.childCount; i++)
		{
			Transform obstacle = obstaclesTransform.GetChild(i);
			
			FallingController fallingController = obstacle.GetComponent<FallingController>();
			
			string obstacleString = "<obstacle type=\"" + fallingController + "\" pos=\"" + obstacle.localPosition + "\" rot=\"" + obstacle.localRotation + "\" vel=\"" + obstacle.GetComponent<Rigidbody>().velocity + "\"></obstacle>\n";
			result += obstacleString;
		}
		
		result += "</obstacleList>";
		return result;
	}
}
