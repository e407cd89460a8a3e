/*
 * Builds each level's objects in code. register hands menu and climb to Engine as the builders for
 * levels 0 and 1. Each builder creates its objects, sets their fields and ends with
 * screenServices. Helpers do the repeated work: make creates a named object with components under
 * an optional parent, and prefab makes an unparented, inactive one. row, border, element, bonus,
 * falling, ejected and cloud give each pooled kind its colliders, bodies, tags and children.
 * Engine.LoadLevel runs a builder with messages held back, then sends Awake only to components on
 * active objects, so anything switched off here starts without Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using branoren;

/// <summary>
/// The two levels, built in code as the engine would build them from their scene files: level 0 is
/// the main menu, level 1 the climb. Art, sounds and materials are blank placeholders; the values an
/// inspector would hold are plain ones under which the game's own rules hold.
/// </summary>
public static class Levels
{
	/// <summary>
	/// Must run before Engine.LoadLevel, which throws for a level number with no registered
	/// builder; registering the same number again replaces the earlier builder.
	/// </summary>
	public static void register()
	{
		Engine.Register(0, menu);
		Engine.Register(1, climb);
	}

	/// <summary>
	/// Every menu label and field hangs under one root Canvas holding MainMenu, so their printed
	/// paths in this level all begin with Canvas/.
	/// </summary>
	public static void menu()
	{
		GameObject canvas = make("Canvas", null, typeof(MainMenu));
		text("Text", make("TitleImage", canvas));
		text("Text", make("ScrollRect", make("Console", canvas)));
		make("Copyright", canvas);

		GameObject mainPanel = make("MainMenuPanel", canvas);
		text("Text", make("AppStoreButton", mainPanel), "App\nStore");
		text("Text", make("GooglePlayButton", mainPanel), "Google\nPlay");
		make("FacebookButton", mainPanel);
		make("QuitButton", mainPanel);

		// scoresPanel is the inner Panel, not HighScoresPanel itself. The loop gives it twenty
		// empty labels as direct children, from NameText_1 and ScoreText_1 through NameText_10 and
		// ScoreText_10.
		GameObject scoresPanel = make("Panel", make("HighScoresPanel", canvas));
		for (int i = 1; i <= 10; i++)
		{
			text("NameText_" + i, scoresPanel);
			text("ScoreText_" + i, scoresPanel);
		}
		// The menu's only InputField, so the example's type command, which fills the first active
		// InputField it finds, reaches this one while HighScoresInputPanel is active.
		make("InputField", make("HighScoresInputPanel", canvas), typeof(InputField));
		text("Text", make("Panel_1", make("HighScoresResultPanel", canvas)));

		GameObject options = make("OptionsPanel", canvas);
		make("RestoreButton", options);
		text("Text", make("FXButton", options));
		text("Text", make("SoundButton", options));
		text("Text", make("MusicButton", options));
		text("Text", make("Panel", make("AboutPanel", canvas)));
		make("ConfirmationPanel", canvas);

		screenServices();
	}

	public static void climb()
	{
		// Each entry pairs a freshly built inactive prefab with a copy count. The 27 entries give,
		// for example, 40 of Element_1 and one each of RowCaution, PlayerButton and PlayerRocket.
		// RowRotatorLeft and RowRotatorRight are built alike and differ only by name.
		GameObject pool = make("ObjectPool", null, typeof(ObjectPool));
		pool.GetComponent<ObjectPool>().entries = new ObjectPoolEntry[] {
			entry(rowBorder(), 3),
			entry(row("RowDefault", typeof(SkyscraperRowCompound)), 16),
			entry(row("RowSlider", typeof(SkyscraperRowSlider)), 2),
			entry(row("RowRotatorLeft", typeof(SkyscraperRowRotator)), 2),
			entry(row("RowRotatorRight", typeof(SkyscraperRowRotator)), 2),
			entry(row("RowCaution", typeof(SkyscraperCautionRow)), 1),
			entry(element("Element_1"), 40),
			entry(element("Element_2"), 8),
			entry(element("Element_4"), 16),
			// The balcony carries a spring, and a hole is a portal too.
			entry(element("Balcony", typeof(SpringController)), 6),
			entry(element("Drawer", typeof(GlassController)), 6),
			entry(element("Hole", typeof(HoleController), typeof(PortalController)), 4),
			entry(border("BorderLeft_1"), 8),
			entry(border("BorderLeft_2"), 8),
			entry(border("BorderRight_1"), 8),
			entry(border("BorderRight_2"), 8),
			entry(bonus("BonusShield", BonusController.Type.Shield, 8f, 0f, 20f), 2),
			entry(bonus("BonusMagicDrink", BonusController.Type.MagicDrink, 6f, 2f, 30f), 2),
			entry(bonus("BonusRocket", BonusController.Type.Rocket, 5f, 4f, 40f), 2),
			entry(bonus("BonusStar", BonusController.Type.Star, 0f, 0f, 50f), 2),
			entry(falling("Candy", typeof(CandyController)), 4),
			entry(falling("Swirl", typeof(SwirlController)), 4),
			entry(falling("Mermaid", typeof(MermaidController)), 4),
			entry(ejected("PlayerButton"), 1),
			entry(ejected("PlayerRocket"), 1),
			entry(cloud("Cloud_1"), 6),
			entry(cloud("Cloud_2"), 6)
		};

		// One root object carries all four managers. Each string in the lists below is the name of
		// a prefab among the pool entries above, such as BorderLeft_1, so a name changed in one
		// place must be changed in the other.
		GameObject tower = make("Skyscraper", null, typeof(SkyscraperController), typeof(BonusManager), typeof(FallingManager), typeof(DecalManager));
		SkyscraperController skyscraper = tower.GetComponent<SkyscraperController>();
		skyscraper.scoreFactor = 5f;
		skyscraper.prefabBorderList = new string[] { "BorderLeft_1", "BorderLeft_2", "BorderRight_1", "BorderRight_2" };
		skyscraper.prefabElementList = new string[] { "Element_1", "Balcony", "Drawer", "Hole" };
		BonusManager bonuses = tower.GetComponent<BonusManager>();
		bonuses.probability = 0.15f;
		bonuses.prefabList = new string[] { "BonusShield", "BonusMagicDrink", "BonusRocket", "BonusStar" };
		// There is one weight per name, in the same order as prefabList: Shield 0.3, MagicDrink
		// 0.2, Rocket 0.2 and Star 0.3, which sum to 1. The falling weights below, 0.4, 0.3 and
		// 0.3, also sum to 1.
		bonuses.probabilityScale = new float[] { 0.3f, 0.2f, 0.2f, 0.3f };
		FallingManager fallingManager = tower.GetComponent<FallingManager>();
		fallingManager.prefabList = new string[] { "Candy", "Swirl", "Mermaid" };
		fallingManager.probabilityScale = new float[] { 0.4f, 0.3f, 0.3f };
		// An empty array rather than null, so the list exists but holds no prefabs.
		tower.GetComponent<DecalManager>().prefabList = new string[0];

		// The scene held a caution row and a few rows; the tower pools them when it starts.
		GameObject items = make("items", tower);
		// Each call builds a new row, separate from the pooled prefabs made above. It parents the
		// row under items at x -4 and switches it on, so these three rows are active when the
		// level loads.
		place(row("RowCaution", typeof(SkyscraperCautionRow)), items, new Vector3(-4, 30, 0));
		place(row("RowDefault", typeof(SkyscraperRowCompound)), items, new Vector3(-4, -12, 0));
		place(row("RowSlider", typeof(SkyscraperRowSlider)), items, new Vector3(-4, -9.5f, 0));

		// The player is a child of the tower. It has a gravity-free body of mass 5 and a 0.8 by
		// 0.8 by 1 collider.
		GameObject player = make("player", tower, typeof(PlayerController), typeof(Rigidbody), typeof(Collider));
		player.tag = "Player";
		player.transform.localPosition = new Vector3(0, 0.6f, 0);
		player.GetComponent<Rigidbody>().useGravity = false;
		player.GetComponent<Rigidbody>().mass = 5f;
		player.GetComponent<Collider>().size = new Vector3(0.8f, 0.8f, 1f);
		// avatar carries the Animator. The three planes, the shadow and the rocket particles are
		// its children, so they are active only while avatar is.
		GameObject avatar = make("avatar", player, typeof(Animator));
		make("planePlayerShield", avatar, typeof(MonoBehaviourProxy));
		make("planePlayerBubble", avatar, typeof(MonoBehaviourProxy));
		make("planePlayerRocket", avatar, typeof(MonoBehaviourProxy));
		make("shadow", avatar);
		make("particleRocket", avatar, typeof(ParticleSystem));

		// make already adds a Collider here, so box configures that one instead of adding a
		// second. The trigger is centred 4 above the collector and is 14 tall, so it spans -3 to
		// 11 in local y. With the collector at -7, that is -10 to 4 relative to the tower.
		GameObject collector = make("objectCollector", tower, typeof(ObjectCollector), typeof(Collider));
		collector.transform.localPosition = new Vector3(0, -7, 0);
		box(collector, new Vector3(0, 4, 0), new Vector3(30, 14, 10), true);
		make("obstacles", tower);

		GameObject canvas = make("Canvas", null, typeof(InAppPurchaseMenu), typeof(StoreKitDecorator), typeof(PauseMenu));
		GameObject title = make("TitleImage", canvas);
		text("Text", title);
		title.SetActive(false);
		text("Text", make("TopBarImage", canvas));
		make("PauseMenuPanel", canvas).SetActive(false);
		GameObject tutorial = make("TutorialPanel", canvas);
		// Panel_1 to Panel_4 are each off, and their parent is off too, so showing a tutorial page
		// takes switching on both the parent and that panel.
		for (int i = 1; i <= 4; i++) make("Panel_" + i, tutorial).SetActive(false);
		tutorial.SetActive(false);
		make("Copyright", canvas);
		GameObject purchase = make("InAppPurchasePanel", canvas);
		GameObject slides = make("ImagesPanel", make("Panel", purchase));
		for (int i = 1; i <= 3; i++) make("Image_" + i, slides, typeof(Image));
		purchase.SetActive(false);
		GameObject confirmation = make("ConfirmationPanel", canvas);
		text("Text", make("Panel_1", confirmation));
		make("ContinueButton", confirmation);
		confirmation.SetActive(false);

		// The camera sits 20 along z from its rig and is turned 180 degrees about y, so it faces
		// back along negative z toward the tower at the origin; the clouds sit further on, at z
		// -10.
		GameObject rig = make("CameraRig", null);
		GameObject camera = make("Camera", rig, typeof(Camera), typeof(CameraController));
		camera.tag = "MainCamera";
		camera.transform.localPosition = new Vector3(0, 0, 20);
		camera.transform.localRotation = Quaternion.Euler(0, 180, 0);
		make("Light", null, typeof(Light), typeof(LightController));

		// Three clouds are placed live from the start. The two names in prefabList match the
		// pooled Cloud_1 and Cloud_2 prefabs.
		GameObject clouds = make("clouds", null, typeof(CloudManager));
		clouds.transform.localPosition = new Vector3(0, 0, -10);
		clouds.GetComponent<CloudManager>().prefabList = new string[] { "Cloud_1", "Cloud_2" };
		place(cloud("Cloud_1"), clouds, new Vector3(-6, -5, 0));
		place(cloud("Cloud_2"), clouds, new Vector3(2, 3, 0));
		place(cloud("Cloud_1"), clouds, new Vector3(8, 7, 0));

		screenServices();
	}

	/// <summary>
	/// ScreenOverlay, SoundPlayer with every clip the game plays, and TimerSingleton, which both
	/// levels hold.
	/// </summary>
	static void screenServices()
	{
		// A blank Texture2D, so the overlay has a texture to hold.
		make("ScreenOverlay", null, typeof(ScreenOverlay)).GetComponent<ScreenOverlay>().overlayTexture = new Texture2D();
		SoundPlayer sound = make("SoundPlayer", null, typeof(SoundPlayer)).GetComponent<SoundPlayer>();
		// clip takes seconds and turns them into samples at 44100 Hz: 90 seconds becomes 3,969,000
		// samples, which AudioClip.Create turns back into a 90 second length.
		sound.addAsset("mainTheme", clip("mainTheme", 90f));
		foreach (string name in new string[] { "playerBubble", "playerRocket", "rotatorMove", "sliderMove" })
		{
			// These get 2 second clips; the next group gets 0.5 seconds, which is 22050 samples
			// each.
			sound.addAsset(name, clip(name, 2f));
		}
		foreach (string name in new string[] { "playerBottom", "bonusHit", "drawerOpen", "fallingObjectHit_01", "fallingObjectHit_02", "fallingObjectHit_03" })
		{
			sound.addAsset(name, clip(name, 0.5f));
		}
		make("TimerSingleton", null, typeof(TimerSingleton));
	}

	static GameObject make(string name, GameObject parent, params Type[] components)
	{
		// The constructor adds the component types. With a null parent the object stays at the
		// root, as the level's top objects do.
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	static Text text(string name, GameObject parent, string value = "")
	{
		// value defaults to empty. Program's screen print skips empty texts, so such labels show
		// nothing until the game sets them.
		Text label = make(name, parent, typeof(Text)).GetComponent<Text>();
		label.text = value;
		return label;
	}

	static AudioClip clip(string name, float seconds)
	{
		// The clip is mono and not streamed. The cast truncates, so any fraction of a sample is
		// dropped; 0.5 seconds gives exactly 22050 samples.
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	static void box(GameObject go, Vector3 center, Vector3 size, bool trigger)
	{
		// Reuses a Collider the object already has. Calling box after make with typeof(Collider),
		// or twice as rowBorder does, therefore reconfigures one collider rather than adding
		// another.
		Collider collider = go.GetComponent<Collider>() ?? go.AddComponent<Collider>();
		collider.center = center;
		collider.size = size;
		collider.isTrigger = trigger;
	}

	static Rigidbody body(GameObject go, bool gravity)
	{
		Rigidbody rigidbody = go.AddComponent<Rigidbody>();
		rigidbody.useGravity = gravity;
		return rigidbody;
	}

	/// <summary>
	/// A prefab: an inactive object outside every level object, which the pool copies.
	/// </summary>
	static GameObject prefab(string name, params Type[] components)
	{
		// The prefab is inactive and unparented, so it gets no Awake when the level loads and
		// stays out of the tower and canvas trees; place is what turns one into a live object.
		GameObject go = make(name, null, components);
		go.SetActive(false);
		return go;
	}

	static ObjectPoolEntry entry(GameObject prefab, int count)
	{
		ObjectPoolEntry result = new ObjectPoolEntry();
		result.prefab = prefab;
		result.count = count;
		return result;
	}

	/// <summary>
	/// Moves the object under parent and switches it on. This turns a freshly built prefab into a
	/// live level object rather than a pool template.
	/// </summary>
	static void place(GameObject prefab, GameObject parent, Vector3 localPosition)
	{
		prefab.transform.parent = parent.transform;
		prefab.transform.localPosition = localPosition;
		prefab.SetActive(true);
	}

	static GameObject row(string name, Type type)
	{
		GameObject go = prefab(name, type);
		// Sliders and rotators get a child with a gravity-free body, slideBoxWeight or propeller.
		// Rows of other types get only their component, apart from the caution row below.
		if (type == typeof(SkyscraperRowSlider)) body(make("slideBoxWeight", go), false);
		if (type == typeof(SkyscraperRowRotator)) body(make("propeller", go), false);
		if (type == typeof(SkyscraperCautionRow))
		{
			// The trigger is centred at y 1.25 and is 2.5 tall, so it spans 0 to 2.5. The line is
			// centred at 2.75 and is 0.5 tall, so it spans 2.5 to 3 and rests exactly on top of
			// the trigger. It is also 2 wider, spanning -2 to 10 in x against -1 to 9.
			box(go, new Vector3(4, 1.25f, 0), new Vector3(10, 2.5f, 2), true);
			// The line is solid, just above the trigger: an unpaid player stays under it.
			box(make("cautionLine", go), new Vector3(4, 2.75f, 0), new Vector3(12, 0.5f, 2), false);
		}
		return go;
	}

	static GameObject rowBorder()
	{
		GameObject go = border("RowBorder");
		// border has already given this object a 1 by 2.5 by 1 box. box reuses it and reshapes it
		// into a flat slab 12 wide and 0.5 tall, centred 4 along x, keeping the tag and body.
		box(go, new Vector3(4, 0, 0), new Vector3(12, 0.5f, 1), false);
		return go;
	}

	static GameObject border(string name)
	{
		GameObject go = prefab(name);
		go.tag = "SkyscraperBorder";
		box(go, Vector3.zero, new Vector3(1, 2.5f, 1), false);
		body(go, false);
		return go;
	}

	static GameObject element(string name, params Type[] hazards)
	{
		// Passing no hazard types gives a plain SkyscraperElement. Passing any replaces it, so
		// Balcony, Drawer and Hole carry only their own controllers.
		GameObject go = prefab(name, hazards.Length > 0 ? hazards : new Type[] { typeof(SkyscraperElement) });
		// The name check comes first, so Drawer takes this branch rather than the generic trigger
		// below, even though it passes a hazard type.
		if (name == "Drawer")
		{
			box(go, new Vector3(0, 1.25f, 0.5f), new Vector3(1.6f, 2f, 1f), true);
			// The MeshRenderer sits two levels down, on child/top, and gets a new Material of its
			// own rather than sharing one.
			make("top", make("child", go), typeof(MeshRenderer)).GetComponent<Renderer>().sharedMaterial = new Material("Drawer");
		}
		else if (hazards.Length > 0)
		{
			// Balcony and Hole get a 1 by 1 by 1 trigger raised 1.25. Elements with no hazard
			// types get no collider at all.
			box(go, new Vector3(0, 1.25f, 0), new Vector3(1f, 1f, 1f), true);
		}
		return go;
	}

	static GameObject bonus(string name, BonusController.Type type, float duration, float speedAdjust, float score)
	{
		// The four bonus entries differ only in these numbers. For Shield, MagicDrink, Rocket and
		// Star, duration is 8, 6, 5 and 0, the speed adjustment is 0, 2, 4 and 0, and score is 20,
		// 30, 40 and 50.
		GameObject go = prefab(name, typeof(BonusController));
		BonusController controller = go.GetComponent<BonusController>();
		controller.type = type;
		controller.duration = duration;
		controller.speedAdjust = speedAdjust;
		controller.score = score;
		make("child", go);
		make("shadow", go);
		box(go, Vector3.zero, new Vector3(1f, 1f, 1f), true);
		return go;
	}

	static GameObject falling(string name, Type type)
	{
		// Builds on ejected, so a falling object is a solid, gravity-driven Obstacle cube; it then
		// adds its controller type and the child and shadow objects.
		GameObject go = ejected(name);
		go.AddComponent(type);
		make("child", go);
		make("shadow", go);
		return go;
	}

	static GameObject ejected(string name)
	{
		// Used on its own for PlayerButton and PlayerRocket, which therefore get no controller or
		// children. The 0.8 cube is solid, not a trigger, and the body uses gravity.
		GameObject go = prefab(name);
		go.tag = "Obstacle";
		box(go, Vector3.zero, new Vector3(0.8f, 0.8f, 0.8f), false);
		body(go, true);
		return go;
	}

	static GameObject cloud(string name)
	{
		return prefab(name, typeof(CloudController));
	}
}
