/*
 * Each physics step sets body2's velocity toward body1's renderer-bounds center, and stops it once
 * within 0.2 units.
 */
using UnityEngine;
using branoren;

public class TestManager : MonoBehaviour {
	public Transform body1;
	public Transform body2;

	// Use this for initialization
	void Start () {

	}
	
	void FixedUpdate () {
		Bounds b = body1.GetComponent<Renderer>().bounds;

		Vector3 source = b.center;
		Vector3 target = body2.GetComponent<Renderer>().bounds.center;
		Vector3 direction = target - source;

		if (direction.magnitude < 0.2f) {
			body2.GetComponent<Rigidbody>().velocity = Vector3.zero;
			return;
		}

		// Speed falls with distance: at 4 units t is 2, and with a 0.02 s step the velocity
		// becomes 0.04.
		float t = 4 / Mathf.Sqrt(direction.magnitude);

		Console.trace ("direction.magnitude: " + direction.magnitude);

		direction.Normalize();

		Vector3 impulse = -direction * t * Time.deltaTime;
		
		Console.trace("force: " + impulse.magnitude);

		Debug.DrawLine(target, target + impulse);
		body2.GetComponent<Rigidbody>().velocity = impulse;
		
	}
}
