/*
 * Builds an endless tower of rows that scroll past an object collector. Start clears the existing
 * rows and stacks fourteen new ones. Each frame, Update adds score, and updateItem raises the
 * collector at the player's speed and recycles each row that drops six units below it into a new
 * one on top. Before each row, addItem recomputes score-based weights, picks a row kind and raises
 * frontPosition by one cell. Rows reach this singleton through instance, which Awake sets.
 */
using UnityEngine;

using System.Collections.Generic;
using branoren;

[AddComponentMenu("Scripts/Tower/SkyscraperController")]
public class SkyscraperController : MonoBehaviour 
{	
	// constants
	const int count = 14;
	// inspector variables	
	public float scoreFactor;
	public string[] prefabBorderList;	
	public string[] prefabElementList;			
	// singleton	
	static SkyscraperController _instance;
	// private variables
	PlayerController _player;	
	int _rowIndex;
	float[] probabilityScale;		
	
    bool _scoreDemoLimiterIsAdded;
	
	Transform _itemsTransform;		
	Transform _objectCollectorTransform;
	
	Vector3 acceleration = Vector3.zero;
	
	/// <summary>
	/// Newest, topmost row, or null before any row is added.
	/// </summary>
	public SkyscraperRow prevRow { get { return itemList.Count == 0 ? null : itemList[itemList.Count - 1]; } }
	
	// public variables
	public Vector3 frontPosition;		
	
	public PlayerController player { 
		get { 
			if (_player == null) _player = transform.Find("player").GetComponent<PlayerController>(); 
			return _player; 
		} 
	}		
	
	public SkyscraperController() { }
	
	public Transform objectCollector {
		get {
		  if (_objectCollectorTransform == null) _objectCollectorTransform = transform.Find("objectCollector");
		  return _objectCollectorTransform;
		}
	}

	// monobehaviour methods
	public void Awake()
	{
		_instance = this;
		Console.DEBUG = true;
		FPSDisplay.DEBUG = false;
		Stats.DEBUG = false;
	}
	
	// static methods
	public static BonusManager getBonusManagerInstance() {
		return SkyscraperController.instance.GetComponent<BonusManager>();
	}
	
	public static DecalManager getDecalManagerInstance() {
		return SkyscraperController.instance.GetComponent<DecalManager>();
	}
	
	public static FallingManager getFallingManagerInstance() {
		return SkyscraperController.instance.GetComponent<FallingManager>();
	}
	
	// singleton
	public static SkyscraperController instance {
		get { 
			if (_instance != null) return _instance;
			throw new UnityException("SkyscraperController instance is not initialized.");			
		}
	}

	// properties
	public bool pause {
		set { 
			if (player) player.pause = value; 
		}
	}
	
	private List<SkyscraperRow> itemList = new List<SkyscraperRow>();
		
	TweenLite tween;

	public string prevRowRotatorType = "RowRotatorLeft";
	
	public void Start()
	{				
		Application.targetFrameRate = 60;
		QualitySettings.vSyncCount = 0;

		_itemsTransform = transform.Find("items");
		
		Transform rowCaution = _itemsTransform.Find( "RowCaution" );			
		Vector3 rowCautionPosition = rowCaution.transform.localPosition;
		
		// Pooling must take each row out of items, or childCount never falls and the loop never
		// ends.
		while (_itemsTransform.childCount != 0) 
		{
			Transform row = _itemsTransform.GetChild(0);	
			SkyscraperRow controller = row.GetComponent<SkyscraperRow>();								
			controller.destroy();		
			ObjectPool.poolInstance(row.gameObject);
		}
			
		// Puts the five column origins, at 0 to 8 inside a row, at −4 to 4 around the items
		// origin.
		frontPosition = new Vector3(-4,-12,0);			

		// One weight per element prefab; indexes 0 to 3 are written, so prefabElementList needs at
		// least four entries.
		probabilityScale = new float[prefabElementList.Length];
			
		for (int i = 0; i < count; i++) addItem(false);
		
		if (SettingManager.musicEnabled)	SoundPlayer.instance.setVolumeByGroup("music", 0.3f);
		else								SoundPlayer.instance.setVolumeByGroup("music", 0.0f);				
		
		if (SettingManager.soundEnabled)	SoundPlayer.instance.setVolumeByGroup("sound", 0.35f);
		else								SoundPlayer.instance.setVolumeByGroup("sound", 0.0f);
	}
			
	float rowSimple;
	float rowSlider;
	float rowRotator;			

	public void addItem(bool allowBonus)
	{		
		redistributeProbabilityScale();
	
		bool allowObstacle = itemList.Count > 0;
		
		// border
		if ( _rowIndex % 8 == 0)
		{
			// Every eighth row (index 0, 8, 16 …) also gets a border at the row's position.
			GameObject border = ObjectPool.getInstance("RowBorder");
			border.transform.parent = _itemsTransform;			
			border.transform.localPosition = frontPosition;
			border.transform.localRotation = Quaternion.identity;
		}

		GameObject row;
		
		// The caution row appears once, as the first row added after the score reaches the demo
		// limit.
		if (_scoreDemoLimiterIsAdded == false && SettingManager.score >= SettingManager.scoreDemoLimiter ) {
			row = ObjectPool.getInstance("RowCaution");			
			_scoreDemoLimiterIsAdded = true;
		}
		else if (Random.value < rowSlider && !(prevRow is SkyscraperRowRotator) && !(prevRow is SkyscraperRowSlider)) { // prevent by high frequency event.
			// A slider or rotator never follows either kind. Each test draws a new Random.value,
			// so with both weights at 0.3 a rotator comes up at most about 0.7 × 0.3 = 0.21 of the
			// time.
			row = ObjectPool.getInstance("RowSlider");		
		} 
		else if (Random.value < rowRotator && !(prevRow is SkyscraperRowRotator) && !(prevRow is SkyscraperRowSlider) && prevRow.itemCounts[SkyscraperElement.DrawerItem] == 0) {
			// Alternation relies on the pooled object's name matching its pool key, since row.name
			// is compared with "RowRotatorLeft".
			if (prevRowRotatorType == "RowRotatorLeft") 	row = ObjectPool.getInstance("RowRotatorRight");	
			else 											row = ObjectPool.getInstance("RowRotatorLeft");	
			prevRowRotatorType = row.name;
		}			
		else row = ObjectPool.getInstance("RowDefault");				
			
		row.transform.parent = _itemsTransform;			
		row.transform.localPosition = frontPosition;
		row.transform.localRotation = Quaternion.identity;		
		
		SkyscraperRow controller = row.GetComponent<SkyscraperRow>();
		
		controller.init (probabilityScale, _rowIndex, allowBonus, allowObstacle);
		
		// Rows stack upward by one 2.5-unit cell height.
		frontPosition.y += SkyscraperElement.itemSize.y;
		itemList.Add(controller);

		_rowIndex++;	
	}
	
	/// <summary>
	/// Weights grow with log10 of the score and swing on sine waves with a period of about 3140
	/// points, offset per kind. Raw score 1599 gives score 1600, level log10(100) × 0.16 = 0.32,
	/// rowSlider 0.32 × sin(7.9) ≈ 0.32 and rowRotator 0.32 × sin(5.9) ≈ −0.12, which is clamped to
	/// 0.
	/// </summary>
	private void redistributeProbabilityScale()
	{
		float score = 1 + SettingManager.score;
		
		float level = Mathf.Log10(score / 16.0f) * 0.16f;

		rowSimple			= level * Mathf.Sin( (score + 380) / 500.0f) * 1.0f;
		rowSlider			= level * Mathf.Sin( (score + 2350) / 500.0f) * 1.0f;
		rowRotator			= level * Mathf.Sin( (score + 1350) / 500.0f) * 1.0f;			

		float balcony		= rowSimple * Mathf.Sin( score / 125.0f ) * 0.4f + 0.08f;
		float drawerItem	= rowSimple * Mathf.Sin( (score + 300) / 125.0f ) * 0.4f + 0.08f;
		float holeItem		= level * 0.08f;			
		
		// Each row kind stays at zero below its threshold and is capped at 0.5 above it.
		if (score < 750) rowSlider = 0.0f;
		else rowSlider = Mathf.Clamp(rowSlider, 0, 0.5f);
		
		if (score < 1200) rowRotator = 0.0f;
		else rowRotator = Mathf.Clamp(rowRotator, 0, 0.5f);		
	
		if ( score < 5) balcony = 0;
		else balcony = Mathf.Clamp(balcony, 0, 0.5f);
		
		
		if ( score < 400 ) drawerItem = 0;
		else drawerItem = Mathf.Clamp(drawerItem, 0, 0.5f);
		
		holeItem = Mathf.Clamp(holeItem, 0, 0.25f);				
				
		probabilityScale[ SkyscraperElement.EmptyItem ] = 1.0f;
		probabilityScale[ SkyscraperElement.Balcony ] = balcony;
		probabilityScale[ SkyscraperElement.DrawerItem ] = drawerItem;		
		probabilityScale[ SkyscraperElement.HoleItem ] = holeItem;		
	}
		
	string getItemListXMLDataString()
	{
		string result = "<itemList>\n";
		
		for (int i = 0; i < _itemsTransform.childCount; i++)
		{
			Transform child = _itemsTransform.GetChild(i);
			SkyscraperRow row = child.GetComponent<SkyscraperRow>();			
			if (row)
			{
				string data = 
					"<item elements=\"" + row.ToString() + 
					"\" pos=\"" + child.localPosition + "\">" +
					"</item>\n";
				result += data;				
			}
		}
	
		result += "</itemList>";
		return result;
	}

	public string toXMLString()
	{
		string data = 
			"<levelData>\n" +
				getItemListXMLDataString() + "\n" +
				getFallingManagerInstance ().toXMLString() + "\n";
		
		data += "</levelData>";

		return data;
	}
	
	public void Update()
	{					
		// Time scale 0 freezes scoring and scrolling.
		if (Time.timeScale == 0.0f) return;			
			
		if (tween != null) tween.update(Time.deltaTime);		
		
		// Once the player is culled, music fades out at 0.5 volume per second, e.g. from 0.3 to
		// silence in 0.6 s.
		if (player.state == ObjectBase.STATE_CULLED)
		{
			float volume = SoundPlayer.instance.getVolumeByGroup("music");
			volume = Mathf.Clamp( volume - 0.5f * Time.deltaTime, 0f, 1f);
			SoundPlayer.instance.setVolumeByGroup("music", volume);
		}
						
		if (player.state != ObjectBase.STATE_CULLED && !PauseMenu.closeGame)
		{			
			float bonusPayout;
			
			// Stored bonus pays out at most 0.25 per frame, whatever the frame time: 0.6 pays
			// 0.25, 0.25, then 0.1. Any frame with 0.25 or less left also resets the threshold.
			if (SettingManager.scoreBonus > 0.25f) {
				bonusPayout = 0.25f;
				SettingManager.scoreBonus -= 0.25f;
			} else {
				bonusPayout = SettingManager.scoreBonus;
				SettingManager.scoreBonus = 0.0f;	
				SettingManager.scoreBonusThershold = 0.0f;				
			}			
				
			SettingManager.score += Time.deltaTime * player.speed * scoreFactor + bonusPayout;
		}				
			
		updateItem();
	}	
	
	private void updateItem()
	{		
		Vector3 p = _objectCollectorTransform.localPosition;

		// The collector climbs at the player's speed.
		p.y += Time.deltaTime * player.speed;
			
		_objectCollectorTransform.localPosition = p;
				
		Vector3 playerPosition = player.localPosition;
		
		// die
		if (playerPosition.y < p.y + 2 && player.level < 0.5f)	player.die(true);
		
		for (int i = 0; i < itemList.Count; i++) {
			SkyscraperRow row = itemList[i];
			Transform rowTransform = row.transform;			
							
			// Rows more than 6 units below the collector are taken out, reset, pooled and replaced
			// by a bonus-enabled row on top.
			if (rowTransform.localPosition.y < p.y - 6) {
				
				itemList.RemoveAt(i); // remove first
				
				row.destroy();
				
				ObjectPool.poolInstance(row.gameObject);
				
				addItem(true); // add last
			}
		}	
	}			
}
