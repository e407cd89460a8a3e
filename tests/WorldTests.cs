/*
 * Runs the climb scene frame by frame to check bonuses, hazards, falling objects, drawers, sound
 * channels, camera, light, clouds, the overlay fade, the object pool and the level data. Each test
 * starts from Play.climb, takes objects from ObjectPool, places them beside the player or the
 * object collector, runs frames and reads state back. Play.calm holds the score at 0 while frames
 * run, so the rows built during a test add no hazards of their own. anyActive scans Engine.Objects
 * for an active object of a given name.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Xunit;
using branoren;

/// <summary>
/// The climb, level 1, as the example builds it: bonuses, hazards, sound, camera, light, clouds,
/// overlay, the pool and the level data. Contacts come from the stand-in's physics, with the
/// objects moved into place.
/// </summary>
public class WorldTests
{
	/// <summary>
	/// The pool's own placement is overwritten by the given position.
	/// </summary>
	static GameObject spawn(string name, Vector3 position)
	{
		GameObject go = ObjectPool.getInstance(name);
		go.transform.position = position;
		return go;
	}

	static BonusController bonus(string name)
	{
		return ObjectPool.getInstance(name).GetComponent<BonusController>();
	}

	/// <summary>
	/// Only objects active in the hierarchy count, so inactive pooled copies are ignored.
	/// </summary>
	static bool anyActive(string name)
	{
		foreach (GameObject go in Engine.Objects)
		{
			if (go.name == name && go.activeInHierarchy) return true;
		}
		return false;
	}

	[Fact]
	public void magicDrinkLiftsThePlayerUntilItRunsOut()
	{
		PlayerController player = Play.climb();
		// A drink spawned on the player is taken within 2 frames. The drink disappears, the bubble
		// and its sound start, the player's collider turns off and the top bar ends with +30.
		GameObject drink = spawn("BonusMagicDrink", player.transform.position);
		Engine.Run(2);
		Assert.Equal(BonusController.Type.MagicDrink, player.activeBonus);
		Assert.False(drink.activeSelf);
		Assert.True(player.bubble.objectEnabled && SoundPlayer.instance.isPlaying("playerBubble"));
		Assert.False(player.GetComponent<Collider>().enabled);
		Assert.EndsWith("<color=white>+30</color>", Play.text("TopBarImage/Text"));
		// Pausing must pause the bubble sound, and unpausing must resume it.
		Engine.Find<PauseMenu>().pauseGame = true;
		Assert.False(SoundPlayer.instance.isPlaying("playerBubble"));
		Engine.Find<PauseMenu>().pauseGame = false;
		Assert.True(SoundPlayer.instance.isPlaying("playerBubble"));

		// A rocket spawned during the drink stays uncollected. After 150 frames the player has
		// risen to level 2.4 and moves at SPEED + 2.
		GameObject rocket = spawn("BonusRocket", player.transform.position);
		Play.calm(150);
		Assert.True(rocket.activeSelf);
		Assert.Equal(2.4f, player.level, 2);
		Assert.Equal(PlayerController.SPEED + 2f, player.speed, 2);

		// The bubble must blink off at least once before the drink ends. The loop stops as soon as
		// the bonus is None, or after 250 frames.
		bool blinked = false;
		for (int i = 0; i < 250 && player.activeBonus != BonusController.Type.None; i++)
		{
			Play.calm(1);
			blinked |= !player.bubble.objectEnabled;
		}
		Assert.True(blinked);
		Assert.Equal(BonusController.Type.None, player.activeBonus);
		Assert.False(player.bubble.objectEnabled || SoundPlayer.instance.isPlaying("playerBubble"));
		// 160 frames after the drink ends, level is back to 0.4, speed to SPEED and the collider
		// is on again.
		Play.calm(160);
		Assert.Equal(0.4f, player.level, 2);
		Assert.Equal(PlayerController.SPEED, player.speed, 2);
		Assert.True(player.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void addBonusRefusesDuringDrinkOrRocketAndReplacesAShield()
	{
		PlayerController player = Play.climb();
		// A shield is accepted, and after 420 frames a second one is too. A star is accepted
		// during it, yet 120 frames later the shield is the active bonus at level 0.4.
		Assert.True(player.addBonus(bonus("BonusShield")));
		Assert.True(player.shield.objectEnabled);
		Play.calm(420);
		Assert.True(player.addBonus(bonus("BonusShield")));
		Assert.True(player.addBonus(bonus("BonusStar")));
		Play.calm(120);
		Assert.Equal(BonusController.Type.Shield, player.activeBonus);
		Assert.Equal(0.4f, player.level, 2);

		Assert.False(anyActive("PlayerButton"));
		// The rocket replaces the shield: the shield goes off, the rocket effect, its particles
		// and its sound start, and an active PlayerButton appears. While it runs, shields and
		// stars are refused.
		Assert.True(player.addBonus(bonus("BonusRocket")));
		Assert.True(anyActive("PlayerButton"));
		Assert.False(player.shield.objectEnabled);
		Assert.True(player.rocket.objectEnabled && player.GetComponentsInChildren<ParticleSystem>()[0].isPlaying);
		Assert.True(SoundPlayer.instance.isPlaying("playerRocket"));
		Assert.False(player.addBonus(bonus("BonusShield")));
		Assert.False(player.addBonus(bonus("BonusStar")));
		Assert.Equal(BonusController.Type.Rocket, player.activeBonus);

		// Removing the rocket leaves an active PlayerRocket in the scene and stops the rocket
		// effect and its sound.
		player.removeBonus(player.activeBonus);
		Assert.True(anyActive("PlayerRocket"));
		Assert.False(player.rocket.objectEnabled || SoundPlayer.instance.isPlaying("playerRocket"));
	}

	[Fact]
	public void holesAndSpringsKillUnlessTheDrinkOrRocketRuns()
	{
		foreach (string name in new string[] { "Hole", "Balcony" })
		{
			PlayerController player = Play.climb();
			// A Hole or Balcony 1.25 below the player culls it within 2 frames.
			spawn(name, player.transform.position - new Vector3(0, 1.25f, 0));
			Engine.Run(2);
			Assert.Equal(ObjectBase.STATE_CULLED, player.state);

			player = Play.climb();
			player.addBonus(bonus("BonusRocket"));
			// The collider is turned back on so the contact still happens; this shows that the
			// rocket itself, and not a disabled collider, keeps the player in the default state.
			player.GetComponent<Collider>().enabled = true;
			spawn(name, player.transform.position - new Vector3(0, 1.25f, 0));
			Engine.Run(2);
			Assert.Equal(ObjectBase.STATE_DEFAULT, player.state);
		}
	}

	[Fact]
	public void fallingObjectsMoveAndTheMermaidPushes()
	{
		PlayerController player = Play.climb();
		Vector3 inside = SkyscraperController.instance.objectCollector.position + new Vector3(8, 4, 0);
		Rigidbody candy = spawn("Candy", inside).GetComponent<Rigidbody>();
		Rigidbody swirl = spawn("Swirl", inside + new Vector3(0, 0, 3)).GetComponent<Rigidbody>();
		Rigidbody mermaid = spawn("Mermaid", inside + new Vector3(0, 0, -3)).GetComponent<Rigidbody>();
		// Candy spawns spinning and moving sideways, the swirl without spin. After 6 frames from
		// rest, the swirl spins faster than 5 about z, and the mermaid falls more slowly than the
		// candy by over 0.1.
		Assert.True(Mathf.Abs(candy.angularVelocity.z) > 0 && Mathf.Abs(candy.velocity.x) > 0);
		Assert.Equal(0, swirl.angularVelocity.z);
		mermaid.velocity = swirl.velocity = candy.velocity = Vector3.zero;
		Engine.Run(6);
		Assert.True(Mathf.Abs(swirl.angularVelocity.z) > 5);
		Assert.True(mermaid.velocity.y > candy.velocity.y + 0.1f);

		// A mermaid 0.5 to the right pushes the player left faster than 10. With a shield, the
		// push is half of that, within 0.5.
		mermaid.transform.position = player.transform.position + new Vector3(0.5f, 0, 0);
		Engine.Frame(0.02f);
		float push = player.rigidbody.velocity.x;
		Assert.True(push < -10);

		player = Play.climb();
		player.addBonus(bonus("BonusShield"));
		spawn("Mermaid", player.transform.position + new Vector3(0.5f, 0, 0)).GetComponent<Rigidbody>().velocity = Vector3.zero;
		Engine.Frame(0.02f);
		Assert.InRange(player.rigidbody.velocity.x, push / 2 - 0.5f, push / 2 + 0.5f);
	}

	static bool hitSounding()
	{
		// True while any of the three hit sounds is playing.
		return SoundPlayer.instance.isPlaying("fallingObjectHit_01") || SoundPlayer.instance.isPlaying("fallingObjectHit_02") || SoundPlayer.instance.isPlaying("fallingObjectHit_03");
	}

	[Fact]
	public void fastHitsSoundAtMostEveryThreeQuartersOfASecond()
	{
		Play.climb();
		Vector3 inside = SkyscraperController.instance.objectCollector.position + new Vector3(8, 4, 0);
		Rigidbody candy = spawn("Candy", inside).GetComponent<Rigidbody>();
		Rigidbody other = spawn("Candy", inside + new Vector3(0, 0, 3)).GetComponent<Rigidbody>();
		// With no gravity and no velocity, both candies stay put through 50 frames, so only the
		// placed contacts below can start a hit.
		candy.useGravity = other.useGravity = false;
		candy.velocity = other.velocity = Vector3.zero;
		Engine.Run(50);
		// Overlapping the two at speed 5 sounds a hit. A second contact 42 frames later, after
		// separating them for one frame, must be silent because it falls within the 0.75 s gap.
		other.transform.position = candy.transform.position;
		candy.velocity = new Vector3(5, 0, 0);
		other.velocity = Vector3.zero;
		Engine.Frame(0.02f);
		Assert.True(hitSounding());
		Engine.Run(40);
		other.transform.position = candy.transform.position + new Vector3(0, 0, 3);
		Engine.Frame(0.02f);
		other.transform.position = candy.transform.position;
		Engine.Frame(0.02f);
		Assert.False(hitSounding());
	}

	[Fact]
	public void drawersOpenOnTheirIntervalUnlessSomethingIsInside()
	{
		Play.climb();
		// 12 to the left of the collector, away from the player.
		Vector3 away = SkyscraperController.instance.objectCollector.position + new Vector3(-12, 0, 0);
		GlassController drawer = spawn("Drawer", away).GetComponent<GlassController>();
		Collider collider = drawer.GetComponent<Collider>();
		Engine.Run(2);
		Assert.Equal(ObjectBase.STATE_DEFAULT, drawer.state);
		Assert.True(collider.isTrigger);
		// Waits up to 130 frames for the drawer to open, with its sound playing. 30 frames later
		// its collider is no longer a trigger; once it closes, 30 more frames make it a trigger
		// again.
		for (int i = 0; i < 130 && drawer.state == ObjectBase.STATE_DEFAULT; i++) Play.calm(1);
		Assert.Equal(ObjectBase.STATE_ACTIVATED, drawer.state);
		Assert.True(SoundPlayer.instance.isPlaying("drawerOpen"));
		Play.calm(30);
		Assert.False(collider.isTrigger);
		for (int i = 0; i < 130 && drawer.state == ObjectBase.STATE_ACTIVATED; i++) Play.calm(1);
		Play.calm(30);
		Assert.True(collider.isTrigger);

		PlayerController player = Play.climb();
		drawer = spawn("Drawer", away).GetComponent<GlassController>();
		for (int i = 0; i < 150; i++)
		{
			// Kept 1.25 below and 0.5 behind the player for 150 frames, longer than the 130 that
			// were enough to open it above, so an occupied drawer must never open.
			drawer.transform.position = player.transform.position - new Vector3(0, 1.25f, 0.5f);
			Play.calm(1);
			Assert.Equal(ObjectBase.STATE_DEFAULT, drawer.state);
		}
	}

	[Fact]
	public void soundPlayerSharesFourChannelsAndFollowsTheOptions()
	{
		Play.climb();
		SoundPlayer sound = SoundPlayer.instance;
		// mainTheme plays at 0.3 and the sound group at 0.35. bonusHit hands out channels 0 to 3
		// on successive plays, then channel 0 again.
		Assert.Equal(0.3f, sound.getVolume("mainTheme"));
		Assert.Equal(0.35f, sound.getVolumeByGroup("sound"));
		for (int i = 0; i < 4; i++)
		{
			Assert.Equal(i, sound.play("bonusHit"));
			Engine.Frame(0.05f);
		}
		Assert.Equal(0, sound.play("bonusHit"));
		// Channel 3 is at the group volume. Pausing channel 1 a second time returns false,
		// stopping a sound that isn't playing returns false, and an unknown name throws
		// UnityException.
		Assert.Equal(0.35f, sound.getVolume("bonusHit", 3));
		Assert.True(sound.pause("bonusHit", 1));
		Assert.False(sound.pause("bonusHit", 1));
		Assert.False(sound.stop("drawerOpen"));
		Assert.Throws<UnityException>(() => sound.play("applause"));

		SkyscraperRow rotator = ObjectPool.getInstance("RowRotatorLeft").GetComponent<SkyscraperRow>();
		SkyscraperRow slider = ObjectPool.getInstance("RowSlider").GetComponent<SkyscraperRow>();
		// Rows are initialised with no parent. The rotator sound starts at 0 and after 10 frames
		// reaches 0.35, while the slider sound stays between 0.01 and 0.1.
		rotator.init(null, 0, false, false);
		slider.init(null, 0, false, false);
		Engine.Frame(0.001f);
		Assert.Equal(0, sound.getVolume("rotatorMove"));
		Engine.Run(10);
		Assert.Equal(0.35f, sound.getVolume("rotatorMove"), 3);
		Assert.InRange(sound.getVolume("sliderMove"), 0.01f, 0.1f);

		// With music off, reloading the level sets the music group volume to 0.
		SettingManager.musicEnabled = false;
		Engine.LoadLevel(1);
		Engine.Run(1);
		Assert.Equal(0, SoundPlayer.instance.getVolumeByGroup("music"));
	}

	[Fact]
	public void cameraFollowsTheCollectorAndTiltsWithInput()
	{
		Play.climb();
		Camera camera = Engine.Find<Camera>();
		Transform rig = camera.transform.parent;
		Transform collector = SkyscraperController.instance.objectCollector;
		// The field of view is 69 at 1080 by 1920; the reload at 768 by 1024 below must give 70.
		Assert.Equal(69f, camera.fieldOfView);
		// Full vertical input for 120 frames puts the rig 9.5 to 11.5 above the collector and
		// tilts it (0.5 + 1/3) * 18 = 15 degrees about x.
		Engine.SetAxis("Vertical", 1);
		Play.calm(120);
		Assert.InRange(rig.position.y - collector.localPosition.y, 9.5f, 11.5f);
		Vector3 probe = rig.rotation * Vector3.forward, expected = Quaternion.Euler((0.5f + 1f / 3) * 18, 0, 0) * Vector3.forward;
		Assert.True(Vector3.Distance(probe, expected) < 0.01f);
		// The rig stays at x 0 until a rocket runs; within 10 frames of one it moves sideways.
		Assert.Equal(0, rig.position.x);

		Engine.Find<PlayerController>().addBonus(bonus("BonusRocket"));
		Engine.Run(10);
		Assert.NotEqual(0, rig.position.x);

		Play.climb();
		Engine.SetScreen(768, 1024);
		Engine.LoadLevel(1);
		Engine.Run(1);
		Assert.Equal(70f, Engine.Find<Camera>().fieldOfView);
	}

	[Fact]
	public void lightFadesInAndPulses()
	{
		Play.climb();
		Light light = Engine.Find<Light>();
		// After climb's frames, the intensity is 1 + cos(2 pi t). One frame after a fresh load it
		// is that times 0.02, so the light starts low and fades in.
		Assert.Equal((1 + Mathf.Cos(Time.time * 2 * Mathf.PI)), light.intensity, 3);
		Engine.LoadLevel(1);
		Engine.Run(1);
		light = Engine.Find<Light>();
		Assert.Equal((1 + Mathf.Cos(Time.time * 2 * Mathf.PI)) * 0.02f, light.intensity, 3);
	}

	[Fact]
	public void cloudsDriftRightAndComeBackFromThePool()
	{
		Play.climb();
		Transform clouds = Engine.Find<CloudManager>().transform;
		// There are seven clouds. One drifts right by 0.39 to 1.01 in 60 frames; set at x 15.99,
		// it is pooled within 5 frames and leaves the parent, so six remain.
		Assert.Equal(7, clouds.childCount);
		Transform cloud = clouds.GetChild(0);
		float x = cloud.localPosition.x;
		Engine.Run(60);
		Assert.InRange(cloud.localPosition.x - x, 0.39f, 1.01f);
		cloud.localPosition = new Vector3(15.99f, cloud.localPosition.y, 0);
		Engine.Run(5);
		Assert.False(cloud.gameObject.activeSelf);
		Assert.Equal(6, clouds.childCount);
	}

	[Fact]
	public void overlayFadesWithTheMasterVolume()
	{
		Play.climb();
		int completes = 0;
		ScreenOverlay.instance.addEventListener(CustomEvent.COMPLETE, e => completes++);
		// fadeIn(0.5) takes the master volume from 1 to 0: it is 0.45 to 0.55 at 15 frames, and 0
		// after 35 with COMPLETE fired. fadeOut(0.5) brings it back to 1 within 35 frames.
		ScreenOverlay.instance.fadeIn(0.5f);
		Engine.Run(15);
		Assert.InRange(SoundPlayer.instance.volume, 0.45f, 0.55f);
		Assert.Equal(0, completes);
		Engine.Run(20);
		Assert.Equal(0, SoundPlayer.instance.volume);
		Assert.True(completes > 0);
		ScreenOverlay.instance.fadeOut(0.5f);
		Engine.Run(35);
		Assert.Equal(1, SoundPlayer.instance.volume);
		Assert.True(ScreenOverlay.instance.fadeIsFinished());
	}

	[Fact]
	public void poolHandsOutTakesBackAndTheCollectorReturnsWhatLeaves()
	{
		Play.climb();
		ObjectPool pool = ObjectPool.instance;
		// Two requests give two distinct copies, active, unparented and named PlayerButton.
		// Pooling one deactivates it, pooling it again throws, and the next request hands it back.
		GameObject first = pool.getObjectByName("PlayerButton");
		GameObject second = pool.getObjectByName("PlayerButton");
		Assert.NotSame(first, second);
		Assert.True(first.activeSelf && second.activeSelf && second.name == "PlayerButton" && second.transform.parent == null);
		pool.poolObject(first);
		Assert.False(first.activeSelf);
		Assert.Throws<UnityException>(() => pool.poolObject(first));
		Assert.Same(first, pool.getObjectByName("PlayerButton"));
		// An unknown name throws. With isDynamic off and both copies handed out, the pool returns
		// null instead of making a new one.
		Assert.Throws<UnityException>(() => pool.getObjectByName("Piano"));
		pool.isDynamic = false;
		Assert.Null(pool.getObjectByName("PlayerButton"));
		// Each RowDefault copy must get its own itemCounts array, not a shared one.
		Assert.NotSame(pool.getObjectByName("RowDefault").GetComponent<SkyscraperRow>().itemCounts, pool.getObjectByName("RowDefault").GetComponent<SkyscraperRow>().itemCounts);

		Transform collector = SkyscraperController.instance.objectCollector;
		// A border and a candy beside the collector stay active. Moved 10 below it, both are taken
		// back within 2 frames.
		GameObject border = spawn("BorderLeft_1", collector.position + new Vector3(10, 2, 0));
		GameObject candy = spawn("Candy", collector.position + new Vector3(-10, 2, 0));
		candy.GetComponent<Rigidbody>().useGravity = false;
		candy.GetComponent<Rigidbody>().velocity = Vector3.zero;
		Engine.Run(2);
		Assert.True(border.activeSelf && candy.activeSelf);
		border.transform.position = collector.position - new Vector3(0, 10, 0);
		candy.transform.position = collector.position - new Vector3(0, 10, 0);
		Engine.Run(2);
		Assert.False(border.activeSelf || candy.activeSelf);
	}

	[Fact]
	public void levelDataIsXmlThatParses()
	{
		Play.climb();
		// At a score of 50000 the eight added rows carry obstacles. The XML then lists 22 items
		// and one obstacle element per child of obstacles.
		SettingManager.score = 50000;
		for (int i = 0; i < 8; i++) SkyscraperController.instance.addItem(false);
		int obstacles = SkyscraperController.instance.transform.Find("obstacles").childCount;
		Assert.True(obstacles > 0);
		XElement data = XElement.Parse(SkyscraperController.instance.toXMLString());
		Assert.Equal(22, new List<XElement>(data.Element("itemList").Elements("item")).Count);
		Assert.Equal(obstacles, new List<XElement>(data.Element("obstacleList").Elements("obstacle")).Count);
	}

	[Fact]
	public void managersPickByTheirChances()
	{
		Play.climb();
		BonusManager bonuses = SkyscraperController.getBonusManagerInstance();
		// With probability 1 and all weight on the third entry, createObject(false) gives a rocket
		// and createObject(true) a star. A two-entry scale makes Start throw, and probability 0
		// gives null.
		bonuses.probability = 1;
		bonuses.probabilityScale = new float[] { 0, 0, 1, 0 };
		Assert.Equal(BonusController.Type.Rocket, bonuses.createObject(false).GetComponent<BonusController>().type);
		Assert.Equal(BonusController.Type.Star, bonuses.createObject(true).GetComponent<BonusController>().type);
		bonuses.probabilityScale = new float[] { 0.5f, 0.3f };
		Assert.Throws<UnityException>(() => bonuses.Start());
		bonuses.probability = 0;
		Assert.Null(bonuses.createObject(false));

		FallingManager falling = SkyscraperController.getFallingManagerInstance();
		// At score 9 the falling manager makes nothing in 100 tries; at 100000 it makes between 10
		// and 50.
		SettingManager.score = 9;
		for (int i = 0; i < 100; i++) Assert.Null(falling.createObject());
		SettingManager.score = 100000;
		int made = 0;
		for (int i = 0; i < 100; i++) if (falling.createObject() != null) made++;
		Assert.InRange(made, 10, 50);
	}

	[Fact]
	public void tweensBlendEachKindOfValueThenComplete()
	{
		List<object> values = new List<object>();
		int completes = 0;
		// Each tween spans 1 second, so after 0.5 they give (1, 0, 0), 45 degrees, 2 and 5. The
		// int tween must hand back 5 as a float, since the expected boxed value is 5f.
		TweenLite[] tweens = {
			new TweenLite(Vector3.zero, new Vector3(2, 0, 0), 1f, v => values.Add(v)),
			new TweenLite(Quaternion.identity, Quaternion.AngleAxis(90, Vector3.forward), 1f, v => values.Add(v)),
			new TweenLite(0f, 4f, 1f, v => values.Add(v)),
			new TweenLite(0, 10, 1f, v => values.Add(v))
		};
		foreach (TweenLite tween in tweens)
		{
			tween.addEventListener(CustomEvent.COMPLETE, e => completes++);
			tween.update(0.5f);
		}
		Assert.Equal("(1.0, 0.0, 0.0)", values[0].ToString());
		Assert.Equal(Quaternion.AngleAxis(45, Vector3.forward).ToString(), values[1].ToString());
		Assert.Equal(new object[] { 2f, 5f }, values.GetRange(2, 2));
		Assert.Equal(0, completes);
		// Tween 0 completes on reaching 1 s, and the extra 0.1 adds no second COMPLETE. Stopping
		// tween 1 and then updating it brings the count to 2, and later updates fire no more.
		tweens[0].update(0.5f);
		tweens[0].update(0.1f);
		tweens[1].stop();
		tweens[1].update(0.1f);
		Assert.Equal(2, completes);
		tweens[0].update(0.1f);
		tweens[1].update(0.1f);
		Assert.Equal(2, completes);
	}
}
