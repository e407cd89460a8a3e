/*
 * Drifts a pooled cloud rightward at a speed picked on each enable; past x 16 it frees its row in
 * CloudManager, keyed by y, and goes back to the pool.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/CloudController")]
public class CloudController : MonoBehaviour
{
	float              speed;

	public void OnEnable()
	{
		speed = Random.Range(0.4f, 1.0f);
	}

	public void Update()
	{
		if (Time.timeScale == 0.0f)
			return;

		var p = transform.localPosition;
		p.x += speed * Time.deltaTime;
		
		if (p.x > 16.0f)
		{
			CloudManager.instance.removeAtLine(p.y);
			branoren.ObjectPool.poolInstance(gameObject);
		} else
		{
			transform.localPosition = p;
		}
	}
}
