/*
 * Drives the camera rig: its parent transform follows the object collector with an eased height
 * offset and tilts toward device or keyboard input. Update reads the input into acceleration, and
 * LateUpdate, which Unity runs after every Update of the frame, turns it into position and
 * rotation. Start sets the field of view from the screen shape and caches scene objects, so the
 * SkyscraperController and SoundPlayer instances must exist by then.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Objects/CameraController")]
public class CameraController : MonoBehaviour
{
	/// <summary>
	/// Layer indices are looked up by name in Awake, and NameToLayer gives -1 for a layer that does
	/// not exist.
	/// </summary>
	public static int layerDynamic;
	public static int layerStatic;

	Vector3              acceleration;
	PlayerController     player;
	Transform            objectCollector;
	Transform            soundPlayer;
	Transform            parentTransform;
	Vector3              _targetPosition = new Vector3();
	Vector3              _shake = new Vector3();
	float                _shift = 12.5f;
	

	public void Awake()
	{
		layerDynamic = LayerMask.NameToLayer("Dynamic");
		layerStatic  = LayerMask.NameToLayer("Static");
	}

	public void Start()
	{
		acceleration = new Vector3();
		acceleration = new Vector3();
		_targetPosition = new Vector3();

		player = SkyscraperController.instance.player;
		objectCollector = SkyscraperController.instance.objectCollector;
		soundPlayer = SoundPlayer.instance.transform;
		parentTransform = transform.parent;

		// Height over width: a 1080 by 1920 portrait screen gives 1.78 and takes the last branch
		// (69), while 768 by 1024 gives 1.33 and gets 70.
		var aspectRatio = (float)Screen.height / Screen.width;
		Console.trace("Screen.height = " + Screen.height);
		Console.trace("Screen.width = " + Screen.width);
		Console.trace("aspectRatio = " + aspectRatio);
		Console.trace("camera.aspect = " + GetComponent<Camera>().aspect);

		if (aspectRatio < 1.5f)
		{
			GetComponent<Camera>().fieldOfView = 70.0f;
		} 
		else if (aspectRatio < 1.6f)
		{
			GetComponent<Camera>().fieldOfView = 60.0f;
		}
		else if (aspectRatio < 1.7f)
		{
			GetComponent<Camera>().fieldOfView = 64.0f;
		}
		else
		{
			GetComponent<Camera>().fieldOfView = 69.0f;
		}
	}

    public void Update()
	{
		if (Time.timeScale == 0.0f)
		{
			return;
		}

		if (Application.platform == RuntimePlatform.Android ||
		    Application.platform == RuntimePlatform.IPhonePlayer)

		{
			acceleration.x = Input.acceleration.x;
			acceleration.y = Input.acceleration.y;
		} else
		{
			acceleration.x = Input.GetAxis("Horizontal");
			acceleration.y = Input.GetAxis("Vertical");
			// Keyboard axes run from -1 to 1, so desktop tilt reaches at most a third of that
			// range.
			acceleration /= 3.0f;
		}

		// With no input, y is 0.5, which LateUpdate turns into a 9 degree pitch.
		acceleration.y += 0.5f;

		Stats.setValue("acceleration.x", branoren.NumberFormatter.format(acceleration.x));
		Stats.setValue("acceleration.y", branoren.NumberFormatter.format(acceleration.y));

		soundPlayer.position = parentTransform.position;
	}

	public void LateUpdate()
	{
		_targetPosition = objectCollector.localPosition;
		_shake = Vector3.zero;

		if (player.activeBonus == BonusController.Type.MagicDrink)
		{
			// The height offset eases toward 10.5 at two per second of frame time, toward 10 under
			// Rocket plus a jitter of up to 0.35, and toward 11 otherwise.
			_shift = Mathf.Lerp(_shift, 10.5f, 12.0f / 6 * Time.deltaTime);
		} else
		{
		if (player.activeBonus == BonusController.Type.Rocket)
		{
			_shake = Random.insideUnitSphere * 0.35f;
			_shift = Mathf.Lerp(_shift, 10.0f, 12.0f / 6 * Time.deltaTime);
		} else
		{
			_shift = Mathf.Lerp(_shift, 11.0f, 12.0f / 6 * Time.deltaTime);
		}
		}

		_targetPosition.y += _shift;
		parentTransform.position = Vector3.Lerp(parentTransform.localPosition, _targetPosition + _shake, 25.2f / 6 * Time.deltaTime);

		// Input y becomes pitch around the x axis and input x becomes yaw around the y axis.
		var x = acceleration.x * 22;
		var y = acceleration.y * 18;
		var accelerationVector = new Vector3(y, x, 0);
		
		
		var accelerationQuaternion = Quaternion.Euler(accelerationVector);
		transform.parent.rotation = Quaternion.Lerp(transform.parent.rotation, accelerationQuaternion, 12.0f / 6 * Time.deltaTime);
	}
}
