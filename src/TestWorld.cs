/*
 * Test behaviour that builds a repeating timer whose ticks toggle the bubble's renderer, making it
 * blink.
 */
using UnityEngine;
using branoren;

public class TestWorld : MonoBehaviour {
	public Transform bubbleTransform;
	public Transform rocketTransform;

	private MaterialSprite rocketSprite;
	private Timer bonusDisappearTimer;

	private void eventBonusDisappearTimer(CustomEvent customEvent) {
		Console.trace("eventBonusDisappearTimer: " + bubbleTransform.GetComponent<Renderer>().enabled);
		// Flipping enabled on each tick shows and hides the bubble by turns.
		bubbleTransform.GetComponent<Renderer>().enabled = !bubbleTransform.GetComponent<Renderer>().enabled;
	}

	private void eventBonusDisappearTimerComplete(CustomEvent customEvent) {
		Console.trace("rocketSprite.gotoAndStop(1)");
	}
	
	// Use this for initialization
	public void Awake () {
		Console.DEBUG = true;
	}

	public void Start () {
		// Delay is in milliseconds: a tick every 0.25 s, stopping after 7 ticks.
		bonusDisappearTimer = new Timer(250, 1 * 7);
		bonusDisappearTimer.addEventListener("timer", eventBonusDisappearTimer);
	}

	public void FixedUpdate () {

	}
}
