/*
 * Kills the player, with the delayed death sequence, when they enter this trigger without a
 * MagicDrink or Rocket bonus active.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tower/HoleController")]
public class HoleController: SkyscraperElement 
{
	public void OnTriggerEnter (Collider collider)
	{
		if (collider.CompareTag("Player"))
		{
			PlayerController player = collider.GetComponent<PlayerController>();
			
			if(player.activeBonus != BonusController.Type.MagicDrink && 
			   player.activeBonus != BonusController.Type.Rocket)
			{
				player.die(true);
			}
		}
	}
}
