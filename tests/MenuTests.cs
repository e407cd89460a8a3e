/*
 * Drives the level-0 menu through its buttons and checks the panels, texts, colours, settings and
 * opened links that result. Each test starts with Play.launch, which resets the engine and the
 * SettingManager statics and loads the level, so tests rely on that reset and not on one another.
 * The menu property looks the menu up afresh because every launch or LoadLevel builds a new scene.
 * The scores helper seeds the shared high-score table. Two tests point the preferences at a
 * temporary file and read it back to see what persists across a relaunch or an unload.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using branoren;

/// <summary>
/// The main menu, level 0, as the example builds it.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// Looked up on every access, so it always refers to the menu of the latest launch; once the
	/// climb has replaced the menu, the lookup itself is expected to return null.
	/// </summary>
	static MainMenu menu
	{
		get { return Engine.Find<MainMenu>(); }
	}

	/// <summary>
	/// Clears the table, then writes entries in place in the order passed, without ranking them, so
	/// callers pass scores already sorted high to low. No caller passes more than ten, the number
	/// of rows the high-score page shows.
	/// </summary>
	static void scores(params float[] values)
	{
		SettingManager.resetScores();
		for (int i = 0; i < values.Length; i++)
		{
			// Slot i is named p followed by i + 1, so scores(2000, 1500) gives p1 with 2000 and p2
			// with 1500, the names that later checks look for.
			SettingManager.scoreList[i].name = "p" + (i + 1);
			SettingManager.scoreList[i].score = values[i];
		}
	}

	[Fact]
	public void firstLaunchShowsTheMainPanelForThePlatform()
	{
		Play.launch(0);
		Assert.Equal(1.2f, SettingManager.VERSION);
		// A fresh desktop launch has all four toggles on and a demo limit of float.MaxValue, which
		// no score reaches; the phone launch below must lower it to 1250.
		Assert.True(SettingManager.fxEnabled && SettingManager.musicEnabled && SettingManager.soundEnabled && SettingManager.tutorialEnabled);
		Assert.Equal(float.MaxValue, SettingManager.scoreDemoLimiter);
		Assert.Equal("R-Climber", Play.text("TitleImage/Text"));
		Assert.True(Play.shown("MainMenuPanel") && Play.shown("MainMenuPanel/QuitButton") && Play.shown("Copyright"));
		Assert.False(Play.shown("OptionsPanel"));
		// The overlay starts enabled and must have finished its fade within 40 frames.
		Assert.True(ScreenOverlay.instance.enabled);
		Engine.Run(40);
		Assert.True(ScreenOverlay.instance.fadeIsFinished());

		Play.launch(0, RuntimePlatform.IPhonePlayer);
		Assert.Equal(1250f, SettingManager.scoreDemoLimiter);
		Assert.Equal("Rate\nUs!", Play.text("MainMenuPanel/AppStoreButton/Text"));
		Assert.False(Play.shown("MainMenuPanel/GooglePlayButton") || Play.shown("MainMenuPanel/QuitButton") || Play.shown("Copyright"));

		Play.launch(0, RuntimePlatform.Android);
		Assert.Equal("Rate\nUs!", Play.text("MainMenuPanel/GooglePlayButton/Text"));
		Assert.False(Play.shown("MainMenuPanel/AppStoreButton"));
	}

	[Fact]
	public void startGameFadesInThenLoadsTheClimbWithTheScoreCleared()
	{
		Play.launch(0);
		Engine.Run(40);
		SettingManager.score = 12;
		SettingManager.scoreBonus = 3;
		// The first click starts the fade; a second click 10 frames later must not restart it,
		// since the master volume, which follows the overlay, has to be lower one frame after it.
		menu.startGameButtonClick();
		Engine.Run(10);
		float volume = SoundPlayer.instance.volume;
		menu.startGameButtonClick();
		Engine.Run(1);
		Assert.True(SoundPlayer.instance.volume < volume);
		// By 41 frames after the first click the climb has replaced the menu, the bonus is reset
		// to 0 and the score is back under 1.
		Engine.Run(30);
		Assert.NotNull(Engine.Find<SkyscraperController>());
		Assert.Null(Engine.Find<MainMenu>());
		Assert.Equal(0, SettingManager.scoreBonus);
		Assert.True(SettingManager.score < 1);
	}

	[Fact]
	public void highScoresPageHighlightsTheFirstRowOfTheCurrentScore()
	{
		Play.launch(0);
		// With 2000, 1500, 1500, 700 and a current score of 1500, the tie on rows 2 and 3 must
		// highlight only row 2, the first match, in white; every other row stays black.
		scores(2000, 1500, 1500, 700);
		SettingManager.score = 1500;
		menu.highScoresButtonClick();
		Assert.Equal("High Scores", Play.text("TitleImage/Text"));
		// Rows are 1-based: NameText_2 shows rank 2 and the name in slot 1. Scores get a thousands
		// separator, and the empty row 10 shows its rank, a space and no name.
		Assert.Equal("2 p2", Play.text("HighScoresPanel/Panel/NameText_2"));
		Assert.Equal("1,500", Play.text("HighScoresPanel/Panel/ScoreText_2"));
		Assert.Equal("10 ", Play.text("HighScoresPanel/Panel/NameText_10"));
		Assert.Equal(Color.white, Play.ui("HighScoresPanel/Panel/ScoreText_2").GetComponent<Text>().color);
		Assert.Equal(Color.black, Play.ui("HighScoresPanel/Panel/ScoreText_3").GetComponent<Text>().color);
		Assert.Equal(Color.black, Play.ui("HighScoresPanel/Panel/NameText_1").GetComponent<Text>().color);
	}

	[Fact]
	public void optionsToggleAndOutliveTheProgram()
	{
		// GetTempFileName creates the file, so it is deleted at once; the launch then starts with
		// no saved preferences at that path.
		string prefs = Path.GetTempFileName();
		File.Delete(prefs);
		Play.launch(0, RuntimePlatform.LinuxPlayer, prefs);
		menu.optionsButtonClick();
		Assert.Equal("Sounds ON", Play.text("OptionsPanel/SoundButton/Text"));
		Assert.False(Play.shown("OptionsPanel/RestoreButton"));
		// FX toggled once ends OFF with its label at half alpha; sound toggled twice ends ON again
		// with a black label.
		menu.fxButtonClick();
		menu.soundButtonClick();
		menu.soundButtonClick();
		Assert.Equal("FX OFF", Play.text("OptionsPanel/FXButton/Text"));
		Assert.Equal(new Color(0, 0, 0, 0.5f), Play.ui("OptionsPanel/FXButton/Text").GetComponent<Text>().color);
		Assert.Equal(Color.black, Play.ui("OptionsPanel/SoundButton/Text").GetComponent<Text>().color);
		// Pausing must write the preferences, with fx saved as 0. Music is turned off after that
		// write, yet the relaunch below must still find it off.
		Engine.Pause(true);
		Assert.Contains("fx 0", File.ReadAllText(prefs));
		menu.musicButtonClick();
		Assert.Equal("Music OFF", Play.text("OptionsPanel/MusicButton/Text"));

		// Relaunching on the phone with the same file loads the saved toggles back, and options
		// now show the restore button that desktop hides.
		Play.launch(0, RuntimePlatform.IPhonePlayer, prefs);
		Assert.False(SettingManager.fxEnabled || SettingManager.musicEnabled);
		Assert.True(SettingManager.soundEnabled);
		menu.optionsButtonClick();
		Assert.True(Play.shown("OptionsPanel/RestoreButton"));
		Assert.Equal("Music OFF", Play.text("OptionsPanel/MusicButton/Text"));
		File.Delete(prefs);
	}

	[Fact]
	public void resetScoresAsksFirstAndReturnsToOptions()
	{
		Play.launch(0);
		scores(900, 400);
		menu.optionsButtonClick();
		// Reset asks first, with the confirmation panel replacing options. No returns to options
		// with the table untouched (highest still 900); Yes clears it to 0 and also returns to
		// options.
		menu.resetButtonClick();
		Assert.True(Play.shown("ConfirmationPanel"));
		Assert.False(Play.shown("OptionsPanel"));
		menu.confirmationNoButtonClick();
		Assert.True(Play.shown("OptionsPanel"));
		Assert.Equal(900, SettingManager.getHighestScore());
		menu.resetButtonClick();
		menu.confirmationYesButtonClick();
		Assert.True(Play.shown("OptionsPanel") && !Play.shown("ConfirmationPanel"));
		Assert.Equal(0, SettingManager.getHighestScore());
	}

	[Fact]
	public void aboutPageShowsTheCreditsOnDesktop()
	{
		Play.launch(0);
		menu.aboutButtonClick();
		Assert.Equal("About", Play.text("TitleImage/Text"));
		Assert.StartsWith("\nWelcome to R-Climber.", Play.text("AboutPanel/Panel/Text"));
		Assert.False(Play.shown("MainMenuPanel"));
	}

	[Fact]
	public void storeAndSocialLinksOpenOncePerHalfSecond()
	{
		Play.launch(0);
		// On desktop the app-store click opens at once and the store click right after it is
		// dropped, being within half a second. After 16 frames the next store click opens, so 16
		// frames span at least half a second. The social click 16 frames later also opens, giving
		// three links.
		menu.appStoreButtonClick();
		menu.googlePlayButtonClick();
		Engine.Run(16);
		menu.googlePlayButtonClick();
		Engine.Run(16);
		menu.facebookButtonClick();
		Assert.Equal(new string[] { "https://itunes.apple.com/app/r-climber/id975023004",
			"https://play.google.com/store/apps/details?id=com.branoren.CandyClimber", "https://www.facebook.com/rclimber" }, Engine.openedUrls);

		// Each launch starts a new list of opened links. The phone and Android launches open each
		// link in the form used on that platform.
		Play.launch(0, RuntimePlatform.IPhonePlayer);
		menu.appStoreButtonClick();
		Engine.Run(16);
		menu.facebookButtonClick();
		Assert.Equal(new string[] { "itms-apps://itunes.apple.com/app/r-climber/id975023004", "https://m.facebook.com/rclimber" }, Engine.openedUrls);
		Play.launch(0, RuntimePlatform.Android);
		menu.googlePlayButtonClick();
		Assert.Equal(new string[] { "market://details?id=com.branoren.CandyClimber" }, Engine.openedUrls);
	}

	[Fact]
	public void quitFadesInThenQuitsAndSaves()
	{
		string prefs = Path.GetTempFileName();
		File.Delete(prefs);
		Play.launch(0, RuntimePlatform.LinuxPlayer, prefs);
		Engine.Run(40);
		menu.optionsButtonClick();
		menu.fxButtonClick();
		int completes = 0;
		// Counts overlay COMPLETE events. Quit must fade the overlay in and call quit only after
		// the fade: not at 20 frames, but by 40, with exactly one COMPLETE.
		ScreenOverlay.instance.addEventListener(CustomEvent.COMPLETE, e => completes++);
		menu.quitGameButtonClick();
		Engine.Run(20);
		Assert.False(Engine.quitCalled);
		Engine.Run(20);
		Assert.True(Engine.quitCalled);
		Assert.Equal(1, completes);
		// Quitting writes nothing to the file by itself; the file appears only when the engine
		// unloads, and then holds fx turned off.
		Assert.False(File.Exists(prefs));
		Engine.Unload();
		Assert.Contains("fx 0", File.ReadAllText(prefs));
		File.Delete(prefs);
	}

	[Fact]
	public void aHighScoreBackFromTheClimbIsEnteredByName()
	{
		Play.launch(0);
		scores(900, 500, 300);
		// Coming back to level 0 with 600 against 900, 500, 300 opens name entry, prefilled with
		// the last player name. Confirming puts bob at rank 2, highlighted, and moves the old p2
		// (500) down to rank 3.
		SettingManager.score = 600;
		SettingManager.playerLastName = "ann";
		Engine.LoadLevel(0);
		Engine.Run(1);
		Assert.Equal("Enter Name", Play.text("TitleImage/Text"));
		InputField input = Play.ui("HighScoresInputPanel/InputField").GetComponent<InputField>();
		Assert.Equal("ann", input.text);
		input.text = "bob";
		menu.inputHighScoresNameButtonClick();
		Assert.Equal("High Scores", Play.text("TitleImage/Text"));
		Assert.Equal("2 bob", Play.text("HighScoresPanel/Panel/NameText_2"));
		Assert.Equal(Color.white, Play.ui("HighScoresPanel/Panel/NameText_2").GetComponent<Text>().color);
		Assert.Equal("3 p2", Play.text("HighScoresPanel/Panel/NameText_3"));
	}

	[Fact]
	public void aLowScoreBackFromTheClimbEndsOnGameOver()
	{
		Play.launch(0);
		// Ten entries whose lowest is 300, and a score of 250 below all of them. The menu goes
		// straight to Game Over with the score and the best, 900, and the result button returns to
		// the main panel with the score cleared.
		scores(900, 500, 300, 300, 300, 300, 300, 300, 300, 300);
		SettingManager.score = 250;
		SettingManager.playerLastName = "ann";
		Engine.LoadLevel(0);
		Engine.Run(1);
		Assert.Equal("Game Over!", Play.text("TitleImage/Text"));
		Assert.Equal("ann\nYour Score: <color=white>250</color>\nHighest Score: <color=white>900</color>", Play.text("HighScoresResultPanel/Panel_1/Text"));
		menu.highScoresResultButtonClick();
		Assert.True(Play.shown("MainMenuPanel"));
		Assert.Equal(0, SettingManager.score);
	}

	[Fact]
	public void escapeReturnsFromAPageToTheMainPanel()
	{
		Play.launch(0);
		menu.optionsButtonClick();
		// Escape is read on the next frame, so one frame runs before the main panel and title are
		// checked.
		Engine.PressKey(KeyCode.Escape);
		Engine.Run(1);
		Assert.True(Play.shown("MainMenuPanel"));
		Assert.False(Play.shown("OptionsPanel"));
		Assert.Equal("R-Climber", Play.text("TitleImage/Text"));
	}

	[Fact]
	public void settingsAndTableSurviveFlushAndInitOnce()
	{
		Play.launch(0);
		scores(800, 200);
		SettingManager.playerLastName = "zed";
		SettingManager.tutorialEnabled = false;
		// flush saves the table, name and tutorial flag; clearing the table afterwards empties it
		// in memory only.
		SettingManager.flush();
		SettingManager.resetScores();
		// The launch has already initialised the settings, so this call must leave memory as it
		// is: the cleared table stays empty and VERSION stays 1.2.
		SettingManager.init(2f);
		Assert.Equal(0, SettingManager.getHighestScore());
		Assert.Equal(1.2f, SettingManager.VERSION);

		// Clearing the flag lets init run again, and this time it reads back what flush saved.
		SettingManager.initialized = false;
		SettingManager.init(1.2f);
		Assert.Equal("p2", SettingManager.scoreList[1].name);
		Assert.Equal(200, SettingManager.scoreList[1].score);
		Assert.Equal("zed", SettingManager.playerLastName);
		Assert.False(SettingManager.tutorialEnabled);
	}
}
