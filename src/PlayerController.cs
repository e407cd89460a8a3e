/*
 * Flies the player avatar up the tower. Update eases speed and avatar height toward targets, reads
 * tilt or the horizontal axis as steering, and counts down the active bonus and push recovery;
 * FixedUpdate turns steering and the vertical gap to a point above the object collector into a
 * target velocity and angular correction. addBonus and removeBonus switch mass, controllability,
 * visuals, sounds, height and speed, sharing a timer that blinks the bonus visual before expiry.
 * die sets STATE_CULLED, halting both loops, then reloads scene 0 after a fade. Start must run
 * first to resolve transforms, rigidbody and timer.
 */
using UnityEngine;
using branoren;

[AddComponentMenu("Scripts/Objects/PlayerController")]
public class PlayerController : ObjectBase
{
	public const int ANIM_STATE_MOVE = 1;	
	public const int ANIM_STATE_FLY = 2;	
	public const int ANIM_STATE_COMPACT = 3;
	
	/// <summary>
	/// Scales steering into the x target velocity in FixedUpdate; addBonus adds the bonus's
	/// controllability adjustment and removeBonus restores the constant.
	/// </summary>
	private float xControllability = X_CONTROLLABILITY;
	/// <summary>
	/// Gain on the vertical gap to the follow point; FixedUpdate raises it further as the avatar
	/// level climbs.
	/// </summary>
	private float yControllability = Y_CONTROLLABILITY;

	public const float X_CONTROLLABILITY = 6.2f;	
	public const float Y_CONTROLLABILITY = 1.8f;
	/// <summary>
	/// Blend weight per physics step toward the stabilizing angular velocity; 0.025 turns slowly,
	/// the Rocket value 0.8 snaps almost at once.
	/// </summary>
	private float rotationStabilizationFactor = 0.025f;
	public const float SPEED = 3.85f;

	private float _speed;
	private float _speedDefault;
	private float _speedDestination;

	public float speed {
		get { return _speed; }
	}
	
	private float _level;
	private float _levelDefault;
	private float _levelDestination;
	/// <summary>
	/// One progress value in 0..1 and one duration serve both the speed and level eases, so
	/// changeLevel and changeSpeed are called in pairs with equal times; calling one alone restarts
	/// the other's ease from its stored start.
	/// </summary>
	private float _lerp;
	private float _lerpTime;
	
	public float level {
		get { return _level; }
	}

	private Vector3 acceleration = Vector3.zero;

	private Transform objectCollector;
	private BonusController.Type currentBonus = BonusController.Type.None;
	/// <summary>
	/// Set to the current bonus once its expiry blink has started, so the blink timer starts only
	/// once per bonus; None means no blink pending.
	/// </summary>
	private BonusController.Type removedBonus = BonusController.Type.None;
	private float currentBonusDuration = 0.0f;
	private Timer bonusDisappearTimer;
	private TweenLite tween;

	/// <summary>
	/// Returns false and changes nothing while a MagicDrink or Rocket is active. Every accepted
	/// bonus adds its score; a Star stops there.
	/// </summary>
	public bool addBonus (BonusController bonus)
	{
		if (currentBonus == BonusController.Type.MagicDrink || 
		    currentBonus == BonusController.Type.Rocket) 
			return false;
		
		SettingManager.scoreBonusThershold += bonus.score;
		SettingManager.scoreBonus += bonus.score;
		
		if(bonus.type == BonusController.Type.Star)
			return true;
		
		if (currentBonus == BonusController.Type.Shield)
		{
			// A second Shield refreshes the first: the blink stops, the shield shows again,
			// blinking may trigger anew and the duration restarts, with no new height or speed
			// ease.
			if (bonus.type == BonusController.Type.Shield)
			{
				if(bonusDisappearTimer.running)
					bonusDisappearTimer.stop();
				if(!shield.objectEnabled)
					shield.objectEnabled = true;
				removedBonus = BonusController.Type.None;
				currentBonusDuration = bonus.duration;
				return true;
			}
			else 
			{
				// The ease back to defaults started by this removal is overwritten by the new
				// bonus's changeLevel and changeSpeed below.
				removeBonus(currentBonus);
			}			
		}
		
		currentBonus = bonus.type;
		currentBonusDuration = bonus.duration;
		
		xControllability = X_CONTROLLABILITY + bonus.controllabilityAdjust;
		rotationStabilizationFactor = 0.025f;
		rigidbody.mass = 5.0f + bonus.massAdjust;
		
		switch(bonus.type)
		{
		case BonusController.Type.MagicDrink:
			SoundPlayer.instance.play("playerBubble", true, "sound");
			_animator.SetInteger("state", ANIM_STATE_COMPACT);
			
			// MagicDrink and Rocket turn the collider off; Update turns it back on only after the
			// bonus ends and the ease back is over 75% done.
			collider.enabled = false;
			bubble.objectEnabled = true;
			
			changeLevel(2.4f, 2.0f);
			changeSpeed(PlayerController.SPEED + bonus.speedAdjust, 2.0f);
			break;
		case BonusController.Type.Shield:
			_animator.SetInteger("state", ANIM_STATE_MOVE);
			shield.objectEnabled = true;
			changeLevel(0.4f, 2.0f);
			changeSpeed(PlayerController.SPEED + bonus.speedAdjust, 2.0f);
			break;
		case BonusController.Type.Rocket:
			SoundPlayer.instance.play("playerRocket", true, "sound");
			_animator.SetInteger("state", ANIM_STATE_FLY);
			
			collider.enabled = false;
			_particleSystem.Play();
			rocket.objectEnabled = true;
			rotationStabilizationFactor = 0.8f;
			
			changeLevel(2.4f, 1.0f);
			changeSpeed(PlayerController.SPEED + bonus.speedAdjust, 1.0f);
			break;
		}
		
		return true;
	}
	
	public BonusController.Type activeBonus {
		get { return currentBonus; }
	}

	public void tweenUpdateLevel (object value)
	{
		Vector3 position = transform.localPosition;
		position.z = (float)value;
		transform.localPosition = position;
	}

	public void removeBonus (BonusController.Type bonusType)
	{
		// Resets all bonus state regardless of bonusType, which only picks the visuals, sounds and
		// dropped props to handle.
		removedBonus = BonusController.Type.None;
		
		currentBonus = BonusController.Type.None;
		currentBonusDuration = 0.0f;
		
		xControllability = X_CONTROLLABILITY;
		yControllability = Y_CONTROLLABILITY;
		rotationStabilizationFactor = 0.025f;
		rigidbody.mass = 5.0f;
		
		if(bonusDisappearTimer.running)
			bonusDisappearTimer.stop();
		
		switch(bonusType)
		{
			
		case BonusController.Type.MagicDrink:
			SoundPlayer.instance.stop("playerBubble", 0);
			_animator.SetInteger("state", ANIM_STATE_MOVE);
			bubble.objectEnabled = false;
			break;
			
		case BonusController.Type.Shield:
			_animator.SetInteger("state", ANIM_STATE_MOVE);
			shield.objectEnabled = false;
			
			// The shield visual is replaced by a pooled prop placed at its pose and flung with an
			// impulse of -10 on x and upward, plus a spin about z; the rocket gets the same below.
			GameObject shieldButton = ObjectPool.getInstance("PlayerButton");
			shieldButton.transform.position = shield.position;
			shieldButton.transform.rotation = shield.rotation;
			shieldButton.GetComponent<Rigidbody>().AddForce(new Vector3(-10.0f, 10.0f, 2.4f), ForceMode.Impulse);
			shieldButton.GetComponent<Rigidbody>().AddTorque(new Vector3(0.0f, 0.0f, 4.0f), ForceMode.Impulse);
			break;
			
		case BonusController.Type.Rocket:
			SoundPlayer.instance.stop("playerRocket", 0);			
			_animator.SetInteger("state", ANIM_STATE_MOVE);
			rocket.objectEnabled = false;
			_particleSystem.Stop();
			
			GameObject rocketObject = ObjectPool.getInstance("PlayerRocket");
			rocketObject.transform.position = rocket.position;
			rocketObject.transform.rotation = rocket.rotation;
			rocketObject.GetComponent<Rigidbody>().AddForce(new Vector3(-10.0f, 20.0f, 1.2f), ForceMode.Impulse);
			rocketObject.GetComponent<Rigidbody>().AddTorque(new Vector3(0.0f, 0.0f, 4.0f), ForceMode.Impulse);
			break;
		}
		
		// Both eases share the 2.5 s duration, ending at the default height 0.4 and SPEED.
		changeLevel(0.4f, 2.5f);
		changeSpeed(PlayerController.SPEED, 2.5f);
	}

	Rigidbody _rigidbody;

	public Rigidbody rigidbody { 
		get { 
			return _rigidbody;
		} 
		set { 
			_rigidbody = value; 
		} 
	}	

	public void Start ()
	{	
		if(!SettingManager.initialized)
			SettingManager.init(1.0f);
		
		_speed = PlayerController.SPEED;
		_speedDefault = PlayerController.SPEED;
		_speedDestination = PlayerController.SPEED;
		
		_level = 0.4f;
		_levelDefault = 0.4f;
		_levelDestination = 0.4f;
		
		_lerp = 0.0f;
		_lerpTime = 1.0f;

		rigidbody = GetComponent<Rigidbody>();
		objectCollector = SkyscraperController.instance.objectCollector;
		
		avatarTransform = transform.Find("avatar");
		shieldTransform = avatarTransform.Find("planePlayerShield");
		bubbleTransform = avatarTransform.Find("planePlayerBubble");
		rocketTransform = avatarTransform.Find("planePlayerRocket");
		shadowTransform = avatarTransform.Find("shadow");
		
		Vector3 shadowPosition = shadowTransform.localPosition;		
		shadowPosition += new Vector3(0.0f, -0.05f, 0.0f);
		shadowTransform.localPosition = shadowPosition;
		shadowTransform.gameObject.SetActive(SettingManager.fxEnabled);

		_animator = avatarTransform.GetComponent<Animator>();		
		_collider = GetComponent<Collider>();		
		_particleSystem = avatarTransform.Find("particleRocket").GetComponent<ParticleSystem>();
		
		bonusDisappearTimer = new Timer(200, 7);
		// Each tick of this timer toggles the current bonus visual, which makes it blink during
		// the last 1.6 s.
		bonusDisappearTimer.addEventListener("timer", eventBonusDisappearTimer);
		
		defaultRotation = transform.rotation;
		
		shield.objectEnabled = false;
		bubble.objectEnabled = false;
		rocket.objectEnabled = false;
	}	
	
	public bool pause {
		set {
			if(value)
			{
				SoundPlayer.instance.pause("playerBubble", 0);
				SoundPlayer.instance.pause("playerRocket", 0);
			} else {
				if(bubble.objectEnabled)
				    SoundPlayer.instance.play("playerBubble", true, "sound");
				if(rocket.objectEnabled)
				    SoundPlayer.instance.play("playerRocket", true, "sound");
			}
		}
	}

	Transform avatarTransform;
	Transform shieldTransform;
	Transform bubbleTransform;
	Transform rocketTransform;
	Transform shadowTransform;
	
	public MonoBehaviourProxy bubble {
		get { return bubbleTransform.GetComponent<MonoBehaviourProxy>(); }
	}
	
	public MonoBehaviourProxy rocket {
		get { return rocketTransform.GetComponent<MonoBehaviourProxy>(); }
	}
	
	public MonoBehaviourProxy shield {
		get { return shieldTransform.GetComponent<MonoBehaviourProxy>(); }
	}	

	private void eventBonusDisappearTimer (CustomEvent customEvent)
	{
		// Blink handler: flips the active bonus's visual, with the bubble and rocket sounds and
		// the rocket particles following it.
		switch (currentBonus)
		{
		case BonusController.Type.MagicDrink:
			bubble.objectEnabled = !bubble.objectEnabled;
			
			if(bubble.objectEnabled)
				SoundPlayer.instance.play("playerBubble", true, "sound");
				else SoundPlayer.instance.stop("playerBubble", 0);
			
			break;		
		case BonusController.Type.Shield:
			shield.objectEnabled = !shield.objectEnabled;
			break;
		case BonusController.Type.Rocket:
			if (rocket.objectEnabled)
			{
				SoundPlayer.instance.stop("playerRocket", 0);
				rocket.objectEnabled = false;
				_particleSystem.Stop();
			} else {
				SoundPlayer.instance.play("playerRocket", true, "sound");
				rocket.objectEnabled = true;
				_particleSystem.Play();
			}
			break;
		}
	}

	private void eventChangeLevelComplete (CustomEvent customEvent = null)
	{
		tween.removeEventListener("complete", eventChangeLevelComplete);
		tween = null;
	}

	private void eventDieDelayTimerComplete (CustomEvent customEvent = null)
	{
		// The listener goes on before fadeIn starts; its handler removes it again and reloads
		// scene 0.
		ScreenOverlay.instance.addEventListener("complete", eventScreenFadePlayerDieComplete);
		ScreenOverlay.instance.fadeIn();
	}

	private void eventScreenFadePlayerDieComplete (CustomEvent customEvent)
	{
		ScreenOverlay.instance.removeEventListener("complete", eventScreenFadePlayerDieComplete);
		dieImmediately();
	}

	private void changeLevel (float level, float time)
	{
		_levelDefault = _level;
		_levelDestination = level;
		_lerp = 0.0f;
		_lerpTime = time;
	}

	private void changeSpeed (float speed, float time)
	{		
		_speedDefault = _speed;
		_speedDestination = speed;
		_lerp = 0.0f;
		_lerpTime = time;
	}

	/// <summary>
	/// STATE_CULLED marks death. A repeated call returns early, so the fade and level reload happen
	/// only once.
	/// </summary>
	public void die (bool delay)
	{		
		if(this.state == STATE_CULLED)
			return;
		
		// Setting this first makes Update and FixedUpdate return at once, freezing the eases and
		// steering.
		state = STATE_CULLED;

		if (activeBonus != BonusController.Type.None)
			removeBonus(activeBonus);
		
		if (tween != null && tween.isPlaying)
			tween.stop();
		
		changeSpeed(0.0f, 1.0f);
		
		if(SoundPlayer.instance.isPlaying("playerBubble", 0))
			SoundPlayer.instance.stop("playerBubble", 0);
		
		if(SoundPlayer.instance.isPlaying("playerRocket", 0))
			SoundPlayer.instance.stop("playerRocket", 0);
		
		_animator.SetInteger("state", ANIM_STATE_COMPACT);
		
		// A z impulse of 160 with velocity zeroed and gravity on leaves the body spinning as it
		// drops.
		rigidbody.AddTorque(new Vector3(0.0f, 0.0f, 160.0f), ForceMode.Impulse);
		rigidbody.velocity = Vector3.zero;
		rigidbody.useGravity = true;

		SoundPlayer.instance.play("playerBottom", false, "sound");
		
		// With delay the fade starts when a one-shot timer completes; otherwise it starts at once.
		if(delay)
		{
			Timer dieDelayTimer = new Timer(1500, 1);
			dieDelayTimer.addEventListener("timerComplete", eventDieDelayTimerComplete);
			dieDelayTimer.start();
		} else {
			eventDieDelayTimerComplete();
		}
	}

	private void dieImmediately ()
	{
		Application.LoadLevel(0);
	}

	public void push (Vector3 force, ForceMode mode)
	{
		// A Shield halves the push and keeps the animation; otherwise the avatar goes compact and
		// Update restores its animation 0.25 s later.
		if (activeBonus == BonusController.Type.Shield)
		{
			rigidbody.AddForce(force * 0.5f, mode);
		} else {
			_animator.SetInteger("state", ANIM_STATE_COMPACT);
			_pushCounter = 0.25f;
			rigidbody.AddForce(force, mode);
		}
	}

	private float _pushCounter = -1.0f;
	private Vector3 _targetForce = new Vector3();
	private Vector3 _targetPosition = new Vector3();
	
	public void OnDrawGizmos ()
	{
		Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.6f);
		Gizmos.DrawWireSphere(_targetPosition, 0.5f);
	}
	
	private void rotateAround ()
	{
		Vector3 angular = new Vector3(0.0f, 0.0f, 8.0f);
		rigidbody.angularVelocity = Vector3.Lerp(rigidbody.angularVelocity, angular, 0.05f);
	}
	
	private void rotationStabilize (float torqueAngle)
	{		
		Quaternion current = transform.rotation;
		Quaternion target = Quaternion.RotateTowards(current, defaultRotation, 1.0f);
		
		float angle;
		Vector3 axis;
		
		target.ToAngleAxis(out angle, out axis);
		
		// The negated angle-axis of that stepped rotation is the counter-spin; steering adds 6 per
		// unit on z, so torqueAngle 1 adds 6.
		axis = axis * -angle;
		axis.z += 6.0f * torqueAngle;
		
		rigidbody.angularVelocity = Vector3.Lerp(rigidbody.angularVelocity, axis, rotationStabilizationFactor);
	}
	
	Quaternion defaultRotation;
	Animator _animator;
	Collider _collider;
	ParticleSystem _particleSystem;
	
	float _targetDistance = 0.0f;

	public void Update ()
	{
		if(Time.timeScale == 0.0f)
			return;
		
		if(this.state == STATE_CULLED)
			return;
		
		if(tween != null)
			tween.update(Time.deltaTime);
		
		// Example: with _lerpTime 2 at 60 frames per second progress grows about 0.0083 per frame
		// and reaches 1 after two seconds; the clamp holds it there.
		_lerp = Mathf.Clamp01(_lerp + (Time.deltaTime / _lerpTime));
		_speed = Mathf.Lerp(_speedDefault, _speedDestination, LerpEase.easeInOut(_lerp));
		_level = Mathf.Lerp(_levelDefault, _levelDestination, LerpEase.easeInOut(_lerp));

		Vector3 avatarPosition = Vector3.zero;
		avatarPosition.z = _level;
		
		avatarTransform.localPosition = avatarPosition;
		
		if (rigidbody.IsSleeping())
			rigidbody.WakeUp();
		
		// Tilt is tripled on mobile; elsewhere the horizontal axis is used as is. Both are
		// negated.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			acceleration.x = -Input.acceleration.x;
			acceleration *= 3.0f;
		} else {
			acceleration.x = -Input.GetAxis("Horizontal");
			acceleration *= 1.0f;
		}
		
		Stats.setValue("distance", _targetDistance);
		Stats.setValue("animator.speed", _animator.speed);
				
		Stats.setValue("acceleration.x", acceleration.x);
		Stats.setValue("localPosition.x", localPosition.x);
		
		// The animator speeds up by 1.35 per second while the follow point is over 2.5 away and
		// slows back otherwise, kept within 1 to 1.5.
		if(_targetDistance > 2.5f)
		{
			_animator.speed = Mathf.Clamp(_animator.speed + 1.35f*(Time.deltaTime), 1.0f, 1.5f);
		} else {
			_animator.speed = Mathf.Clamp(_animator.speed - 1.35f*(Time.deltaTime), 1.0f, 1.5f);
		}				

		// Beyond 3.5 either side on x, steering toward that edge is dropped, while steering back
		// toward the centre is kept.
		if(this.localPosition.x < -3.5f)
		{
			acceleration.x = Mathf.Clamp(acceleration.x, 0.0f, float.MaxValue);
			
		} else if(localPosition.x > 3.5f) {
			acceleration.x = Mathf.Clamp(acceleration.x, float.MinValue, 0.0f);			
		}

		if (currentBonus != BonusController.Type.None)
		{			
			// The check precedes the decrement, so the bonus is removed on the frame after its
			// time goes negative.
			if (currentBonusDuration >= 0.0f)
			{			
				currentBonusDuration -= Time.deltaTime;

				// Under 1.6 s left the blink starts once; removedBonus blocks restarting it each
				// frame.
				if (currentBonusDuration < 1.6f && removedBonus == BonusController.Type.None)
				{
					removedBonus = currentBonus;
					
					bonusDisappearTimer.reset();
					bonusDisappearTimer.start();
				}				
			} else {
				removeBonus(currentBonus);
			}
		} else if (_lerp > 0.75f && !_collider.enabled) {
			_collider.enabled = true;
		}
		
		if(_pushCounter > 0.0f)
		{
			_pushCounter = Mathf.Clamp01(_pushCounter - Time.deltaTime);
			
			if(_pushCounter == 0.0f) {
				
				if(currentBonus == BonusController.Type.MagicDrink)
				{
					_animator.SetInteger("state", ANIM_STATE_COMPACT);					
				} else if (currentBonus == BonusController.Type.Rocket) {
					_animator.SetInteger("state", ANIM_STATE_FLY);					
				} else {
					_animator.SetInteger("state", ANIM_STATE_MOVE);
				}
				
				_pushCounter = -1.0f;
			}
		}
		
		float angle = Mathf.Sin(Time.timeSinceLevelLoad * 10) * 8;		
		shield.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);		
	}

	public void FixedUpdate ()
	{				
		if(this.state == STATE_CULLED)
			return;
		
		// MagicDrink and a running push spin the body; otherwise it is steered back toward
		// defaultRotation.
		if (currentBonus == BonusController.Type.MagicDrink || _pushCounter > 0.0f)
		{
			rotateAround();
		} else {
			rotationStabilize(-acceleration.x);
		}

		Vector3 force;
		force.x = (xControllability * acceleration.x);
		force.z = 0.0f;

		Vector3 position = transform.position;
		
		_targetPosition = objectCollector.transform.position;
		_targetPosition.y += 7.6f;

		Vector3 direction = (_targetPosition - position);
		
		// factor is 0 at the default height 0.4 and 1 at the bonus height 2.4, raising the
		// vertical gain from 1.8 to 4.2.
		float factor = ((_level - 0.4f) / 2.0f);
		
		force.y = (yControllability + factor * 2.4f) * direction.y;		
		_targetForce = force;

		_targetPosition.x = 0.0f;
		_targetPosition.z = 0.0f;
		position.x = 0.0f;
		position.z = 0.0f;
		
		_targetDistance = Vector3.Distance(_targetPosition, position);
		
		// Velocity moves 15% toward the target per physics step; steering 1 aims at x speed 6.2.
		rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, _targetForce, 0.15f);
	}

}
