/*
 * Returns border and obstacle objects to the pool as they leave this trigger, ignores the player,
 * and throws for any other tag. Start caches the player.
 */
using UnityEngine;
using branoren;

public class ObjectCollector : MonoBehaviour
{
	private PlayerController player;
	
	public void Start()
	{
		player = SkyscraperController.instance.player;
	}

	public void OnTriggerExit(Collider collider)
	{
		if (collider.CompareTag("SkyscraperBorder"))
		{
			ObjectPool.poolInstance(collider.gameObject);
		}
		else if (collider.CompareTag("Obstacle"))
		{
			ObjectPool.poolInstance(collider.gameObject);
		}
		else if (collider.CompareTag("Player"))
		{
			// do nothing
		}
		else
		{
			throw new UnityException("Cannon pool game object " + collider.name + ".");
		}
	}
}
