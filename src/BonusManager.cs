using System;
using UnityEngine;
using branoren;

public class BonusManager : ObjectManager
{
	public float[] probabilityScale;
	
	/// <summary>
	/// Weighted pick over a running sum. Example: scale [0.5, 0.3, 0.2] with a roll of 0.6 picks
	/// index 1. prefabList must be at least as long as probabilityScale.
	/// </summary>
	protected GameObject addItem()
	{
		float probabilitySum = 0f;
		float randomValue = UnityEngine.Random.value;
		
		for (int i=0; i < probabilityScale.Length; i++)
		{
			probabilitySum += probabilityScale[i];
	
			if (probabilitySum > randomValue)
			{
				GameObject result = branoren.ObjectPool.getInstance(prefabList[i]);
				return result;
			}
		} 
		
		throw new UnityException("Cannot add item because of probability probabilityScale wrong data.");
	}
	
	/// <summary>
	/// Creates an object based on probability.
	/// </summary>
	/// <param name="containsStar">If set to <c>true</c> game contains star bonus.</param>
	public GameObject createObject(bool containsStar)
	{
		// probability gates whether anything spawns; a star is given when one is asked for, and
		// probabilityScale chooses otherwise. prefabList follows BonusController.Type's order.
		if (UnityEngine.Random.value < probability)
		{
			if (containsStar) return branoren.ObjectPool.getInstance(prefabList[(int)BonusController.Type.Star]);
			return addItem();
		}
		else
		{
			return null;
		}
	}
	
	public void Start()
	{
		// The sum must be about 1 so addItem cannot fall through to its throw; an empty array
		// skips the check.
		if (probabilityScale.Length > 0)
		{
			// Assert seed
			
			float result = 0f;
			
			for (int i=0; i < probabilityScale.Length; i++)
			{
				result += probabilityScale[i];
			} 
			
			if (!Mathf.Approximately(result, 1f))
			{
				throw new UnityException("Probability scale sum is " + result + " (must be equal for 1): " + Utils.arrayToString(probabilityScale));
			}
		}		
	}
}
