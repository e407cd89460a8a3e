/*
 * Spins a propeller with a constant torque whose direction is flipped at random on each enable. It
 * plays a looping sound from init to destroy, with volume following the spin speed.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tower/SkyscraperRowRotator")]
public class SkyscraperRowRotator : SkyscraperRow
{
	Rigidbody propeller;

	Vector3 torque = new Vector3(0, 0, 128);
	
	int soundChannelIndex = -1;
	
	public void OnEnable()
	{
		Transform t = transform.Find("propeller");
		propeller = t.GetComponent<Rigidbody>();
		
		if (Random.value < 0.5f) torque.z *= -1;
	}
	
	public override void destroy()
	{
		propeller.angularVelocity = Vector3.zero;	
		
		SoundPlayer.instance.stop("rotatorMove", soundChannelIndex);	
	}
	
	public override void init(float[] probabilityScale, int rowIndex, bool allowBonus, bool allowObstacle)
	{
		soundChannelIndex = SoundPlayer.instance.play("rotatorMove", true, "sound");
	}

	public void Update()
	{		
		// Volume scales with spin: 1.75 rad/s gives 0.5, and 3.5 or more gives full volume.
		float volume = Mathf.Abs( propeller.angularVelocity.z / 3.5f );
		
		volume = Mathf.Clamp(volume, 0.0f, 1.0f);
		
		SoundPlayer.instance.setVolume("rotatorMove", volume, soundChannelIndex);
	}
		
	public void FixedUpdate()
	{
		propeller.AddTorque(torque);
	}
}
