using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using branoren;

/// <summary>
/// Components that the example's two levels do not hold, each in the few objects its scene would
/// hold.
/// </summary>
public class ComponentTests
{
	/// <summary>
	/// Adds the listed component types through the GameObject constructor, then places the object
	/// in world space.
	/// </summary>
	static GameObject make(string name, Vector3 position, params System.Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.position = position;
		return go;
	}

	[Fact]
	public void presentationShowsEachPageForFiveSecondsThenTheMenu()
	{
		Transform[] pages = new Transform[2];
		Play.scene(() =>
		{
			for (int i = 0; i < pages.Length; i++) pages[i] = make("page" + i, Vector3.zero).transform;
			make("presentation", Vector3.zero, typeof(PresentationManager)).GetComponent<PresentationManager>().screenPages = pages;
		});
		// 4.9 + 0.2 = 5.1 s still shows both pages. By 5.3 s only page 0 remains, and by 10.6 s
		// only page 1.
		Engine.Frame(4.9f);
		Engine.Frame(0.2f);
		Assert.True(pages[0].gameObject.activeSelf && pages[1].gameObject.activeSelf);
		Engine.Frame(0.2f);
		Assert.True(pages[0].gameObject.activeSelf && !pages[1].gameObject.activeSelf);
		Engine.Frame(5.2f);
		Engine.Frame(0.1f);
		Assert.True(!pages[0].gameObject.activeSelf && pages[1].gameObject.activeSelf);
		Engine.Frame(5.2f);
		Engine.Frame(0.1f);
		// After the last page has had its time, the presentation hands over to the main menu.
		Assert.NotNull(Engine.Find<MainMenu>());
	}

	[Fact]
	public void materialSpriteStepsItsFramesAtItsRate()
	{
		MaterialSprite sprite = null;
		Material atlas = new Material("atlas");
		Play.scene(() =>
		{
			sprite = make("sprite", Vector3.zero, typeof(MaterialSprite)).GetComponent<MaterialSprite>();
			sprite.atlas = atlas;
			sprite.width = 0.25f;
			sprite.xOffset = 1;
			sprite.xCount = 3;
			sprite.fps = 10;
		});
		// This first frame lets the sprite build its quad mesh and material before they are read.
		Engine.Frame(0.01f);
		Material material = sprite.GetComponent<Renderer>().material;
		Assert.Equal(4, sprite.GetComponent<MeshFilter>().mesh.vertices.Length);
		// totalFrames is 1 / 0.25 = 4 columns, and the texture scale shows one column across the
		// full height.
		Assert.Equal(4, sprite.totalFrames);
		Assert.Equal(3, sprite.currentFrame);
		Assert.Equal(new float[] { 0.25f, 1f, 0.5f, 0f }, new float[] { material.mainTextureScale.x, material.mainTextureScale.y, material.mainTextureOffset.x, material.mainTextureOffset.y });
		List<int> frames = new List<int>();
		for (int i = 0; i < 3; i++)
		{
			Engine.Frame(0.11f);
			frames.Add(sprite.currentFrame);
		}
		// With xOffset 1 and xCount 3 at 10 fps, each 0.11 s frame advances one frame, and the
		// sequence runs 4, 2, 3.
		Assert.Equal(new int[] { 4, 2, 3 }, frames);
		sprite.gotoAndStop(2);
		Engine.Frame(0.11f);
		// gotoAndStop(2) shows offset 2 × 0.25 = 0.5 and stops playback. gotoAndPlay(3) shows 0.75
		// even at time scale 0, and the next unfrozen frame moves on to 0.25.
		Assert.Equal(0.5f, material.mainTextureOffset.x);
		Assert.False(sprite.isPlaying);
		sprite.gotoAndPlay(3);
		Time.timeScale = 0;
		Engine.Frame(0.11f);
		Assert.Equal(0.75f, material.mainTextureOffset.x);
		Time.timeScale = 1;
		Engine.Frame(0.11f);
		Assert.Equal(0.25f, material.mainTextureOffset.x);
	}

	[Fact]
	public void tintFadesToItsColourAndBack()
	{
		TintFilter tint = null;
		Play.scene(() =>
		{
			GameObject go = make("tinted", Vector3.zero, typeof(MeshRenderer), typeof(TintFilter));
			go.GetComponent<Renderer>().sharedMaterial = new Material("plain");
			tint = go.GetComponent<TintFilter>();
			tint.tintColor = new Color(1, 0, 0, 1);
			tint.speed = 2;
		});
		Engine.Frame(0.01f);
		tint.visible = false;
		Engine.Frame(0.25f);
		// At speed 2, a 0.25 s frame takes the colour half way from white to red. That gives green
		// and blue 0.5.
		Assert.Equal(new Color(1, 0.5f, 0.5f, 1), tint.GetComponent<Renderer>().material.color);
		tint.visible = true;
		// Setting visible to true mid-fade does not turn the fade around. The next frame finishes
		// it at red, and visible reads false.
		Engine.Frame(0.3f);
		Assert.Equal(new Color(1, 0, 0, 1), tint.GetComponent<Renderer>().material.color);
		Assert.False(tint.visible);
		tint.visible = true;
		// A second set of visible to true fades back to white within 0.5 s.
		Engine.Frame(0.5f);
		Assert.Equal(Color.white, tint.GetComponent<Renderer>().material.color);
		Assert.True(tint.visible);
	}

	[Fact]
	public void gradientMakesAPlaneColouredTopAndBottom()
	{
		Play.scene(() => make("gradient", Vector3.zero, typeof(GradientSprite)).GetComponent<GradientSprite>().bottomColor = Color.black);
		Engine.Frame(0.01f);
		// The component makes its own child object, found here by name, which carries a
		// four-vertex mesh with colours. The top pair stays blue, and the bottom pair takes the
		// chosen bottom colour.
		GameObject plane = new List<GameObject>(Engine.Objects).Find(go => go.name == "Gradient Plane");
		Assert.Equal(new Color[] { Color.blue, Color.blue, Color.black, Color.black }, plane.GetComponent<MeshFilter>().mesh.colors);
		Assert.NotNull(plane.GetComponent<Renderer>().material);
	}

	[Fact]
	public void tapOnTheSameObjectClicksIt()
	{
		MonoBehaviourProxy left = null, right = null;
		Play.scene(() =>
		{
			// With the camera at z -10 looking along +z, Raycast hits the unit box around x -2 or
			// x 2 along the pixel row at height 960.
			make("camera", new Vector3(0, 0, -10), typeof(Camera)).tag = "MainCamera";
			make("touch", Vector3.zero, typeof(TouchInputController));
			left = make("left", new Vector3(-2, 0, 0), typeof(Collider), typeof(MonoBehaviourProxy)).GetComponent<MonoBehaviourProxy>();
			right = make("right", new Vector3(2, 0, 0), typeof(Collider), typeof(MonoBehaviourProxy)).GetComponent<MonoBehaviourProxy>();
		});
		List<Vector2> clicks = new List<Vector2>();
		left.addEventListener(MouseEvent.CLICK, e => clicks.Add(((MouseEvent)e).position));
		right.addEventListener(MouseEvent.CLICK, e => clicks.Add(((MouseEvent)e).position));
		// At 10 units in front of a 60 degree camera on a 1080 by 1920 screen, x -2 and 2 fall on
		// pixels 207 and 873.
		foreach (float end in new float[] { 207, 873 })
		{
			Engine.Touch(TouchPhase.Began, 207, 960);
			Engine.Frame(0.02f);
			Engine.Touch(TouchPhase.Ended, end, 960);
			Engine.Frame(0.02f);
		}
		Assert.Equal(new Vector2[] { new Vector2(207, 960) }, clicks);
		// With mouse input off, the same tap on the left box adds no click.
		left.mouseEnabled = false;
		Engine.Touch(TouchPhase.Began, 207, 960);
		Engine.Frame(0.02f);
		Engine.Touch(TouchPhase.Ended, 207, 960);
		Engine.Frame(0.02f);
		Assert.Single(clicks);
	}

	[Fact]
	public void extendedPoolHandsOutAndTakesBackAndStaysSingle()
	{
		ObjectPoolExt pool = null;
		Play.scene(() =>
		{
			GameObject prefab = make("Spark", Vector3.zero);
			prefab.SetActive(false);
			ObjectPoolExtAsset asset = new ObjectPoolExtAsset();
			asset.prefab = prefab;
			// The asset holds one copy, yet two requests get two distinct active objects named
			// after the prefab.
			asset.count = 1;
			pool = make("pool", Vector3.zero, typeof(ObjectPoolExt)).GetComponent<ObjectPoolExt>();
			// The asset list is a non-public field, so it is set by reflection.
			typeof(ObjectPoolExt).GetField("prefabAssetList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pool, new List<ObjectPoolExtAsset> { asset });
		});
		GameObject first = ObjectPoolExt.getInstance("Spark");
		GameObject second = ObjectPoolExt.getInstance("Spark");
		Assert.NotSame(first, second);
		Assert.True(first.activeSelf && second.activeSelf && second.name == "Spark");
		ObjectPoolExt.poolInstance(first);
		Assert.False(first.activeSelf);
		// Pooling an object that is already pooled throws, and the pooled object is the one handed
		// out next.
		Assert.Throws<UnityException>(() => pool.poolObject(first));
		Assert.Same(first, pool.getObjectByName("Spark"));
		ObjectPoolExt.poolInstance(first);
		// Turning the pool off and on keeps what it holds.
		pool.enabled = false;
		pool.enabled = true;
		Assert.Same(first, ObjectPoolExt.getInstance("Spark"));
		Assert.Throws<UnityException>(() => pool.getObjectByName("Smoke"));
		Assert.Equal("Spark", pool.getAssetByIndex(0).name);
		// Only one ObjectPoolExt may exist, so a second instance throws on creation.
		Assert.Throws<UnityException>(() => new GameObject("second", typeof(ObjectPoolExt)));
	}

	[Fact]
	public void particleEffectsReturnToThePoolAfterASecond()
	{
		Play.scene(() =>
		{
			GameObject effect = make("Sparks", Vector3.zero, typeof(ParticleSystem), typeof(ParticleSystemAutoDestroy));
			effect.SetActive(false);
			ObjectPoolEntry entry = new ObjectPoolEntry();
			entry.prefab = effect;
			entry.count = 1;
			make("pool", Vector3.zero, typeof(ObjectPool)).GetComponent<ObjectPool>().entries = new ObjectPoolEntry[] { entry };
			make("particles", Vector3.zero, typeof(ParticleManager));
		});
		// The effect is parented under the manager and switched on.
		Transform sparks = ParticleManager.instance.play("Sparks");
		Assert.Same(ParticleManager.instance.transform, sparks.parent);
		Assert.True(sparks.gameObject.activeSelf);
		Engine.Frame(0.6f);
		// Frames at time scale 0 do not count toward the second. After 0.6 + 0.6 scaled seconds
		// the effect is back in the pool, and the next play reuses the same object.
		Time.timeScale = 0;
		Engine.Frame(0.6f);
		Assert.True(sparks.gameObject.activeSelf);
		Time.timeScale = 1;
		Engine.Frame(0.6f);
		Assert.False(sparks.gameObject.activeSelf);
		ObjectPool.instance.enabled = false;
		ObjectPool.instance.enabled = true;
		Assert.Same(sparks, ParticleManager.instance.play("Sparks"));
	}

	[Fact]
	public void testSceneBringsTheBodiesTogether()
	{
		Transform body2 = null;
		Play.scene(() =>
		{
			TestManager manager = make("manager", Vector3.zero, typeof(TestManager)).GetComponent<TestManager>();
			manager.body1 = make("body1", Vector3.zero, typeof(MeshRenderer)).transform;
			manager.body2 = body2 = make("body2", new Vector3(1, 0, 0), typeof(MeshRenderer), typeof(Rigidbody)).transform;
			// Without gravity, and with no collider to stop it, body2 moves only as the manager
			// pushes it.
			body2.GetComponent<Rigidbody>().useGravity = false;
		});
		// Over 100 frames of 0.1 s, body2 must end within 0.2 of body1 at the origin, with its
		// velocity exactly zero.
		for (int i = 0; i < 100; i++) Engine.Frame(0.1f);
		Assert.True(body2.position.magnitude < 0.2f);
		Assert.Equal(Vector3.zero.ToString(), body2.GetComponent<Rigidbody>().velocity.ToString());
	}

	[Fact]
	public void consoleLogsAndWritesItsText()
	{
		Text text = null;
		Transform panel = null;
		Play.scene(() =>
		{
			panel = make("Console", Vector3.zero).transform;
			Transform scroll = make("ScrollRect", Vector3.zero).transform;
			scroll.parent = panel;
			text = make("Text", Vector3.zero, typeof(Text)).GetComponent<Text>();
			text.transform.parent = scroll;
		});
		StringWriter log = new StringWriter();
		// Standard error is captured and always restored in finally, as is DEBUG, because both are
		// static and shared with other tests.
		TextWriter standardError = System.Console.Error;
		System.Console.SetError(log);
		try
		{
			// Before a panel is assigned, a trace reaches only standard error.
			Console.trace("before");
			Console.console = panel;
			Console.trace("a", 1);
			Console.warning("w");
			Console.error("e");
			// Arrays are written as each item followed by ", ", with null written as "null". A
			// property name writes that property of each item, so "abc" gives 3.
			Console.traceArray(new object[] { "x", null, 3 });
			Console.traceArray(new object[] { "abc", null }, "Length");
			Console.visible = false;
			Assert.False(panel.gameObject.activeSelf);
			// With DEBUG off, the panel cannot be shown again, and traces reach neither the panel
			// nor standard error.
			Console.DEBUG = false;
			Console.trace("silent");
			Console.visible = true;
			Assert.False(panel.gameObject.activeSelf);
		}
		finally
		{
			Console.DEBUG = true;
			System.Console.SetError(standardError);
		}
		// The panel text has no prefixes and colours warnings yellow and errors red, while
		// standard error marks them with "warning: " and "error: ".
		Assert.Equal("a\n1\n<color=yellow>w</color>\n<color=red>e</color>\n", text.text);
		string[] lines = log.ToString().Replace("\r", "").Split('\n');
		Assert.Equal(new string[] { "before", "a", "1", "warning: w", "error: e", "x, null, 3, ", "3, null, ", "" }, lines);
	}

	[Fact]
	public void managersCreateFromTheirListAboveTheirChance()
	{
		Play.climb();
		DecalManager decals = SkyscraperController.getDecalManagerInstance();
		// With its initial settings the manager creates nothing. A probability of 1 with a
		// one-item list always creates that item, active and named after it.
		Assert.Null(decals.createObject());
		decals.probability = 1;
		decals.prefabList = new string[] { "Element_2" };
		GameObject made = decals.createObject();
		Assert.True(made.activeSelf && made.name == "Element_2");
	}
}
