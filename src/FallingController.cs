/*
 * Base for pooled falling objects. On enable it finds the required "shadow" child, shows it only
 * when effects are on, and throws the body sideways. Collisions play a hit sound, and disabling
 * stops all motion so a reused instance starts at rest.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/FallingController")]
public class FallingController : ObjectBase
{
	/// <summary>
	/// Seconds since the last hit sound; it does not grow while paused and is not reset on enable.
	/// </summary>
	protected float     _counter;
	protected Rigidbody _rigidbody;
	protected Transform child;
	protected Transform shadow;

	Vector3             acceleration;
	float               accelerationMagnitude;

	public virtual void OnCollisionEnter(Collision collision)
	{
		Console.trace("FallingController::OnCollisionEnter(): " + collision.impactForceSum.magnitude);

		// The 0.75 second gap keeps rapid contacts from stacking sounds.
		if (collision.relativeVelocity.magnitude > 3.8f && _counter > 0.75f)
		{
			_counter = 0;

			// Picks clip 1, 2 or 3; the integer range leaves out its maximum.
			var r = Random.Range(1, 4);
			SoundPlayer.instance.play("fallingObjectHit_0" + r, false, "sound");
		}
	}

	public virtual void OnEnable()
	{
		_rigidbody = GetComponent<Rigidbody>();

		shadow = transform.FindChild("shadow");
		shadow.gameObject.SetActive(SettingManager.fxEnabled);

		var position = shadow.localPosition;
		position += new Vector3(0, -0.05f, 0);

		// A velocity change of up to 110 either way along x (4.4 times 25).
		acceleration = new Vector3(Random.Range(-4.4f, 4.4f), 0, 0) * 25;
		accelerationMagnitude = 3.2f;
		
		_rigidbody.AddForce(acceleration, ForceMode.VelocityChange);
	}

	public void OnDisable()
	{
		_rigidbody.angularVelocity = Vector3.zero;
		_rigidbody.velocity = Vector3.zero;
	}

	public virtual void Update()
	{
		if (Time.timeScale == 0.0f)
		{
			return;
		}

		_counter += Time.deltaTime;
	}

	public virtual void FixedUpdate()
	{
		// This drops by 0.5 each physics step, so from 3.2 it reaches zero on the seventh step and
		// stays there.
		accelerationMagnitude = Mathf.Clamp(accelerationMagnitude - 0.5f, 0, 3.2f);
		acceleration = Vector3.ClampMagnitude(acceleration, accelerationMagnitude);
	}

}
