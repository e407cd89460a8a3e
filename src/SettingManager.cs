using System;
using UnityEngine;
using branoren;

/// <summary>
/// Contains application configuration: scores and preferences across different game sessions.
/// </summary>
public class SettingManager
{
	/// <summary>
	/// The presence of the "version" key in PlayerPrefs is what init uses to tell that saved data
	/// exists.
	/// </summary>
	public static float VERSION = 0;

	/// <summary>
	/// Current game score.
	/// </summary>
	public static float score = 0;
	
	/// <summary>
	/// Extra player bonus.
	/// </summary>
	public static float scoreBonus = 0;

	/// <summary>
	/// The extra player bonus.
	/// </summary>
	public static float scoreBonusThershold = 0;

	/// <summary>
	/// The demo score limiter.
	/// </summary>
	public static float scoreDemoLimiter = 0;

	/// <summary>
	/// The last player name used to save score.
	/// </summary>
	public static string playerLastName = string.Empty;

	/// <summary>
	/// The score list.
	/// </summary>
	public static ScoreData[] scoreList = new ScoreData[10];

	/// <summary>
	/// The achievements.
	/// </summary>
	public static Achievements achievements = new Achievements();

	/// <summary>
	/// The global statistics information.
	/// </summary>
	public static Statistics statistics = new Statistics();
	
	/// <summary>
	/// If the game has been initialized.
	/// </summary>
	public static bool initialized = false;
	
	/// <summary>
	/// Flag indicates if the current session is the first one (application start).
	/// </summary>
	public static bool firstSession = true;
	
	/// <summary>
	/// If the fx features should be enabled.
	/// </summary>
	public static bool fxEnabled = true;

	/// <summary>
	/// If the music should be enabled.
	/// </summary>
	public static bool musicEnabled = true;
	
	/// <summary>
	/// If the sound should be enabled.
	/// </summary>
	public static bool soundEnabled = true;
	
	/// <summary>
	/// If the tutorial should be enabled.
	/// </summary>
	public static bool tutorialEnabled = true;
	
	/// <summary>
	/// Local storage for high scores and other information.
	/// </summary>
	private static SharedObject sharedObject = new SharedObject();

	/// <summary>
	/// Adds the score to the high scores table but only if the current score is really high.
	/// </summary>
	/// <seealso cref="#getHighestScore"/>
	public static void addToHighScores()
	{
		// Keeps the table in descending order. A score is inserted above the first lower row, rows
		// below shift down and the last is dropped; an equal score does not displace a row.
		// Example: [900, 500, 300] with 600 gives [900, 600, 500].
		for (int i=0; i < getScoreCount(); i++)
		{
			if (scoreList[i].score < score)
			{
				// Shift all elements down every time
				for (int j=getScoreCount()-1; j > i; j--)
				{
					// Values are copied between rows, so each row keeps its own ScoreData object.
					scoreList[j].name = scoreList[j-1].name;
					scoreList[j].score = scoreList[j-1].score;
				}
				
				// Add new score
				scoreList[i].name = playerLastName;
				scoreList[i].score = score;
				break;
			}
		}
	}
	
	/// <summary>
	/// Flush the configuration to the local storage.
	/// </summary>
	public static void flush()
	{
		// Before init, nothing is written, so defaults never overwrite stored values.
		if (!initialized)
			return;
		
		// Save settings
		PlayerPrefs.SetFloat("version", VERSION);
		
		sharedObject.setFloat("score_demo_limiter",scoreDemoLimiter);
		sharedObject.setBool("fx", fxEnabled);
		sharedObject.setBool("music", musicEnabled);
		sharedObject.setBool("sound", soundEnabled);
		sharedObject.setBool("tutorial", tutorialEnabled);
		
		sharedObject.setString("name_last", playerLastName);

		// All 10 rows are written, empty ones included.
		for (int i=0; i < getScoreCount(); i++)
		{
			PlayerPrefs.SetString("name_"+i, scoreList[i].name);
			PlayerPrefs.SetFloat("score_"+i, scoreList[i].score);
		}
	}
	
	/// <summary>
	/// Gets the count of high scores.
	/// </summary>
	/// <returns>The score count.</returns>
	public static int getScoreCount()
	{
		return scoreList.Length;
	}
	
	/// <summary>
	/// Gets the highest score.
	/// </summary>
	/// <returns>The highest score.</returns>
	public static float getHighestScore()
	{
		if (scoreList.Length > 0)
		{
			// Slot 0 holds the top score because addToHighScores keeps the table in descending
			// order.
			return scoreList[0].score;
		}
		else
		{
			return 0;
		}
	}
		
	/// <summary>
	/// Initialize the application configuration.
	/// </summary>
	/// <param name="version">Application version (must be more than last version).</param>
	public static void init(float version = 1)
	{
		// Runs once per process; later calls ignore their version argument.
		if (initialized)
			return;

		VERSION = version;

		// Creates the row objects before they are filled from storage or flushed; scoreList
		// entries are null before this.
		resetScores();
		
		// No data
		if (!PlayerPrefs.HasKey("version"))
		{
			// Demo version control settings
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				scoreDemoLimiter = 1250;
				Console.trace("We use in-app: scoreDemoLimiter = " + scoreDemoLimiter);
			}
			else // Google Play
			{
				scoreDemoLimiter = float.MaxValue;
				Console.trace("We don;t use in-app: scoreDemoLimiter = " + scoreDemoLimiter);
			}
			
			flush();
		}
		else 
		{
			// A missing key falls back to 0.
			scoreDemoLimiter = sharedObject.getFloat("score_demo_limiter", 0);
			playerLastName = sharedObject.getString("name_last", string.Empty);
			
			fxEnabled = sharedObject.getBool("fx", true);
			musicEnabled = sharedObject.getBool("music", true);
			soundEnabled = sharedObject.getBool("sound", true);
			
			tutorialEnabled = sharedObject.getBool("tutorial", true);
			
			// Rows read back from the name_i and score_i keys that flush writes.
			for (int i=0; i < getScoreCount(); i++)
			{
				string playerName = PlayerPrefs.GetString("name_"+i);
				float playerScore = PlayerPrefs.GetFloat("score_"+i);
				
				scoreList[i].name = playerName;
				scoreList[i].score = playerScore;
			}
		}
		
		initialized = true;
	}

	/// <summary>
	/// Determines if the comparative score is a new high score.
	/// </summary>
	/// <returns><c>true</c> if is new high score; otherwise, <c>false</c>.</returns>
	public static bool reachHighScore()
	{
		for (int i=0; i < getScoreCount(); i++)
		{
			// True exactly when addToHighScores would insert the score; ties do not count.
			if (scoreList[i].score < score)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Resets the high scores table.
	/// </summary>
	public static void resetScores()
	{
		// Also clears the current score and the last player name, not just the table.
		score = 0;
		playerLastName = string.Empty;
		
		for (int i=0; i < getScoreCount(); i++)
		{
			scoreList[i] = new ScoreData();
		}
	}
}
