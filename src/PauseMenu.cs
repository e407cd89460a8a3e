using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using branoren;

/// <summary>
/// The PauseMenu is responsible for building the Pause Menu.
/// </summary>
[AddComponentMenu("Scripts/Controls/PauseMenu")] 
public class PauseMenu : MenuBase
{		
	private Transform topBarTransform;
	private Transform pauseMenuTransform;
	private Transform tutorialTransform;
	private Transform copyrightTransform;
	private Text topBarText;
	
	private Transform[] tutorialPages;
	private int tutorialPageIndex = 1;
	
	private static bool _closeGame = false;
	
	/// <summary>
	/// Captures Time.timeScale into the static timeScale field; unpausing restores this value, so
	/// any scale set later and before the first pause is lost.
	/// </summary>
	public override void Start()
	{		
		base.Start();
		
		// Close the game flag
		_closeGame = false;
		
		// Backup game time scale from before the game was paused, default is 1
		timeScale = Time.timeScale;
		
		// IMPORTANT to allow your iOS / Android game to be played without being interrupted by the auto-lock feature.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		menuWidth = Screen.width;
		menuHeight = Screen.height;
		
		topBarTransform = transform.FindChild("TopBarImage");
		pauseMenuTransform = transform.FindChild("PauseMenuPanel");
		tutorialTransform = transform.FindChild("TutorialPanel");
		copyrightTransform = transform.FindChild("Copyright");
		
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			copyrightTransform.gameObject.SetActive(false);
		}
		
		tutorialPages = new Transform[] {tutorialTransform.FindChild("Panel_1"), tutorialTransform.FindChild("Panel_2"), tutorialTransform.FindChild("Panel_3"), tutorialTransform.FindChild("Panel_4")};
		
		Transform textTransform = topBarTransform.FindChild("Text");
		topBarText = textTransform.GetComponent<Text>();
		
		// With the tutorial due, the game starts paused and setting pauseGame opens the tutorial;
		// the main theme then starts when the last tutorial page closes.
		if (SettingManager.tutorialEnabled && SettingManager.firstSession)
		{
			pauseGame = true;
		}
		else
		{
			SoundPlayer.instance.play("mainTheme", true, "music");
		}	
		
		// While the overlay is enabled, Update skips score display and input.
		ScreenOverlay.instance.fadeOut();
	}
	
	/// <summary>
	/// Callback invoked when player click on EndGame button.
	/// </summary>
	public void endGameButtonClick()
	{
		// Set first so Update stops at once and OnDestroy clears the run's score.
		_closeGame = true;
		
		// make sure the game is not paused when we save the score
		pauseGame = false;
		
		// Only groups the player has left on are muted.
		if (SettingManager.musicEnabled)
			SoundPlayer.instance.setVolumeByGroup("music", 0);
			
		if (SettingManager.soundEnabled)
			SoundPlayer.instance.setVolumeByGroup("sound", 0);	
		
		// wait until the fade-in animation is complete before transitioning
		if (!ScreenOverlay.instance.enabled)
		{
			// The listener is added only when no fade is running, so repeated clicks during the
			// fade register it once.
			ScreenOverlay.instance.addEventListener("complete", eventScreenFadeEndGameComplete);
			ScreenOverlay.instance.fadeIn(); // dispatch event when animation complete
		}
	}
	
	/// <summary>
	/// Callback invoked when player click on ResumeGame button.
	/// </summary>
	public void resumeGameButtonClick()
	{
		pauseGame = false;
	}	
	
	public static bool closeGame
	{
		get { return _closeGame; }
	}
	
	/// <summary>
	/// Pause the game.
	/// </summary>
	/// <value><c>true</c> if pause game; otherwise, <c>false</c>.</value>
	public bool pauseGame
	{
		// Paused means a zero time scale, so any code that sets Time.timeScale to 0 also reads as
		// paused here.
		get { return Time.timeScale == 0; }
		set 
		{	
			AudioListener.pause = value;
			SkyscraperController.instance.pause = value;
			
			if (value)
			{
				Screen.sleepTimeout = SleepTimeout.SystemSetting;
				
				Time.timeScale = 0;
				
				// While the purchase menu is open, time stops but neither the tutorial nor the
				// pause menu is shown.
				if (!InAppPurchaseMenu.instance.enabled)			
				{
					if (SettingManager.tutorialEnabled && SettingManager.firstSession)
						showTutorialButtonClick();
					else
						showPauseMenu();
				}
			}
			else 
			{			
				// IMPORTANT to allow your iOS / Android game to be played without being interrupted by the auto-lock feature.
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				
				Time.timeScale = timeScale;
				showGameMenu();
			}
		}	
	}
	
	void OnDestroy()
	{
		// The score is cleared only when leaving through End Game; settings are flushed on every
		// destroy.
		if (closeGame)
		{
			SettingManager.score = 0;
			SettingManager.scoreBonus = 0;
		}
		
		SettingManager.flush();
	}
	
	/// <summary>
	/// Listens to operating system pause event.
	/// </summary>
	/// <param name="pause">True if the application has been paused</param>
	public void OnApplicationPause(bool pause)
	{
		Console.trace("OnApplicationPause: " + pause);
		
		// Only pausing is forced here; returning to the app leaves the game paused until the
		// player resumes.
		if (pause)
		{
			pauseGame = true;
		}
		
		SettingManager.flush();
	}
	
	private void eventScreenFadeEndGameComplete(CustomEvent customEvent)
	{
		ScreenOverlay.instance.removeEventListener("complete", eventScreenFadeEndGameComplete);	
		Application.LoadLevel(0);
	}
	
	private static float timeScale = 1f;
	
	private void hideSubMenus()
	{
		titleTransform.gameObject.SetActive(false);
		pauseMenuTransform.gameObject.SetActive(false);
		tutorialTransform.gameObject.SetActive(false);
	}
	
	public void showGameMenu()
	{
		hideSubMenus();
	}
	
	public void showPauseMenu()
	{	
		hideSubMenus();
			
		title = "Paused";
		titleTransform.gameObject.SetActive(true);
		pauseMenuTransform.gameObject.SetActive(true);
		
		if (!AudioListener.pause)
			AudioListener.pause = true;
	}
	
	public void showTutorialButtonClick()
	{
		hideSubMenus();
		
		title = "Tutorial";
		currentPage = Page.Tutorial;
		titleTransform.gameObject.SetActive(true);
		tutorialTransform.gameObject.SetActive(true);
		
		// Page index is 1-based; showTutorialNext shows page index-1 and then increments.
		tutorialPageIndex = 1;
		showTutorialNext();
	}
	
	public void showTutorialNext()
	{
		// All tutorial pages must be hide before next / close
		for (int i=0; i < tutorialPages.Length; i++)
		{
			tutorialPages[i].gameObject.SetActive(false);
		}
		
		// With 4 pages, index 5 ends the tutorial: it unpauses, disables the tutorial and clears
		// firstSession.
		if (tutorialPageIndex <= tutorialPages.Length)
		{
			// Keeps time stopped while any page is visible.
			if (!pauseGame)
				pauseGame = true;
			
			tutorialPages[tutorialPageIndex-1].gameObject.SetActive(true);
		}
		else
		{
			pauseGame = false;
			
			SettingManager.tutorialEnabled = false;
			SettingManager.firstSession = false;
			
			currentPage = Page.Main;
			showGameMenu();
			
			if (!SoundPlayer.instance.isPlaying("mainTheme"))
				SoundPlayer.instance.play("mainTheme", true, "music");
		}
			
		tutorialPageIndex++;
	}
	
	public void Update()
	{	
		if (closeGame)
			return;
		
		if (ScreenOverlay.instance.enabled)
			return;
	
		// Rebuilt before the purchase-menu and pause checks, so the bar stays current while
		// paused.
		string topBarString = "Score: " + NumberFormatter.formatToInt(SettingManager.score);
	
		if (SettingManager.scoreBonus > 0)
		{
			topBarString += "<color=white>" + "+" + NumberFormatter.formatToInt(SettingManager.scoreBonusThershold) + "</color>";
		}
		
		topBarText.text = topBarString;
		
		if (InAppPurchaseMenu.instance.enabled)
			return;
		
		// Escape toggles pause except on the tutorial page.
		if (Input.GetKeyDown(KeyCode.Escape) && currentPage != Page.Tutorial)
		{
			pauseGame = !pauseGame;
		}
	
		// Because of this return, the touch and click branches below can only pause; resuming goes
		// through the button or Escape.
		if (pauseGame)
			return;

		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if (Input.touchCount > 0)
			{
				Touch touch = Input.GetTouch(0);

				if (touch.phase == TouchPhase.Began)
				{
					pauseGame = true;
				}
			}
		}
		else if (Input.GetMouseButtonDown(MouseButton.LEFT_BUTTON))
		{
			pauseGame = !pauseGame;
		}
	}
}
