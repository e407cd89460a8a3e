/*
 * Runs a sliding drawer: it opens and closes on a random per-enable interval, eases its "child"
 * along local z, picks one of three texture offsets for the top by how far it has slid, and makes
 * the collider a trigger only while nearly closed. A counter advanced in Update drives both
 * transitions; OnTriggerStay resets it, holding the drawer shut while something overlaps.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tower/GlassController")]
public class GlassController: SkyscraperElement 
{
	public static int COUNT = 0;
	
	private Transform child;
	private Material topMaterial;
	private GameObject top;
	private Collider _collider;
	
	private readonly Vector3 originalPosition = new Vector3(0.0f, 0.0f, 0.0f);
	private readonly Vector3 translatePosition = new Vector3(0.0f, 0.0f, 1.0f);
	
	private Vector2 offsetDefault;
	private Vector2 offsetMiddle;
	private Vector2 offsetActivated;
	private float interval;
	private float counter;

	public void Start () 
	{
		child = transform.Find("child");
		
		top = child.transform.Find("top").gameObject;
		topMaterial = top.GetComponent<Renderer>().material;
		
		_collider = GetComponent<Collider>();
		
		offsetDefault = topMaterial.mainTextureOffset;		
		offsetMiddle = offsetDefault + new Vector2(0.0f, -0.23425f);
		offsetActivated = offsetDefault + new Vector2(0.0f, -0.4685f);
	}

	/// <summary>
	/// STATE_DEFAULT is the closed state. Every other state set plays the drawer sound.
	/// </summary>
	public override int state {
		set {
			base.state = value;
			
			if (state == STATE_DEFAULT)
				return;
			
			SoundPlayer.instance.play("drawerOpen", false, "sound");
		}
	}

	public void OnEnable ()
	{
		interval = Random.Range(1.2f, 2.0f);
		
		// On the first enable Start has not yet run, so child is null and the reset is skipped.
		if (child != null)
		{
			child.localPosition = originalPosition;
			state = STATE_DEFAULT;
			_collider.isTrigger = false;
		}
	}

	public void Update ()
	{		
		if(Time.timeScale == 0.0f)
			return;
		
		if(state == STATE_DEFAULT)
		{
			child.localPosition = Vector3.Lerp(child.localPosition, originalPosition, 5.0f*Time.deltaTime);
			// With interval 1.5 the drawer stays closed until the counter passes 1.5, opens, then
			// closes at 3.0 and the counter restarts.
			if(counter > interval)
			{
				state = STATE_ACTIVATED;
			}
		}
		
		if(state == STATE_ACTIVATED)
		{
			child.localPosition = Vector3.Lerp(child.localPosition, translatePosition, 5.0f*Time.deltaTime);
			if(counter > interval*2.0f)
			{
				state = STATE_DEFAULT;
				counter = 0.0f;
			}
		}
				
		Vector3 position = child.localPosition;
		// z below 0.35 shows the default offset, up to 0.65 the middle one, beyond that the
		// activated one.
		if(position.z < 0.35f)
		{
			topMaterial.mainTextureOffset = offsetDefault;
		} else if (child.localPosition.z < 0.65f) {
			topMaterial.mainTextureOffset = offsetMiddle;
		} else {
			topMaterial.mainTextureOffset = offsetActivated;
		}
		
		if(child.localPosition.z < 0.35f)
		{
			if(!_collider.isTrigger)
				_collider.isTrigger = true;
		} else if(_collider.isTrigger) {
			_collider.isTrigger = false;
		}
		
		counter += Time.deltaTime;
	}

	public void OnTriggerStay (Collider collider)
	{
		counter = 0.0f;
	}
}
