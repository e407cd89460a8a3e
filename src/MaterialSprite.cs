using UnityEngine;

/// <summary>
/// Runs in the editor too: Update calls invalidateProperties every editor frame so inspector
/// changes show at once.
/// </summary>
[ExecuteInEditMode]
public class MaterialSprite : MonoBehaviour
{
	[SerializeField] private Material _atlas;
	private Material material;
	
	public int xOffset = 0;	
	public int yOffset = 0;
	
	private Vector2 _size = new Vector2();
	private Vector2 _frame = new Vector2();
	
	[SerializeField] private float _planeWidth = 1;
	public float planeHeight = 1;
	
	/// <summary>
	/// Frame size as a fraction of the texture in UV units; it becomes mainTextureScale. Example:
	/// width 0.25 gives totalFrames 4.
	/// </summary>
	[SerializeField] private float _width = 1;
	[SerializeField] private float _height = 1;
	
	public int xCount = 1;
	public int yCount = 1;

	/// <summary>
	/// The serialized field bypasses the fps setter, so Start computes the delay; 31 gives about
	/// 0.032 s per frame.
	/// </summary>
	[SerializeField] private int _fps = 31;
	
	private float nextFrameCounter = 0;
	private float nextFrameDelay = 0;
	private bool _isPlaying = true;
	
	// atlas
	
	public Material atlas
	{
		get { return _atlas; }
		set 
		{ 
			_atlas = value;
			invalidateProperties();
		}
	}
	
	/// <summary>
	/// The atlas plane width property.
	/// </summary>
	public float planeWidth
	{
		get { return _planeWidth; }
		set 
		{
			_planeWidth = value;
			invalidateProperties();
		}
	}
	
	/// <summary>
	/// The atlas width property.
	/// </summary>
	public float width
	{
		get { return _width; }
		set 
		{
			_width = value;
			invalidateProperties();
		}
	}
	
	/// <summary>
	/// The atlas height property.
	/// </summary>
	public float height
	{
		get { return _height; }
		set 
		{
			_height = value;
			invalidateProperties();
		}
	}

	/// <summary>
	/// The atlas frames per second property.
	/// </summary>
	public int fps
	{
		get { return _fps; }
		set 
		{
			_fps = value;
			nextFrameDelay = 1f / _fps;
		}
	}
	
	/// <summary>
	/// If the atlas is playing.
	/// </summary>
	public bool isPlaying
	{
		get { return _isPlaying; }
	}
	
	MeshFilter meshFilter
	{
		get { return GetComponent<MeshFilter>(); }
	}
	
	/// <summary>
	/// Gets or sets the index of the current frame.
	/// </summary>
	public int currentFrame
	{
		get 
		{ 
			// 1-based and counted from the texture's left edge, xOffset columns included. Example:
			// size 0.25 and offset x 0.5 give frame 3.
			return (int)(_frame.x / _size.x) + 1; 
		}
		protected set 
		{
			// Writes the material directly, so an atlas must be assigned and Start must have run.
			_frame.x = (width * xOffset) + _size.x * (value - 1);
			
			material.mainTextureOffset = _frame;
			material.mainTextureScale = _size;
		}
	}
	
	/// <summary>
	/// Start playing the next atlas from the current frame.
	/// </summary>
	public void play()
	{
		_isPlaying = true;
	}
	
	/// <summary>
	/// Stops playing the atlas.
	/// </summary>
	public void stop()
	{
		_isPlaying = false;
	}
	
	/// <summary>
	/// Gets the count of frames.
	/// </summary>
	/// <returns>The count of frames.</returns>
	public int totalFrames
	{
		// Counts every column across the whole texture, not just xCount.
		get { return (int)(1 / _size.x); }
	}
	
	/// <summary>
	/// Quad centred on the origin. Its u coordinates run 1 to 0 from left to right, so the image is
	/// mirrored horizontally.
	/// </summary>
	void initializeMeshFilter()
	{
		gameObject.AddComponent<MeshFilter>();
		
		float w = planeWidth / 2;
		float h = planeHeight / 2;
		
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] {
			new Vector3(-w, -h, 0),
			new Vector3( w, -h, 0),
			new Vector3( w,  h, 0),
			new Vector3(-w,  h, 0)
		};
		
		mesh.normals = new Vector3[] {
			new Vector3(0, 0, 1),
			new Vector3(0, 0, 1),
			new Vector3(0, 0, 1),
			new Vector3(0, 0, 1)
		};
		
		mesh.uv = new Vector2[] {
			new Vector2(1, 0),
			new Vector2(0, 0),
			new Vector2(0, 1),
			new Vector2(1, 1)
		};
		
		mesh.triangles = new int[] {0, 1, 3, 1, 2, 3};

		mesh.name = this.name + "Mesh";
		meshFilter.mesh = mesh;
	}

	void initializeRenderer()
	{
		gameObject.AddComponent<MeshRenderer>();
		GetComponent<Renderer>().material = material;
	}

	void invalidateProperties()
	{
		// Mesh and renderer are created only when missing, so planeWidth and planeHeight affect
		// only the first creation.
		if (meshFilter == null) 
		{
		    initializeMeshFilter();
		}
		
		if (GetComponent<Renderer>() == null)
		{
			initializeRenderer();
		}

		// Assign the size and the initial offset based on xOffset and yOffset.
		_size = new Vector2(width, height);
		// Rows count from the top of the texture. Example: yOffset 0 and height 0.25 give y 0.75.
		_frame = new Vector2(width * xOffset, 1 - (height * (yOffset+1)));
		
		// In play mode, reading renderer.material yields a per-renderer copy. In edit mode a new
		// Material copy is set as sharedMaterial, so the atlas asset itself is not modified; the
		// previous copy is destroyed, so copies don't pile up frame after frame.
		if (Application.isPlaying)
		{
			if (atlas != null)
			{
				GetComponent<Renderer>().material = atlas;
				material = GetComponent<Renderer>().material;
			}
		}
		else 
		{
			if (atlas != null)
			{
				if (material != null) DestroyImmediate(material);
				GetComponent<Renderer>().sharedMaterial = new Material(atlas);
				material = GetComponent<Renderer>().sharedMaterial;
			}
			
			nextFrame ();
		}
	}
	
	/// <summary>
	/// Go to the specified frame and start playing the atlas.
	/// </summary>
	/// <param name="frame">The index of the frame.</param>
	public void gotoAndPlay(int frame)
	{
		currentFrame = frame;
		play();
	}
	
	/// <summary>
	/// Go to the specified frame and stop.
	/// </summary>
	/// <param name="frame">The index of the frame.</param>
	public void gotoAndStop(int frame)
	{
		currentFrame = frame;
		stop();
	}
	
	public void Start()
	{
		nextFrameCounter = 0;
		// Derived here because the serialized fps value never passes through the setter.
		nextFrameDelay = 1 / (float)fps;

		invalidateProperties();
		nextFrame();
	}
	
	public void Update()
	{	
		if (Application.isPlaying)
		{
			// Pause game
			if (Time.timeScale == 0)
				return;	
			
			if (isPlaying)
			{		
				nextFrameCounter += Time.deltaTime;
				
				// Reset to zero rather than reduced by the delay, so leftover time is dropped and
				// at most one frame advances per Update.
				if (nextFrameCounter > nextFrameDelay)
				{
					nextFrameCounter = 0;              
					nextFrame();
				}
			}
		}
		else 
		{
			invalidateProperties();
		}
	}
	
	private void nextFrame()
	{		
		// Move to next frame
		_frame.x += _size.x;

		// Start from the beginning
		if (_frame.x >= (width * xOffset) + (_size.x * xCount))
		{
			_frame.x = width * xOffset;
		}		
		
		// Null until an atlas is assigned; the offset still advances.
		if (material != null)
		{
			// Move the atlas texture to simulate frame switch
			material.mainTextureOffset = _frame;
			material.mainTextureScale = _size;
		}
	}
}
