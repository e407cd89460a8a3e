using System.Collections.Generic;
using UnityEngine;
using branoren;

public class ParticleManager : MonoBehaviour
{
	private List<ParticleSystem> particleList = new List<ParticleSystem>();
	private const int PARTICLE_COUNT = 16;
	
	private static ParticleManager _instance;
	public static ParticleManager instance
	{
 		get 
		{ 
			if (_instance != null)
				return _instance;
			else
				throw new UnityException("ParticleManager instance is not initialized.");
		}
	}
	
	public void Awake()
	{
		_instance = this;
	}
	
	/// <summary>
	/// name is the pool key and the pooled object must have a ParticleSystem. Each system is listed
	/// once, so pooled instances that are reused don't pile up in particleList.
	/// </summary>
	public Transform play(string name)
	{
		ParticleSystem ps;
		GameObject result = ObjectPool.getInstance(name);
		ps = result.transform.GetComponent<ParticleSystem>();
		
		ps.transform.parent = transform;
		if (!particleList.Contains(ps)) particleList.Add(ps);
		
		return result.transform;
	}
}
