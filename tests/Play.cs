using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program afresh for a test, on the example's levels: a new process as far as the
/// engine and the game's settings go.
/// </summary>
static class Play
{
	public static void launch(int level, RuntimePlatform platform = RuntimePlatform.LinuxPlayer, string prefs = null)
	{
		fresh(platform);
		Engine.UsePrefs(prefs);
		Engine.LoadLevel(level);
		Engine.Run(1);
	}

	/// <summary>
	/// Level 1 after the menu has read the settings, once the overlay has faded out; without the
	/// tutorial unless asked for, and with no hazards near the player yet.
	/// </summary>
	public static PlayerController climb(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool tutorial = false)
	{
		fresh(platform);
		SettingManager.init(1.2f);
		SettingManager.tutorialEnabled = tutorial;
		Engine.LoadLevel(1);
		calm(70);
		return Engine.Find<PlayerController>();
	}

	/// <summary>
	/// A scene of the test's own, built by the given code as a level of its own and loaded.
	/// </summary>
	public static void scene(System.Action build)
	{
		fresh(RuntimePlatform.LinuxPlayer);
		Engine.Register(9, build);
		Engine.LoadLevel(9);
	}

	/// <summary>
	/// Runs frames with the score held at 0, so that the rows built meanwhile hold no hazards.
	/// </summary>
	public static void calm(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			SettingManager.score = 0;
			Engine.Run(1);
		}
	}

	static void fresh(RuntimePlatform platform)
	{
		Engine.Reset();
		Engine.platform = platform;
		Engine.SetScreen(1080, 1920);
		Engine.Seed(7);
		Levels.register();
		SettingManager.initialized = false;
		SettingManager.firstSession = true;
		SettingManager.fxEnabled = SettingManager.musicEnabled = SettingManager.soundEnabled = SettingManager.tutorialEnabled = true;
		SettingManager.score = SettingManager.scoreBonus = SettingManager.scoreBonusThershold = SettingManager.scoreDemoLimiter = 0;
		SettingManager.playerLastName = string.Empty;
		StoreKit.paid = false;
	}

	/// <summary>
	/// A child of the level's canvas, by its path.
	/// </summary>
	public static Transform ui(string path)
	{
		return Engine.Find<MenuBase>().transform.Find(path);
	}

	public static string text(string path)
	{
		return ui(path).GetComponent<Text>().text;
	}

	public static bool shown(string path)
	{
		return ui(path).gameObject.activeInHierarchy;
	}
}
