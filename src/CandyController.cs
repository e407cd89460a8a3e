/*
 * Adds a random z spin of up to 1600 to the falling-object setup each time the object is enabled.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/CandyController")]
public class CandyController : FallingController
{
	public override void OnEnable()
	{
		base.OnEnable();

		var randomTorque = new Vector3(0, 0, Random.Range(-1600.0f, 1600.0f));
		_rigidbody.AddTorque(randomTorque, ForceMode.VelocityChange);
	}
}
