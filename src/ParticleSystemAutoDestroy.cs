/*
 * Returns its object to the pool after more than one second of unpaused time since it was enabled.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour
{
	float counter = 0;
	
	public void OnEnable()
	{
		counter = 0;
	}
	
	public void Update()
	{
		if (Time.timeScale == 0.0f)
		{
			return;
		}

		counter += Time.deltaTime;
		if (counter > 1)
		{
			branoren.ObjectPool.poolInstance(gameObject);
		}
	}
}
