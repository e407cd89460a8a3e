/*
 * Draws a black full-screen overlay. fadeIn raises its opacity from 0 to 1 and fadeOut lowers it
 * from 1 to 0 over the given seconds, optionally dimming master volume to match. It dispatches
 * COMPLETE when the fade ends.
 */
using UnityEngine;
namespace branoren
{		
	public class ScreenOverlay : MonoBehaviourDispatcher
	{						
		static ScreenOverlay _instance;

		public Texture2D overlayTexture;
		
		float fadeDelta;
		float fadeIntensity = 1.0f;
		
		bool _fadeVolume = false;
		
		Rect screenRect;
		
		public static ScreenOverlay instance {
			get { 
				if (_instance != null) return _instance;
				throw new UnityException("ScreenOverlay instance is not initialized.");						
			}
		}
		
		public void Awake()
		{			
			_instance = this;
		}
		
		public bool fadeIsFinished()
		{
			return enabled == false;	
		}

		public void fadeIn() {
			fadeIn(1.0f);
		}

		public void fadeIn(float time) {
			fadeIn(time, true);
		}

		public void fadeIn(float time, bool fadeVolume) {
			// Rate per second: a 2-second fade changes opacity by 0.5 each second.
			fadeDelta = 1 / time;
			fadeIntensity = 0.0f;
			_fadeVolume = fadeVolume;
			enabled = true;
		}
		
		public void fadeOut() {
			fadeOut(1.0f);
		}

		public void fadeOut(float time) {
			fadeOut(time, true);
		}		

		public void fadeOut(float time, bool fadeVolume) {
			fadeDelta = -1 / time;
			fadeIntensity = 1.0f;
			_fadeVolume = fadeVolume;
			enabled = true;
		}

		public void Start()
		{		
			screenRect = new Rect(0, 0, Screen.width, Screen.height);					
		}
		
		public void OnGUI()
		{
			if (fadeIntensity > 0)
			{			
				GUI.depth = 0;
				GUI.color = new Color(0, 0, 0, fadeIntensity);
				
				GUI.DrawTexture(screenRect, overlayTexture);
			
				GUI.color = Color.white;
			}
		}
	

		public void Update()
		{									
			// Unscaled time keeps fades running while the game is paused, and the 0.15 s cap stops
			// a long frame from skipping most of a fade.
			float delta =  Mathf.Clamp(Time.unscaledDeltaTime, 0, 0.15f);
			
			float di = fadeDelta * delta;

			fadeIntensity = Mathf.Clamp(fadeIntensity + di, 0, 1);
			
			// Volume mirrors opacity: at 0.25 opacity the sound plays at 0.75.
			if (_fadeVolume) SoundPlayer.instance.volume = 1.0f - fadeIntensity;
			
			// COMPLETE fires once, when the fade ends; the overlay stays enabled at 1 to keep the
			// screen covered, and a listener may start the next fade.
			if ( fadeDelta != 0 && (fadeIntensity == 0 || fadeIntensity == 1.0f) )
			{
				fadeDelta = 0;
				dispatchEvent( new CustomEvent(CustomEvent.COMPLETE) );
			}

			if ( fadeIntensity == 0 )
			{
				// Only a cleared overlay disables itself, so fadeIsFinished stays false after a
				// fadeIn.
				enabled = false;
			}
		}
	}
}
