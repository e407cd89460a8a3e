/*
 * Runs one scene light whose intensity pulses on a cosine lasting `duration` seconds, scaled by a
 * fade level from 0 to 1. Start records the base intensity and begins a fade-in, and getInstance
 * returns the last instance that ran Awake.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/LightController")]
public class LightController : MonoBehaviour
{
	static LightController instance;

	float               fadeDelta;
	float               defaultIntensity;
	bool                useDeltaTime;
	
	public float duration = 1.0f;
	float fadeIntensity=1;

	public void Awake()
	{
		instance = this;
	}

	public void fadeIn()
	{
		Console.trace("fadeIn()");

		// This is added per frame, not per second, so a fade-in takes 50 frames, while a fade-out
		// at 0.8 per second takes 1.25 seconds.
		fadeDelta = 0.02f;
		fadeIntensity = 0;
		useDeltaTime = false;
	}

	public void fadeOut()
	{
		Console.trace("fadeOut()");

		fadeDelta = -0.8f;
		fadeIntensity = 1;
		useDeltaTime = true;
	}

	public static LightController getInstance()
	{
		if (instance == null)
		{
			throw new UnityException("LightController instance is not initialized.");
		}

		return instance;
	}

	public void Start()
	{
		defaultIntensity = this.GetComponent<Light>().intensity;

		fadeIn();
	}

	public void Update()
	{
		updateFade();

		var phase = Time.time / duration * 2.0f * Mathf.PI;
		var cycleIntensity = Mathf.Cos(phase);
		// With a base intensity of 1, the light swings between 0 and 2 before the fade is applied.
		this.GetComponent<Light>().intensity = (defaultIntensity + cycleIntensity) * fadeIntensity;
	}

	void updateFade()
	{
		if (useDeltaTime)
		{
			fadeIntensity += fadeDelta * Time.deltaTime;
		} else
		{
			fadeIntensity += fadeDelta;
		}

		fadeIntensity = Mathf.Clamp(fadeIntensity, 0, 1);
	}
}
