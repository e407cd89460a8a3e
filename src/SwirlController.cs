/*
 * Adds a constant sideways push and spin to a falling object, with random strength and side picked
 * on each enable.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Objects/SwirlController")]
public class SwirlController : FallingController
{
	private Vector3 _lineralForce;
	private Vector3 _torqueForce;

	public override void OnEnable ()
	{
		base.OnEnable();
		
		float direction = -UnityEngine.Random.Range(1.0f, 5.0f);
		
		if(UnityEngine.Random.value < 0.5f)
			direction = -direction;
		
		// Force and torque take opposite signs: direction -3 gives x force 450 and z torque -300.
		_lineralForce = new Vector3(-direction, 0.0f, 0.0f) * 150.0f;
		_torqueForce = new Vector3(0.0f, 0.0f, direction) * 100.0f;
	}

	public override void FixedUpdate ()
	{		
		base.FixedUpdate();
		
		_rigidbody.AddForce(_lineralForce, ForceMode.Force);
		_rigidbody.AddTorque(_torqueForce, ForceMode.Force);
	}
}
