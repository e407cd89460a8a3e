/*
 * Drives the title screen's panels. Each page method first hides all sub-panels, then sets the
 * title and currentPage, activates one panel and fills its text from SettingManager. Start picks
 * the first page: after a game with a nonzero score it goes to name entry or the result page,
 * otherwise to the main page, and on first launch it initializes SettingManager. Starting a game
 * or quitting fades the ScreenOverlay in and acts in a one-shot "complete" listener. The store and
 * Facebook buttons share a half-second click delay that Update counts down, and settings are
 * flushed on pause and destroy.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

using System;

#region BranoRen
using branoren;
#endregion

[AddComponentMenu("Scripts/Controls/MainMenu")]

public class MainMenu : MenuBase {
	#region Private vars
	/// <summary>
	/// Last entered name; it prefills the name field and is saved as SettingManager.playerLastName.
	/// </summary>
	string playerName = string.Empty;

	string[] links = new string[] {
		"fb://page/rclimber",
		"fb://page/1642119866011997",
		"https://m.facebook.com/rclimber",
		"http://m.facebook.com/rclimber",
		"https://facebook.com/rclimber",
		"http://facebook.com/rclimber"
	};

	private Transform mainMenuTransform;
	private Transform highScoresTransform;
	private Transform highScoresInputTransform;
	private Transform highScoresResultTransform;
	private Transform optionsTransform;
	private Transform aboutTransform;
	private Transform confirmationTransform;
	private Transform copyrightTransform;
	private Transform appStoreTransform;
	private Transform googlePlayTransform;
	private Transform facebookTransform;

	/// <summary>
	/// Seconds left before the store and Facebook buttons accept another click. Each accepted click
	/// sets it to 0.5, and Update lowers it toward 0.
	/// </summary>
	private float _nextButtonClickDelay = 0f;
	/// <summary>
	/// Set by showAlert and called with 1 for yes or 0 for no.
	/// </summary>
	private ConfirmationResultCallback _resultCallback;
	/// <summary>
	/// Counts accepted Facebook clicks and appears only in the trace message.
	/// </summary>
	private int index = 0;
	#endregion
	
	#region Private methods
	/// <summary>
	/// Trace-only handler that logs a Timer's current count, repeat count and running flag.
	/// </summary>
	private void eventBonusDisappearTimer(branoren.CustomEvent customEvent) {
		Timer _timer = customEvent.target as Timer;
		
		Console.trace("eventTimer: " + _timer.currentCount);
		Console.trace("eventTimer: " + _timer.repeatCount);
		Console.trace("eventTimer: " + _timer.running);
	}
	
	private void eventBonusDisappearTimerComplete(branoren.CustomEvent customEvent) {
		Timer _timer = customEvent.target as Timer;
		
		Console.trace("eventTimerComplete: " + _timer.currentCount);
		Console.trace("eventTimerComplete: " + _timer.repeatCount);
		Console.trace("eventTimerComplete: " + _timer.running);
	}

	private void onProcessAuthentication(bool success) {
		if (success) {
			Console.trace ("Authenticated, checking achievements");

			// On success this loads the achievements and the leaderboard for the given id. Both
			// results are only logged, apart from the achievement report below.
			Social.LoadAchievements (onProcessLoadedAchievements);
			
			Social.LoadScores ("CgkI97W8sPQTEAIQAQ", onProcessLoadedScores);
		} else {
			Console.warning ("Failed to authenticate");
		}
	}

	void onProcessLoadedAchievements(IAchievement[] achievements) {
		if (achievements.Length == 0)
			UnityEngine.Debug.Log ("Error: no achievements found");
		else
			UnityEngine.Debug.Log("Got " + achievements.Length + " achievements");

		// Reports full progress (100.0) for "Achievement01" whether or not any achievements were
		// loaded.
		Social.ReportProgress("Achievement01", 100.0, result => {
			if (result)
				UnityEngine.Debug.Log ("Successfully reported achievement progress");
			else
				UnityEngine.Debug.Log ("Failed to report achievement");
		});
	}

	void onProcessLoadedScores(IScore[] scores) {
		if (scores.Length > 0) {
			UnityEngine.Debug.Log("Got " + scores.Length + " scores");
			string myScores = "Leaderboard:\n";
			foreach (IScore score in scores)
				myScores += "\t" + score.userID + " " + score.formattedValue + " " + score.date + "\n";
			UnityEngine.Debug.Log(myScores);
		}
		else
			UnityEngine.Debug.Log("No scores loaded");
	}
	#endregion
	
	#region MenuBase implementaion
	public override void Start () {
		base.Start();

		// The debug console panel is attached and hidden before anything traces to it.
		Console.console = transform.FindChild("Console");
		Console.visible = false;

		Application.targetFrameRate = 30;
		// Caps rendering at 30 frames per second. vSync is turned off because Unity ignores
		// targetFrameRate while vSyncCount is nonzero.
		QualitySettings.vSyncCount = 0;
		
		mainMenuTransform = transform.FindChild("MainMenuPanel");
		highScoresTransform = transform.FindChild("HighScoresPanel");
		highScoresInputTransform = transform.FindChild("HighScoresInputPanel");
		highScoresResultTransform = transform.FindChild("HighScoresResultPanel");
		optionsTransform = transform.FindChild("OptionsPanel");
		aboutTransform = transform.FindChild("AboutPanel");
		confirmationTransform = transform.FindChild("ConfirmationPanel");
		copyrightTransform = transform.FindChild("Copyright");

		appStoreTransform = mainMenuTransform.FindChild("AppStoreButton");
		googlePlayTransform = mainMenuTransform.FindChild("GooglePlayButton");
		facebookTransform = mainMenuTransform.FindChild("FacebookButton");
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			copyrightTransform.gameObject.SetActive(false);
		
		// Once SettingManager has been initialized on an earlier visit, the screen is kept awake
		// until mainMenuButtonClick(true) restores the system setting.
		if(SettingManager.initialized) {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			// A nonzero score from the last game leads to name entry if reachHighScore says it
			// qualifies, and to the result page otherwise. A zero score goes straight to the main
			// page.
			if(SettingManager.score > 0) {
				playerName = SettingManager.playerLastName;
				if(SettingManager.reachHighScore()) {
					currentPage = Page.HighScoreInput;
					showHighScoresInput();
				} else {
					currentPage = Page.HighScoreResult;
					showHighScoresResult();
				}
			} else {
				mainMenuButtonClick(false);
			}
		} else {
			// First visit: initialize settings, then show the main page without touching the sleep
			// timeout.
			SettingManager.init(1.2f);

			Console.trace ("Social.localUser.Authenticate");

			mainMenuButtonClick(false);
		}

		Console.trace ("R-Climber v" + SettingManager.VERSION);

		ScreenOverlay.instance.fadeOut(1.25f);
	}

	private void onReportScore(bool result) {
		if(result) {
			Console.trace ("ReportScore: " + SettingManager.score);
		} else {
			Console.warning ("Failed to report timeElapsed");
		}
	}

	/// <summary>
	/// The handler removes itself first so that a later fade's "complete" event doesn't start
	/// another game. It then clears score and bonus and loads scene index 1.
	/// </summary>
	private void eventScreenFadeNewGameComplete(branoren.CustomEvent customEvent) {
		ScreenOverlay.instance.removeEventListener("complete", eventScreenFadeNewGameComplete);
		
		SettingManager.score = 0;
		SettingManager.scoreBonus = 0;
		
		Application.LoadLevel(1);
	}

	/// <summary>
	/// Uses the same one-shot pattern; the application quits only after the fade finishes.
	/// </summary>
	private void eventScreenFadeQuitComplete(branoren.CustomEvent customEvent) {
		ScreenOverlay.instance.removeEventListener("complete", eventScreenFadeQuitComplete);
		Application.Quit();
	}

	/// <summary>
	/// Every page method starts here, so only one of these panels is active at a time.
	/// </summary>
	private void hideSubMenus() {
		mainMenuTransform.gameObject.SetActive(false);
		highScoresTransform.gameObject.SetActive(false);
		highScoresInputTransform.gameObject.SetActive(false);
		highScoresResultTransform.gameObject.SetActive (false);
		optionsTransform.gameObject.SetActive(false);
		aboutTransform.gameObject.SetActive(false);
		confirmationTransform.gameObject.SetActive(false);
	}
	#endregion

	#region unity
	public void Awake() {
		// Debug flags are set in Awake, which Unity runs before any Start.
		Console.DEBUG = true;
		FPSDisplay.DEBUG = false;
		Stats.DEBUG = false;
	}

	public void OnDestroy() {
		// Flushing here and on pause persists settings when the scene unloads or the app is
		// backgrounded.
		SettingManager.flush();
	}

	public void OnApplicationPause(bool pause) {
		SettingManager.flush();
	}
	#endregion
	
	#region Callback
	public void resetScoresCallback(int result) {
		// Any positive result (yes) clears the scores. Either answer returns to the Options page.
		if(result > 0) {
			SettingManager.resetScores();
		}
		optionsButtonClick();
	}
	#endregion
	
	#region Private methods
	/// <summary>
	/// Shows the confirmation panel under the given title and keeps the callback for the yes and no
	/// buttons.
	/// </summary>
	protected void showAlert(string label, string text, ConfirmationResultCallback resultCallback) {
		hideSubMenus();
		title = label;
		confirmationTransform.gameObject.SetActive(true);
		_resultCallback = resultCallback;
	}

	public void showHighScoresInput() {
		hideSubMenus();
		title = "Enter Name";
		highScoresInputTransform.gameObject.SetActive (true);

		Transform inputTransform = highScoresInputTransform.FindChild ("InputField");
		InputField inputField = inputTransform.GetComponent<InputField> ();
		inputField.text = playerName;
	}

	/// <summary>
	/// Stores the typed name as the last player name and adds the current score to the high scores.
	/// It then shows the table, where that score is highlighted.
	/// </summary>
	public void inputHighScoresNameButtonClick() {
		Transform inputTransform = highScoresInputTransform.FindChild ("InputField");
		InputField inputField = inputTransform.GetComponent<InputField> ();
		playerName = inputField.text;

		SettingManager.playerLastName =  playerName;
		SettingManager.addToHighScores();
		currentPage = Page.HighScores;
		highScoresButtonClick();
	}

	public void showHighScoresResult() {
		hideSubMenus();
		title = "Game Over!";
		highScoresResultTransform.gameObject.SetActive (true);

		// Rich-text color tags whiten the two numbers.
		string text = SettingManager.playerLastName + "\nYour Score: <color=white>" + NumberFormatter.formatToInt(SettingManager.score) + "</color>" +
			"\nHighest Score: <color=white>" + NumberFormatter.formatToInt(SettingManager.getHighestScore()) + "</color>";
					
		Transform panelTransform = highScoresResultTransform.FindChild ("Panel_1");
		Transform textTransform = panelTransform.FindChild ("Text");
		Text _text = textTransform.GetComponent<Text> ();
		_text.text = text;
	}

	public void highScoresResultButtonClick() {
		currentPage = Page.Main;
		mainMenuButtonClick (true);
	}

	public void confirmationNoButtonClick() {
		// Requires a callback set earlier by showAlert.
		_resultCallback(0);
	}

	public void confirmationYesButtonClick() {
		_resultCallback(1);
	}
	#endregion

	#region Callbacks from window
	public void appStoreButtonClick() {
		// Ignored while the click delay runs, so a double tap opens the page only once.
		if (_nextButtonClickDelay > 0)
			return;
		_nextButtonClickDelay = 0.5f;

		// On iPhone the store app's own URL scheme is used; elsewhere the web page opens.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Application.OpenURL ("itms-apps://itunes.apple.com/app/r-climber/id975023004");
		} else {
			Application.OpenURL ("https://itunes.apple.com/app/r-climber/id975023004");	
		}
	}

	public void googlePlayButtonClick() {
		if (_nextButtonClickDelay > 0)
			return;
		_nextButtonClickDelay = 0.5f;

		// On Android the store app's URL scheme is used; elsewhere the web page opens.
		if (Application.platform == RuntimePlatform.Android) {
			Application.OpenURL ("market://details?id=com.branoren.CandyClimber");
		} else {
			Application.OpenURL ("https://play.google.com/store/apps/details?id=com.branoren.CandyClimber");	
		}
	}

	public void facebookButtonClick() {
		Console.trace ("facebookButtonClick: " + index + " - " + _nextButtonClickDelay);

		if (_nextButtonClickDelay > 0)
			return;
		_nextButtonClickDelay = 0.5f;

		// Mobile platforms get the mobile page and all others get the desktop page.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			Application.OpenURL ("https://m.facebook.com/rclimber");
		} else {
			Application.OpenURL ("https://www.facebook.com/rclimber");	
		}

		index++;
	}

	public void startGameButtonClick() {
		// Ignored while ScreenOverlay is enabled, so repeated taps during a fade don't add extra
		// listeners.
		if(ScreenOverlay.instance.enabled) return;
		// Forces a garbage collection before the fade and the scene load.
		GC.Collect();
		ScreenOverlay.instance.addEventListener("complete", eventScreenFadeNewGameComplete);
		ScreenOverlay.instance.fadeIn();
	}

	/// <summary>
	/// restoreSleepTimeout is false when called from Start and true when leaving other pages, which
	/// undoes the NeverSleep that Start set.
	/// </summary>
	public void mainMenuButtonClick(bool restoreSleepTimeout) {
		hideSubMenus ();
		title = "R-Climber";

		if (restoreSleepTimeout)
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		
		mainMenuTransform.gameObject.SetActive(true);
		
		// Clearing the score here also means a later visit to High Scores highlights no row.
		SettingManager.score = 0;
		SettingManager.scoreBonus = 0;
		
		// iPhone relabels the App Store button as a rating prompt and hides Google Play; Android
		// does the reverse.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			Transform appStoreTransform = mainMenuTransform.FindChild ("AppStoreButton");
			Transform textTransform = appStoreTransform.FindChild ("Text");
			Text _text = textTransform.GetComponent<Text> ();
			_text.text = "Rate\nUs!";

			Transform googlePlayTransform = mainMenuTransform.FindChild ("GooglePlayButton");
			googlePlayTransform.gameObject.SetActive (false);
		}
		
		if (Application.platform == RuntimePlatform.Android) {
			Transform appStoreTransform = mainMenuTransform.FindChild ("AppStoreButton");
			appStoreTransform.gameObject.SetActive (false);

			Transform googlePlayTransform = mainMenuTransform.FindChild ("GooglePlayButton");
			Transform textTransform = googlePlayTransform.FindChild ("Text");
			Text _text = textTransform.GetComponent<Text> ();
			_text.text = "Rate\nUs!";
		}

		Transform quitTransform = mainMenuTransform.FindChild ("QuitButton");
		// The quit button appears only in desktop standalone players.
		if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.LinuxPlayer) {
			quitTransform.gameObject.SetActive (true);
		} else {
			quitTransform.gameObject.SetActive (false);
		}
	}

	public void highScoresButtonClick() {
		Console.trace ("Social.ShowLeaderboardUI()");
		hideSubMenus ();
		currentPage = Page.HighScores;
		title = "High Scores";
		highScoresTransform.gameObject.SetActive (true);

		Transform panelTransform = highScoresTransform.FindChild ("Panel");

		bool scoreHighlighted = false;
		// When the score is 0, the flag starts out as already highlighted, so no row gets
		// highlighted.
		if (SettingManager.score == 0) {
			scoreHighlighted = true;
		}

		Console.trace ("SettingManager.getScoreCount() = " + SettingManager.getScoreCount());
		// Fills NameText_1 and ScoreText_1 onward, so the panel needs a pair for each stored
		// score.
		for(int i = 0; i < SettingManager.getScoreCount(); i++) {
			string name = SettingManager.scoreList[i].name;
			float score = SettingManager.scoreList[i].score;
			
			Transform nameTextTransform = panelTransform.FindChild ("NameText_" + (i + 1));
			Transform scoreTextTransform = panelTransform.FindChild ("ScoreText_" + (i + 1));
			Text nameText = nameTextTransform.GetComponent<Text> ();
			Text scoreText = scoreTextTransform.GetComponent<Text> ();
			// Only the first row with an equal score turns white. For example, with scores 500,
			// 300, 300 and a current score of 300, row 2 is white and row 3 stays black.
			if(score == SettingManager.score && !scoreHighlighted) {
				nameText.color = Color.white;
				scoreText.color = Color.white;

				scoreHighlighted = true;
			} else {
				nameText.color = Color.black;
				scoreText.color = Color.black;
			}

			nameText.text = string.Empty + (i + 1) + " " + name;
			scoreText.text = NumberFormatter.formatToInt(score);
		}
	}

	/// <summary>
	/// Rebuilds every label and color from SettingManager on each call, so the toggle handlers just
	/// flip a flag and call this again.
	/// </summary>
	public void optionsButtonClick() {
		hideSubMenus ();
		currentPage = Page.Options;
		title = "Options";
		optionsTransform.gameObject.SetActive(true);

		Transform restoreTransform = optionsTransform.FindChild ("RestoreButton");
		// The restore button is shown only on iPhone.
		if (Application.platform != RuntimePlatform.IPhonePlayer) {
			restoreTransform.gameObject.SetActive (false);
		}

		string fxText;
		if (SettingManager.fxEnabled) {
			fxText = "FX ON";
		} else {
			fxText = "FX OFF";
		}

		string musicText;
		if (SettingManager.musicEnabled) {
			musicText = "Music ON";
		} else {
			musicText = "Music OFF";
		}

		string soundText;
		if (SettingManager.soundEnabled) {
			soundText = "Sounds ON";
		} else {
			soundText = "Sounds OFF";
		}

		Transform fxTransform = optionsTransform.FindChild ("FXButton");
		Transform soundTransform = optionsTransform.FindChild ("SoundButton");
		Transform musicTransform = optionsTransform.FindChild ("MusicButton");
		Transform fxTextTransform = fxTransform.FindChild ("Text");
		Transform soundTextTransform = soundTransform.FindChild ("Text");
		Transform musicTextTransform = musicTransform.FindChild ("Text");
		Text fxText_ = fxTextTransform.GetComponent<Text> ();
		Text soundText_ = soundTextTransform.GetComponent<Text> ();
		Text musicText_ = musicTextTransform.GetComponent<Text> ();

		// Disabled options are drawn in half-transparent black.
		if(!SettingManager.fxEnabled) {
			fxText_.color = new Color (0f, 0f, 0f, 0.5f);
		} else {
			fxText_.color = Color.black;
		}

		if(!SettingManager.soundEnabled) {
			soundText_.color = new Color (0f, 0f, 0f, 0.5f);
		} else {
			soundText_.color = Color.black;
		}

		if(!SettingManager.musicEnabled) {
			musicText_.color = new Color (0f, 0f, 0f, 0.5f);
		} else {
			musicText_.color = Color.black;
		}

		fxText_.text = fxText;
		soundText_.text = soundText;
		musicText_.text = musicText;
	}
	
	public void restoreButtonClick() {
		// A restored upgrade turns the demo limit off, as a purchase does.
		if(StoreKit.Restore()) {
			SettingManager.scoreDemoLimiter = -1.0f;
			SettingManager.flush();
		}
	}

	public void resetButtonClick() {
		// Remembers the page to return to; the yes/no answer goes to resetScoresCallback.
		previousPage = currentPage;
		currentPage = Page.Confirmation;
		showAlert("Options", "Reset Scores?", resetScoresCallback);
	}

	public void soundButtonClick() {
		SettingManager.soundEnabled = !SettingManager.soundEnabled;
		optionsButtonClick ();
	}

	public void musicButtonClick() {
		SettingManager.musicEnabled = !SettingManager.musicEnabled;
		optionsButtonClick ();
	}

	public void fxButtonClick() {
		SettingManager.fxEnabled = !SettingManager.fxEnabled;
		optionsButtonClick ();
	}

	public void aboutButtonClick() {
		hideSubMenus();
		currentPage = Page.About;
		title = "About";
		
		// Mobile keeps the panel's text as laid out, while other platforms replace it with a fixed
		// credits text.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
		} else {
			Transform panelTransform = aboutTransform.FindChild("Panel");
			Transform textTransform = panelTransform.FindChild("Text");
			Text _text = textTransform.GetComponent<Text> ();
			_text.text = "\nWelcome to R-Climber." +
				"\n\nDesigned and developed" +
				"\nby Jordan Reyes." +
				"\n\nMusic by Sam Porter." +
				"\n\n" +
				"\n\n" +
				"\n\n<color=white>contact@mail.example</color>";
		}

		aboutTransform.gameObject.SetActive(true);
	}

	public void quitGameButtonClick() {
		if(ScreenOverlay.instance.enabled) return;
		ScreenOverlay.instance.addEventListener("complete", eventScreenFadeQuitComplete);
		ScreenOverlay.instance.fadeIn();
	}

	public void Update() {
		// Escape on About, HighScores or Options returns to the main page.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// The Confirmation, name entry and result pages ignore Escape.
			switch(currentPage) {
				case Page.About:
				case Page.HighScores:
				case Page.Options: {
					currentPage = Page.Main;
					mainMenuButtonClick(true);
					break;
				}
			}
		}

		// The delay falls by the scaled frame time and never drops below 0.
		_nextButtonClickDelay = Mathf.Clamp01 (_nextButtonClickDelay - Time.deltaTime);
		// Sine of time times 4, scaled by 8, gives a swing of ±8 degrees with a period of about
		// 1.57 s. The App Store button turns about forward and the other two about back, so they
		// swing opposite to it.
		float angle = Mathf.Sin (Time.timeSinceLevelLoad * 4) * 8;
		appStoreTransform.localRotation = Quaternion.AngleAxis (angle, Vector3.forward);
		googlePlayTransform.localRotation = Quaternion.AngleAxis (angle, Vector3.back);
		facebookTransform.localRotation = Quaternion.AngleAxis (angle, Vector3.back);
	}
	#endregion
}
