using UnityEngine;

public class UseBody : MonoBehaviour {

	// Use this for initialization
	public void Start () {

	}
	
	/// <summary>
	/// Called on the fixed physics step rather than every rendered frame.
	/// </summary>
	public void FixedUpdate () {
	
	}
}
