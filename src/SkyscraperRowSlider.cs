/*
 * Rocks a weighted box back and forth. FixedUpdate pushes it toward +x for interval seconds, then
 * toward −x until twice the interval, then starts over, while a looping sound follows the box
 * speed.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tower/SkyscraperRowSlider")]
public class SkyscraperRowSlider : SkyscraperRow
{
	Rigidbody box;
	float interval;					
	float counter;	
	int soundChannelIndex = -1;
		
	public void OnEnable()
	{
		Transform t = transform.Find("slideBoxWeight");
		box = t.GetComponent<Rigidbody>();
		
		// Each enable picks a new half-cycle between 2.4 and 4 seconds.
		interval = Random.Range(2.4f, 4.0f);
	}
	
	public override void destroy()
	{
		box.velocity = Vector3.zero;
		SoundPlayer.instance.stop("sliderMove", soundChannelIndex);				
	}
	
	public override void init(float[] probabilityScale, int rowIndex, bool allowBonus, bool allowObstacle)
	{
		soundChannelIndex = SoundPlayer.instance.play("sliderMove", true, "sound");
	}
		
	public void Update()
	{		
		// A speed of 2.5 gives volume 0.5; 5 or more gives full volume.
		float volume = Mathf.Abs( box.velocity.x / 5.0f );
		
		volume = Mathf.Clamp(volume, 0.0f, 1.0f);
		
		SoundPlayer.instance.setVolume("sliderMove", volume,  soundChannelIndex);
	}
	
	public void FixedUpdate()
	{
		if (state == "default") {
			box.velocity += new Vector3(0.05f, 0, 0);
			if (counter > interval) {
				state = "activated";
			}
		}
				
		if (state == "activated") {
			box.velocity += new Vector3(-0.05f, 0, 0);			
			if (counter > interval * 2) {
				state = "default";
				counter = 0;
			}
		}	
			
		counter += Time.deltaTime;
	}
}
