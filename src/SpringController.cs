/*
 * Kills a player that enters its trigger unless the player's active bonus is the magic drink or
 * the rocket.
 */
using UnityEngine;
[AddComponentMenu("Scripts/Tower/SpringController")]
public class SpringController : SkyscraperElement
{			
	public void OnTriggerEnter( Collider collider )
	{		
		if (collider.CompareTag("Player"))
		{
			PlayerController player = collider.GetComponent<PlayerController>();	
			if (player.activeBonus != BonusController.Type.MagicDrink && player.activeBonus != BonusController.Type.Rocket)
			{
				player.die(true);
			}
		}			
	}
}
