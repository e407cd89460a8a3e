/*
 * A falling object that drifts along a random upward direction, renewed every second. It keeps
 * turning back toward the rotation it had on its first enable, with a small z wobble. Hitting the
 * player or an obstacle pushes that body away in the x-y plane.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/MermaidController")]
public class MermaidController : FallingController
{
	public Vector3                centerOfMass  = Vector3.zero;
	
	float                         deltaTime;
	Quaternion                    defaultRotation;
	float                         radius        = 2.0f;
	float                         pushPower     = 750;
	Vector3                       _velocity     = new Vector3();
	float                         delayTime     = 1.0f;

	public override void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.CompareTag("Player") ||
		    collision.collider.CompareTag("Obstacle"))
		{
			var collider = collision.collider;
			var center   = GetComponent<Rigidbody>().worldCenterOfMass;
			var pointA   = collider.GetComponent<Rigidbody>().worldCenterOfMass;
			var direction = pointA - center;
			direction.z = 0;
			direction.Normalize();

			// Zeroing the counter first stops the base call from playing a second clip for the
			// same contact.
			_counter = 0;

			var r = (int)(Random.value * 3) + 1;
			SoundPlayer.instance.play("fallingObjectHit_0" + r, false, "sound");

			if (collision.collider.CompareTag("Player"))
			{
				var player = collider.GetComponent<PlayerController>();
				// The player gets the full 750, and obstacles get half.
				player.push(direction * pushPower, ForceMode.Acceleration);
			} else
			{
				collider.GetComponent<Rigidbody>().AddForce(direction * pushPower * 0.5f, ForceMode.Acceleration);
			}
		}

		base.OnCollisionEnter(collision);
	}

	public override void OnEnable()
	{
		base.OnEnable();

		if (child == null)
		{
			child = transform.Find("child");
			// Set only on the first enable, so reused instances keep the same rest rotation.
			defaultRotation = transform.rotation;
		}

		calculateForces();
	}

	void calculateForces()
	{
		// The angle lies between 30 and 150 degrees, so y is always positive, and the speed is 4,
		// so 90 degrees gives (0, 4).
		float radians = Random.Range(Mathf.PI / 6.0f, Mathf.PI / 6.0f * 5.0f);
		
		_velocity.x = radius * Mathf.Cos(radians) * 2;
		_velocity.y = radius * Mathf.Sin(radians) * 2;
	}

	public override void Update()
	{
		base.Update();

		deltaTime += Time.deltaTime;

		if (deltaTime >= delayTime)
		{
			calculateForces();
			deltaTime = 0;
		}
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();

		// Scaling by mass gives the same acceleration for any weight.
		_rigidbody.AddForce(_velocity * _rigidbody.mass);
		
		rotationStabilize(0);
	}
	
	void rotationStabilize(float torqueAngle)
	{
		var currentRotation = transform.rotation;
		var relativeRotation = currentRotation * Quaternion.Inverse(defaultRotation);

		float angle   = 0;
		Vector3 axis  = Vector3.zero;
		relativeRotation.ToAngleAxis(out angle, out axis);
		
		var wobble = Mathf.Sin(Time.timeSinceLevelLoad * 4.0f) * 2;
		// The target spin works against the offset from the rest rotation, and the 5 percent blend
		// each step eases toward it.
		axis *= -(angle * 4 * Time.deltaTime);
		axis.z += wobble + torqueAngle;
		_rigidbody.angularVelocity = Vector3.Lerp(_rigidbody.angularVelocity, axis, 0.05f);
		
	}
}
