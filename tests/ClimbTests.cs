using System.Collections.Generic;
using UnityEngine;
using Xunit;
using branoren;

/// <summary>
/// The climb, level 1, as the example builds it: the tower, steering and score, pause, tutorial
/// and death.
/// </summary>
public class ClimbTests
{
	/// <summary>
	/// Rows are collected in the child order of the tower's "items" object. Children without a
	/// SkyscraperRow, such as the two RowBorder objects, are skipped.
	/// </summary>
	static List<SkyscraperRow> rows()
	{
		List<SkyscraperRow> result = new List<SkyscraperRow>();
		foreach (Transform child in SkyscraperController.instance.transform.Find("items"))
		{
			SkyscraperRow row = child.GetComponent<SkyscraperRow>();
			if (row != null) result.Add(row);
		}
		return result;
	}

	static PauseMenu pauseMenu
	{
		// This looks the menu up on each read, so it still finds the menu after a scene has been
		// reloaded.
		get { return Engine.Find<PauseMenu>(); }
	}

	[Fact]
	public void towerStartsWithFourteenRowsAndKeepsThemAsItRises()
	{
		// This start builds the tower with no steps run, so the first row checks see the opening
		// layout.
		Play.climb(RuntimePlatform.LinuxPlayer, true);
		List<SkyscraperRow> start = rows();
		Assert.Equal(14, start.Count);
		for (int i = 0; i < start.Count; i++)
		{
			// Row i sits 2.5 units above row i-1. For example, row 0 is at y -12 and row 13 is at
			// -12 + 32.5 = 20.5. The vectors are compared as strings.
			Assert.Equal(new Vector3(-4, -12 + 2.5f * i, 0).ToString(), start[i].transform.localPosition.ToString());
			Assert.Empty(start[i].GetComponentsInChildren<BonusController>());
		}
		Assert.Equal("0,0,0,0,0", start[0].ToString());
		int borders = 0;
		foreach (Transform child in SkyscraperController.instance.transform.Find("items"))
		{
			if (child.name == "RowBorder") borders++;
		}
		Assert.Equal(2, borders);

		// This is a second start whose player is then used, with a magic drink bonus applied
		// before the tower climbs for 300 frames.
		PlayerController player = Play.climb();
		player.addBonus(ObjectPool.getInstance("BonusMagicDrink").GetComponent<BonusController>());
		Transform collector = SkyscraperController.instance.objectCollector;
		Engine.Run(300);
		List<SkyscraperRow> later = rows();
		Assert.Equal(14, later.Count);
		Assert.True(collector.localPosition.y > 15);
		// Rows below the collector are recycled, so the count stays at 14. None may lie more than
		// 6 + 2.5 = 8.5 units under the collector.
		foreach (SkyscraperRow row in later) Assert.True(row.transform.localPosition.y >= collector.localPosition.y - 6 - 2.5f);
	}

	/// <summary>
	/// The score is set first because addItem(true) chooses each new row from it. prevRow is read
	/// right after each add, so built holds the rows in the order they were added.
	/// </summary>
	static List<SkyscraperRow> build(float score, int count)
	{
		SettingManager.score = score;
		List<SkyscraperRow> built = new List<SkyscraperRow>();
		for (int i = 0; i < count; i++)
		{
			SkyscraperController.instance.addItem(true);
			built.Add(SkyscraperController.instance.prevRow);
		}
		return built;
	}

	static int count(List<SkyscraperRow> built, string name)
	{
		return built.FindAll(row => row.name == name).Count;
	}

	[Fact]
	public void rowTypesAndElementsFollowTheScore()
	{
		Play.climb(RuntimePlatform.LinuxPlayer, true);
		// At score 300 every row is a default row, some rows carry balconies, and none carry
		// drawers.
		List<SkyscraperRow> low = build(300, 60);
		Assert.Equal(60, count(low, "RowDefault"));
		Assert.Contains(low, row => row.itemCounts[SkyscraperElement.Balcony] > 0);
		Assert.DoesNotContain(low, row => row.itemCounts[SkyscraperElement.DrawerItem] > 0);

		List<SkyscraperRow> sliders = build(1100, 60);
		Assert.True(count(sliders, "RowSlider") > 0);
		Assert.Equal(0, count(sliders, "RowRotatorLeft") + count(sliders, "RowRotatorRight"));

		// At 2000, across 150 rows, no two moving rows may be adjacent. Rotators must alternate
		// left and right, each row may hold at most two balconies, two drawers and one hole, and
		// holes may not be on consecutive rows.
		List<SkyscraperRow> high = build(2000, 150);
		List<string> rotators = new List<string>();
		for (int i = 1; i < high.Count; i++)
		{
			bool moving = !(high[i] is SkyscraperRowCompound), movingBefore = !(high[i - 1] is SkyscraperRowCompound);
			Assert.False(moving && movingBefore);
			if (high[i] is SkyscraperRowRotator) rotators.Add(high[i].name);
			Assert.True(high[i].itemCounts[SkyscraperElement.Balcony] <= 2 && high[i].itemCounts[SkyscraperElement.DrawerItem] <= 2);
			Assert.True(high[i].itemCounts[SkyscraperElement.HoleItem] <= 1);
			Assert.False(high[i].itemCounts[SkyscraperElement.HoleItem] > 0 && high[i - 1].itemCounts[SkyscraperElement.HoleItem] > 0);
		}
		Assert.True(rotators.Count > 1);
		for (int i = 1; i < rotators.Count; i++) Assert.NotEqual(rotators[i - 1], rotators[i]);
		Assert.Contains(high, row => row.itemCounts[SkyscraperElement.HoleItem] > 0);
		Assert.Contains(high, row => row.itemCounts[SkyscraperElement.DrawerItem] > 0);
		Assert.True(SkyscraperController.instance.transform.Find("obstacles").childCount > 0);

		// With the demo limit at 1250, a score of 1300 makes the very first row a caution row, and
		// no later row in the 20 is one.
		SettingManager.scoreDemoLimiter = 1250;
		List<SkyscraperRow> limit = build(1300, 20);
		Assert.Equal("RowCaution", limit[0].name);
		Assert.Equal(1, count(limit, "RowCaution"));
	}

	[Fact]
	public void playerClimbsScoresAndSteersUpToTheEdge()
	{
		PlayerController player = Play.climb();
		Transform collector = SkyscraperController.instance.objectCollector;
		float score = SettingManager.score, height = collector.localPosition.y;
		Engine.Run(60);
		// Over 60 frames the score rises by about 19 and the collector by about 3.8, while the
		// player stays between 2 and 7.6 units above it.
		Assert.InRange(SettingManager.score - score, 18.5f, 20f);
		Assert.InRange(collector.localPosition.y - height, 3.7f, 3.9f);
		Assert.InRange(player.localPosition.y - collector.localPosition.y, 2f, 7.6f);
		Assert.Equal("Score: " + NumberFormatter.formatToInt(SettingManager.score), Play.text("TopBarImage/Text"));

		Engine.SetAxis("Horizontal", 1);
		Engine.Run(20);
		// A Horizontal axis of +1 yields a negative x velocity, and after 160 more frames the
		// player is held near x -4.
		Assert.InRange(player.rigidbody.velocity.x, -6.2f, -5.5f);
		Engine.Run(160);
		Assert.InRange(player.localPosition.x, -4.5f, -3.5f);

		// A bonus of 1 at a threshold of 1 shows "+1" on the score bar for one frame. The suffix
		// is gone four frames later, and the 2.5 to 2.7 gain over those five frames includes the
		// bonus.
		SettingManager.scoreBonus = SettingManager.scoreBonusThershold = 1;
		score = SettingManager.score;
		Engine.Run(1);
		Assert.EndsWith("<color=white>+1</color>", Play.text("TopBarImage/Text"));
		Engine.Run(4);
		Assert.DoesNotContain("+", Play.text("TopBarImage/Text"));
		Assert.InRange(SettingManager.score - score, 2.5f, 2.7f);

		player = Play.climb(RuntimePlatform.Android);
		// On Android, steering comes from the tilt. An x of 0.5 gives roughly -9 x velocity within
		// 30 frames.
		Engine.Tilt(new Vector3(0.5f, 0, 0));
		Engine.Run(30);
		Assert.InRange(player.rigidbody.velocity.x, -9.3f, -8.5f);
	}

	[Fact]
	public void escapeClickAndTouchPauseAndEndGameReturnsToTheMenu()
	{
		Play.climb();
		Engine.PressKey(KeyCode.Escape);
		Engine.Run(1);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("Paused", Play.text("TitleImage/Text"));
		Assert.True(Play.shown("PauseMenuPanel") && AudioListener.pause);
		float score = SettingManager.score;
		// While paused, a click must neither resume play nor add score over the next 10 frames.
		Engine.PressMouse(MouseButton.LEFT_BUTTON);
		Engine.Run(10);
		Assert.Equal(score, SettingManager.score);
		pauseMenu.resumeGameButtonClick();
		Assert.Equal(1, Time.timeScale);
		Assert.False(Play.shown("PauseMenuPanel") || AudioListener.pause);
		// Once play resumes, a click pauses it, and Escape then toggles the pause off.
		Engine.PressMouse(MouseButton.LEFT_BUTTON);
		Engine.Run(1);
		Assert.True(pauseMenu.pauseGame);
		Engine.PressKey(KeyCode.Escape);
		Engine.Run(1);
		Assert.False(pauseMenu.pauseGame);

		SettingManager.fxEnabled = false;
		// Pausing through the engine must also store the effects setting, so the "fx" pref holds
		// 0.
		Engine.Pause(true);
		Assert.True(pauseMenu.pauseGame);
		Assert.Equal(0, PlayerPrefs.GetInt("fx", 1));

		pauseMenu.endGameButtonClick();
		// Ending the game silences both volume groups at once. The main menu, with the score reset
		// to 0, appears within 70 frames.
		Assert.Equal(0, SoundPlayer.instance.getVolumeByGroup("music"));
		Assert.Equal(0, SoundPlayer.instance.getVolumeByGroup("sound"));
		Engine.Run(70);
		Assert.NotNull(Engine.Find<MainMenu>());
		Assert.Equal(0, SettingManager.score);
		Assert.True(Play.shown("MainMenuPanel"));

		Play.climb(RuntimePlatform.Android);
		// On Android a touch anywhere pauses the game.
		Engine.Touch(TouchPhase.Began, 100, 100);
		Engine.Run(1);
		Assert.True(pauseMenu.pauseGame);
	}

	[Fact]
	public void tutorialWalksItsPagesThenStartsTheMusic()
	{
		// Play.launch(1) opens the level with its tutorial showing. Time is frozen, so the main
		// theme waits until the tutorial ends.
		Play.launch(1);
		Engine.Run(70);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("Tutorial", Play.text("TitleImage/Text"));
		Assert.True(Play.shown("TutorialPanel/Panel_1"));
		Assert.False(SoundPlayer.instance.isPlaying("mainTheme"));
		Engine.PressKey(KeyCode.Escape);
		Engine.Run(1);
		// Escape during the tutorial sets pauseGame but leaves page 1 showing, and the title keeps
		// saying "Tutorial".
		Assert.True(Play.shown("TutorialPanel/Panel_1") && pauseMenu.pauseGame);

		for (int page = 2; page <= 4; page++)
		{
			pauseMenu.showTutorialNext();
			Assert.True(Play.shown("TutorialPanel/Panel_" + page) && !Play.shown("TutorialPanel/Panel_" + (page - 1)));
		}
		// The call after page 4 closes the tutorial. It restores time scale 1, clears the tutorial
		// and first-session flags and starts the music, so a later Escape shows the normal pause
		// title.
		pauseMenu.showTutorialNext();
		Assert.Equal(1, Time.timeScale);
		Assert.False(Play.shown("TutorialPanel") || SettingManager.tutorialEnabled || SettingManager.firstSession);
		Assert.True(SoundPlayer.instance.isPlaying("mainTheme"));
		Engine.PressKey(KeyCode.Escape);
		Engine.Run(1);
		Assert.Equal("Paused", Play.text("TitleImage/Text"));

		Play.climb();
		Assert.True(SoundPlayer.instance.isPlaying("mainTheme"));
	}

	[Fact]
	public void deathDropsThePlayerAndReturnsToTheMenu()
	{
		PlayerController player = Play.climb();
		player.addBonus(ObjectPool.getInstance("BonusShield").GetComponent<BonusController>());
		// Dying clears the active shield at once, plays the fall sound and switches gravity on, so
		// the player drops.
		player.die(true);
		Assert.Equal(BonusController.Type.None, player.activeBonus);
		Assert.True(SoundPlayer.instance.isPlaying("playerBottom") && player.rigidbody.useGravity);
		Engine.Run(60);
		// The music fades below 0.3 within 60 frames. The overlay turns on only between frames 60
		// and 100, and the menu opens on its name entry by frame 180.
		Assert.True(SoundPlayer.instance.getVolumeByGroup("music") < 0.3f);
		Assert.False(ScreenOverlay.instance.enabled);
		Engine.Run(40);
		Assert.True(ScreenOverlay.instance.enabled);
		Engine.Run(80);
		Assert.NotNull(Engine.Find<MainMenu>());
		Assert.Equal("Enter Name", Play.text("TitleImage/Text"));

		player = Play.climb();
		// A player placed just 1 unit above the collector is culled on the next frame.
		player.transform.localPosition = SkyscraperController.instance.objectCollector.localPosition + new Vector3(0, 1, 0);
		Engine.Run(1);
		Assert.Equal(ObjectBase.STATE_CULLED, player.state);
	}

	[Fact]
	public void timerTicksAfterItsDelayUntilItsRepeatCount()
	{
		Play.launch(0);
		// The delay is 250 and the repeat count is 3. The frame lengths pin when ticks fall: none
		// at 0.2 s, exactly one by 0.55 s, and all three after two more frames, with complete
		// firing once.
		Timer timer = new Timer(250, 3);
		int ticks = 0, completes = 0;
		timer.addEventListener(TimerEvent.TIMER, e => ticks++);
		// Inside the complete handler the timer must already report that it has stopped.
		timer.addEventListener(TimerEvent.TIMER_COMPLETE, e => { completes++; Assert.False(timer.running); });
		timer.start();
		Engine.Frame(0.2f);
		Assert.Equal(0, ticks);
		Engine.Frame(0.1f);
		Engine.Frame(0.25f);
		Assert.Equal(1, ticks);
		Engine.Frame(0.01f);
		Engine.Frame(0.3f);
		Assert.Equal(3, timer.currentCount);
		Assert.Equal(1, completes);
		// A frame after completion adds no tick. reset sets the count to 0, and start runs the
		// timer again from there.
		Engine.Frame(0.3f);
		Assert.Equal(3, ticks);
		timer.reset();
		Assert.Equal(0, timer.currentCount);
		timer.start();
		Engine.Frame(0.3f);
		Assert.Equal(1, timer.currentCount);
	}

	[Fact]
	public void resumingRestoresTheTimeScaleThePauseMenuFound()
	{
		Play.climb();
		// The scale is set before the level loads, and the pause menu must keep the scale it finds
		// when it comes up. Pausing and resuming then return to 0.5 rather than to 1.
		Time.timeScale = 0.5f;
		Engine.LoadLevel(1);
		Engine.Run(140);
		pauseMenu.pauseGame = true;
		pauseMenu.pauseGame = false;
		Assert.Equal(0.5f, Time.timeScale);
	}
}
