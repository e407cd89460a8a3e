/*
 * Tests the demo limit on the phone platform. Climbing past 1250 opens the purchase menu and stops
 * time. Each way out is followed to its end: back, an unpaid upgrade or restore, and a paid
 * upgrade. reachLimit builds the same paused state for each test. heldUntilTheClimbEnds checks the
 * unpaid outcome, in which the player never passes the caution line and level 0 returns.
 * StoreKit.paid, set false by every launch, decides which path a purchase takes.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using branoren;

/// <summary>
/// The demo limit on IPhonePlayer and the upgrade purchase, with the billing stand-in as shipped
/// (unpaid) unless a test sets it paid.
/// </summary>
public class PurchaseTests
{
	static InAppPurchaseMenu menu
	{
		get { return Engine.Find<InAppPurchaseMenu>(); }
	}

	/// <summary>
	/// Climbs past the demo limit with a shield on, and moves the player into the caution row that
	/// the tower adds, with the collector the usual distance below.
	/// </summary>
	static PlayerController reachLimit()
	{
		PlayerController player = Play.climb(RuntimePlatform.IPhonePlayer);
		// The shield lets the tests check that leaving the menu without paying strips it, with
		// activeBonus back to None.
		player.addBonus(ObjectPool.getInstance("BonusShield").GetComponent<BonusController>());
		// 1300 is past the 1250 limit, so the row the tower adds next is the caution row.
		SettingManager.score = 1300;
		SkyscraperController.instance.addItem(false);
		Transform caution = SkyscraperController.instance.prevRow.transform;
		Assert.Equal("RowCaution", caution.name);
		// Places the player 4 across and 1.25 above the caution row, so that a single 0.02 s frame
		// brings it into contact with the line and opens the menu.
		player.transform.position = caution.position + new Vector3(4, 1.25f, 0);
		SkyscraperController.instance.objectCollector.position = player.transform.position - new Vector3(0, 7.6f, 0);
		Engine.Frame(0.02f);
		return player;
	}

	/// <summary>
	/// Runs the climb on after an unpaid answer: the player stays under the caution line until the
	/// tower's collector catches up, and level 0 opens.
	/// </summary>
	static void heldUntilTheClimbEnds(PlayerController player)
	{
		// Bottom of the caution line's collider; on every frame the player's height plus 0.4 must
		// stay at or below it.
		float line = SkyscraperController.instance.prevRow.transform.Find("cautionLine").GetComponent<Collider>().min.y;
		// Stops after 400 frames or once the player object is destroyed, which makes its bool
		// conversion false; either way level 0 must be loaded by then.
		for (int i = 0; i < 400 && player; i++)
		{
			Assert.True(player.transform.position.y + 0.4f <= line);
			Engine.Run(1);
		}
		Assert.NotNull(Engine.Find<MainMenu>());
	}

	static float alpha(int slide)
	{
		// The slides fade in turn: after 30 frames the first is fully shown and the second is
		// hidden; after 90 the second is above 0.9 and the third is still 0.
		return Play.ui("InAppPurchasePanel/Panel/ImagesPanel/Image_" + slide).GetComponent<Image>().color.a;
	}

	[Fact]
	public void reachingTheDemoLimitOpensThePurchaseMenuAndPauses()
	{
		reachLimit();
		Assert.Equal(1250f, SettingManager.scoreDemoLimiter);
		Assert.True(Play.shown("InAppPurchasePanel") && menu.enabled);
		Assert.Equal(0, Time.timeScale);
		Assert.False(Play.shown("PauseMenuPanel") || Play.shown("TutorialPanel"));
		Engine.Run(30);
		Assert.Equal(1f, alpha(1));
		Assert.Equal(0f, alpha(2));
		Engine.Run(60);
		Assert.True(alpha(2) > 0.9f && alpha(3) == 0f);
		// Neither Escape nor a left click may resume the game while the menu is open; the time
		// scale stays 0.
		Engine.PressKey(KeyCode.Escape);
		Engine.Run(1);
		Engine.PressMouse(MouseButton.LEFT_BUTTON);
		Engine.Run(1);
		Assert.Equal(0, Time.timeScale);
	}

	[Fact]
	public void backCancelsAndThePlayerIsHeldUnderTheLineUntilTheClimbEnds()
	{
		PlayerController player = reachLimit();
		menu.backButtonClick();
		Assert.False(Play.shown("InAppPurchasePanel") || menu.enabled);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(BonusController.Type.None, player.activeBonus);
		heldUntilTheClimbEnds(player);
	}

	[Fact]
	public void upgradeAndRestoreUnpaidEndInTheErrorPathAndTheLineHolds()
	{
		for (int i = 0; i < 2; i++)
		{
			PlayerController player = reachLimit();
			// The first pass takes upgrade, the second restore. Both stop at the confirmation's
			// continue button with time still stopped. Continue resumes time and clears the
			// shield, while the 1250 limit and the active caution line stay.
			if (i == 0) menu.upgradeButtonClick();
			else menu.restoreButtonClick();
			Assert.True(Play.shown("ConfirmationPanel/ContinueButton"));
			Assert.Equal(0, Time.timeScale);
			menu.continueButtonClick();
			Assert.False(Play.shown("InAppPurchasePanel") || Play.shown("ConfirmationPanel"));
			Assert.Equal(1, Time.timeScale);
			Assert.Equal(BonusController.Type.None, player.activeBonus);
			Assert.Equal(1250f, SettingManager.scoreDemoLimiter);
			Assert.True(SkyscraperController.instance.prevRow.transform.Find("cautionLine").gameObject.activeSelf);
			heldUntilTheClimbEnds(player);
		}
	}

	[Fact]
	public void upgradePaidTurnsTheLimitOffForGood()
	{
		PlayerController player = reachLimit();
		// A paid upgrade closes the menu, resumes time and hides the caution line, so 120 calm
		// frames lift the player more than 3 above the row. It also saves -1 as the limit, which a
		// fresh init reads back.
		StoreKit.paid = true;
		menu.upgradeButtonClick();
		Assert.False(Play.shown("InAppPurchasePanel"));
		Assert.Equal(1, Time.timeScale);
		Transform caution = SkyscraperController.instance.prevRow.transform;
		Assert.False(caution.Find("cautionLine").gameObject.activeSelf);
		Play.calm(120);
		Assert.True(player.transform.position.y > caution.position.y + 3);
		SettingManager.initialized = false;
		SettingManager.init(1.2f);
		Assert.Equal(-1f, SettingManager.scoreDemoLimiter);
	}

	[Fact]
	public void optionsRestoreTurnsTheLimitOffOnlyWhenPaid()
	{
		// Restore from the main options leaves 1250 while unpaid. Once paid, it sets -1 both in
		// memory and in PlayerPrefs under score_demo_limiter.
		Play.launch(0, RuntimePlatform.IPhonePlayer);
		MainMenu main = Engine.Find<MainMenu>();
		main.optionsButtonClick();
		main.restoreButtonClick();
		Assert.Equal(1250f, SettingManager.scoreDemoLimiter);
		StoreKit.paid = true;
		main.restoreButtonClick();
		Assert.Equal(-1f, SettingManager.scoreDemoLimiter);
		Assert.Equal(-1f, PlayerPrefs.GetFloat("score_demo_limiter"));
	}
}
