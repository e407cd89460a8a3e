/*
 * A pickup that collects on contact with a Player-tagged collider. The trigger ignores objects in
 * the REMOVE state and passes itself to the player's addBonus; only when that returns true does it
 * play the hit sound at half volume and return to the pool. Start finds the child and shadow
 * transforms that Update relies on, lowers the shadow slightly, and shows it only when FX are
 * enabled.
 */
using System;
using UnityEngine;
using branoren;

[AddComponentMenu("Scripts/Objects/BonusController")] 
public class BonusController : ObjectBase
{
	public float duration;
	public float controllabilityAdjust;
	public float massAdjust;
	public float speedAdjust;
	public float score;
	
	public Type type;
	
	private Transform child;
	private Transform shadow;
	private Quaternion defaultRotation;
	
	public enum Type {
		Shield,
		MagicDrink,
		Rocket,
		Star,
		None
	}
	
	public void OnTriggerEnter(Collider collider)
	{
		if (collider.CompareTag("Player"))
		{
			PlayerController player = collider.GetComponent<PlayerController>();
			
			if (state == State.REMOVE)
				return;
			
			bool result = player.addBonus(this);
			
			if (result)
			{
				SoundPlayer.instance.play("bonusHit", false, "sound");
				SoundPlayer.instance.setVolume("bonusHit", 0.5f);
				ObjectPool.poolInstance(gameObject);
			}
		}
	}
	
	public void Start()
	{
		child = transform.FindChild("child");
		
		// Hide shadow based on FX settings
		shadow = transform.FindChild("shadow");
		
		Vector3 shadowPosition = shadow.localPosition;
		shadowPosition += new Vector3(0f, -0.05f, 0f);
		shadow.localPosition = shadowPosition;
		
		shadow.gameObject.SetActive(SettingManager.fxEnabled);
		
		defaultRotation = child.localRotation;
	}
	
	public void Update()
	{		
		// Pause game
		if (Time.timeScale == 0)
			return;

		// Swings the child between -25 and +25 degrees about z, on top of the rest rotation saved
		// in Start; sin(t*5) repeats every 2π/5 ≈ 1.26 seconds.
		float angle = Mathf.Sin(Time.timeSinceLevelLoad * 5) * 25f; // 5x, 25 degrees
		child.localRotation = defaultRotation * Quaternion.AngleAxis(angle, Vector3.forward);
 	}
}
