/*
 * Turns the first player contact into an upgrade offer: the row disables its collider so it fires
 * once, listens for the store's cancel, error and complete events, and shows the purchase menu.
 * Cancel is handled as error, which hides the menu and strips the player's bonus; completion lifts
 * the demo score limit, saves settings and hides the caution line. Each outcome unregisters all
 * three listeners.
 */
using UnityEngine;
using branoren;

[AddComponentMenu("Scripts/Tower/SkyscraperCautionRow")]
public class SkyscraperCautionRow : SkyscraperRow 
{
	public override void init (float[] probabilityScale, int rowIndex, bool allowBonus, bool allowObstacle)
	{
	}

	public override void destroy ()
	{
	}

	private PlayerController player;

	public void OnTriggerEnter (Collider collider)
	{
		// No offer starts while the menu is already showing.
		if(InAppPurchaseMenu.instance.enabled)
			return;

		if (collider.CompareTag("Player"))
		{
			player = collider.GetComponent<PlayerController>();
			transform.GetComponent<Collider>().enabled = false;
			
			InAppPurchaseMenu menu = InAppPurchaseMenu.instance;
			menu.storeKitEventListener.addEventListener("upgradeCancel", eventUpgradeCancel);
			menu.storeKitEventListener.addEventListener("upgradeComplete", eventUpgradeComplete);
			menu.storeKitEventListener.addEventListener("upgradeError", eventUpgradeError);
			menu.show(transform);
		}
	}

	private void eventUpgradeCancel (CustomEvent customEvent)
	{
		Console.trace("eventUpgradeCancel");
		
		eventUpgradeError(customEvent);
	}

	private void eventUpgradeError (CustomEvent customEvent)
	{
		Console.trace("eventUpgradeError");
		
		removeEventListeners();
		
		InAppPurchaseMenu menu = InAppPurchaseMenu.instance;		
		menu.hide();
		
		// Called even with no bonus, this still eases the player's level and speed back to their
		// defaults.
		player.removeBonus(player.activeBonus);
	}

	private void eventUpgradeComplete (CustomEvent customEvent)
	{
		Console.trace("eventUpgradeComplete");
		
		removeEventListeners();
		
		SettingManager.scoreDemoLimiter = -1.0f;
		SettingManager.flush();
		
		InAppPurchaseMenu menu = InAppPurchaseMenu.instance;		
		menu.hide();
		
		GameObject cautionLine = transform.Find("cautionLine").gameObject;
		cautionLine.SetActive(false);
	}

	private void removeEventListeners ()
	{
		InAppPurchaseMenu menu = InAppPurchaseMenu.instance;
		menu.storeKitEventListener.removeEventListener("upgradeCancel", eventUpgradeCancel);
		menu.storeKitEventListener.removeEventListener("upgradeComplete", eventUpgradeComplete);
		menu.storeKitEventListener.removeEventListener("upgradeError", eventUpgradeError);
	}
}
