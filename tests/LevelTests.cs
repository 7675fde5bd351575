/*
 * Plays scenes 2 and 3 through Play, feeding the same command lines the example reads, and checks
 * the hero, guard, props, traps, sounds, particles and draw calls the engine recorded. Each test
 * starts with Play.NewGame, and several call it again midway to begin a second case from a freshly
 * loaded scene. Play.Run does not clear between lines the way the example's loop does, so
 * Engine.sounds, Engine.emitted and Engine.drawn hold everything since NewGame or the last
 * Engine.Clear. The positions and frame counts in the checks follow the level's own layout.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// The guard is looked up by name among Map.characters on each use, so after a level change or
	/// a reload it is the guard of the scene loaded now.
	/// </summary>
	static Character Guard => Map.characters.First(c => c.name == "Guard");
	/// <summary>
	/// Like Guard, the crate is found by object name on each use, so these follow a reload of the
	/// scene.
	/// </summary>
	static Prop Crate => Play.Get<Prop>("Crate");
	static Rigidbody CrateBody => Play.Get<Rigidbody>("Crate");

	[Fact]
	public void HeroWalksFlippedThroughWalkFramesStopsWhenReleasedAndJumpsOnlyFromTheGround()
	{
		Play.NewGame(2);
		// Held directly instead of through a key line, so the key stays down through the wait and
		// the sprite is checked mid-walk.
		Engine.held.Add("a");
		Play.Run("wait 20");
		Assert.Equal(ActionType.Walk, Play.Hero.action);
		Assert.True(Play.SpriteOf(Play.Hero).width < 0);
		// UV x times the 1024-pixel texture width gives the frame's left pixel; the walk frames
		// lie between 120 and 240, columns 5 to 10 of 24-pixel cells.
		Assert.InRange(Play.SpriteOf(Play.Hero).lowerLeftUV.x * 1024, 5 * 24, 10 * 24);
		Engine.held.Clear();
		// Thirty frames after release the hero has come to rest between 70 and 90, and ten more
		// frames must leave x unchanged to one decimal.
		Play.Run("wait 30");
		float x = Play.Hero.transform.position.x;
		Assert.InRange(x, 70, 90);
		Play.Run("wait 10");
		Assert.Equal(x, Play.Hero.transform.position.x, 1);
		// Each w is held one frame and then released for one, so the second press comes while the
		// hero is in the air; a single effectLaser since NewGame shows only one jump.
		Play.Run("w", "w");
		Assert.True(Play.Hero.transform.position.y > -12);
		Assert.Single(Engine.sounds, s => s.StartsWith("effectLaser"));
	}

	[Fact]
	public void TouchButtonsMoveAndJumpSwipeEndStopsAndKeypadScalesTime()
	{
		Play.NewGame(2);
		// Only Down is raised, with no Press or Up, so the hero walks on the down event alone
		// until the swipe ends it.
		EasyButton.Down("Move", -1);
		Play.Run("wait 10");
		Assert.Equal(ActionType.Walk, Play.Hero.action);
		Play.Run("swipe", "wait 30");
		Assert.Equal(ActionType.Idle, Play.Hero.action);
		Play.Run("touch Jump");
		Assert.Equal(ActionType.Jump, Play.Hero.action);
		Play.Run("keypad+");
		Assert.Equal(2, Time.timeScale);
		// At time scale 2 each audio source plays at pitch √2, the square root of the scale.
		Assert.All(Play.All<AudioSource>(), s => Assert.Equal(Mathf.Sqrt(2), s.pitch, 3));
		Play.Run("keypad+", "keypad+", "keypad+");
		// From 2, three doublings would give 16; the result 4 shows the scale stops there.
		Assert.Equal(4, Time.timeScale);
		for (int i = 0; i < 8; i++) Play.Run("keypad-");
		// Eight halvings from 4 would reach 1/64; 1/16 shows the scale stops falling there.
		Assert.Equal(1f / 16, Time.timeScale);
	}

	[Fact]
	public void GoingBackALevelRestoresMovedPropsAndDeadGuards()
	{
		Play.NewGame(2);
		// Enter opens the console and type submits into its focused field; the waits let the pull
		// kill the guard and the push move the crate before the level changes.
		Play.Run("touch Enter", "type pull guard", "wait 150", "touch Enter", "type push crate", "wait 120");
		Assert.True(Guard.dead);
		var crate = Crate.transform.position;
		Assert.True(crate.x < -20);
		Play.Run("d 30");
		// Walking off the right edge loads scene 3 with the hero at its left side, x -94, and
		// walking back off its left edge returns him to scene 2 at x 94.
		Assert.Equal(3, Engine.scene);
		Assert.Equal(-94, Play.Hero.transform.position.x);
		Play.Run("a 30");
		Assert.Equal(2, Engine.scene);
		Assert.Equal(94, Play.Hero.transform.position.x);
		// The crate comes back where it came to rest after the push, to the nearest unit, and the
		// dead guard stays dead and inactive.
		Assert.Equal(crate.x, Crate.transform.position.x, 0);
		Assert.True(Guard.dead && !Guard.gameObject.active);
	}

	[Fact]
	public void ElevatorLoadsItsLevelAndTheFirstLevelsLeftEdgeTheMenu()
	{
		Play.NewGame(2);
		// Forty frames walking left bring the hero to the elevator, and a jump there loads scene
		// 3.
		Play.Run("a 40", "touch Jump");
		Assert.Equal(3, Engine.scene);
		Play.NewGame(2);
		// After the swap the hero walks off the first level's left edge, which loads the menu,
		// scene 0.
		Play.Run("touch Enter", "type swap potplant", "a 60");
		Assert.Equal(0, Engine.scene);
	}

	[Fact]
	public void RetryAfterGoingBackAndResetLoadTheLevelTheHeroIsIn()
	{
		Play.NewGame(2);
		// Retry after returning to scene 2 reloads scene 2, not scene 3 where the hero was before;
		// the wait gives the load one frame.
		Play.Run("d 30", "a 30", "touch Enter", "type retry", "wait 1");
		Assert.Equal(2, Engine.scene);
		// Reset in scene 3 reloads that scene with the hero back at its entry point, x -94.
		Play.Run("d 30", "touch Enter", "type reset", "wait 1");
		Assert.Equal(3, Engine.scene);
		Assert.Equal(-94, Play.Hero.transform.position.x);
	}

	[Fact]
	public void ConsoleStopsTimeShowsTheLaptopAndNamesAndPushKnocksAway()
	{
		Play.NewGame(2);
		Play.Run("touch Enter");
		Assert.Equal(0, Time.timeScale);
		// With time stopped the hero shows the frame whose left edge is pixel 120, 5 × 24 of 1024.
		Assert.Equal(5 * 24 / 1024f, Play.SpriteOf(Play.Hero).lowerLeftUV.x, 4);
		// While the console is open the names Crate and Guard are drawn as TextArea labels.
		Assert.True(Play.Drawn("TextArea \"Crate\"") && Play.Drawn("TextArea \"Guard\""));
		Play.Run("type push crate");
		Assert.Equal(1, Time.timeScale);
		Assert.True(CrateBody.velocity.x < -50);
	}

	[Fact]
	public void CommandsTheLevelLacksDoNothingAndUpArrowWithReturnRepeatsTheLast()
	{
		Play.NewGame(3);
		// Scene 3 has no swap for the crate, so two frames later neither the hero, at -94, nor the
		// crate, at -8, has moved.
		Play.Run("touch Enter", "type swap crate", "wait 2");
		Assert.Equal(-94, Play.Hero.transform.position.x);
		Assert.Equal(-8, Crate.transform.position.x);
		Play.Run("touch Enter", "type push crate", "wait 60");
		Assert.True(Crate.transform.position.x > 10);
		// Clearing first makes the effectHit check see only what up and return do, which is to
		// repeat the push.
		Engine.Clear();
		Play.Run("touch Enter", "up", "return");
		Assert.True(Play.Sounded("effectHit"));
	}

	[Fact]
	public void BurnSetsOneFireOnAPotPlantTwoElsewhereAndSendsTheGuardToLook()
	{
		Play.NewGame(2);
		Play.Run("touch Enter", "type burn potplant");
		Assert.Single(Play.All<Fire>());
		Play.Run("touch Enter", "type burn crate", "wait 90");
		// One fire from the pot plant plus two from the crate gives three.
		Assert.Equal(3, Play.All<Fire>().Length);
		// The guard ends up right of -20 after the burns, which the test takes as it going to
		// look.
		Assert.True(Guard.transform.position.x > -20);
	}

	[Fact]
	public void GuardPacesThenShootsTheHeroWithinReachAndPacesAtItsNewPlaceAfterASwap()
	{
		Play.NewGame(2);
		// Forty samples six frames apart cover 240 frames; the two ranges do not overlap, so a
		// guard standing still fails one of them.
		var places = Enumerable.Range(0, 40).Select(i => { Play.Run("wait 6"); return Guard.transform.position.x; }).ToList();
		Assert.InRange(places.Min(), -44, -29);
		Assert.InRange(places.Max(), -27, -12);
		Play.Run("touch Enter", "type swap crate", "wait 120");
		// The swap puts the hero within the guard's reach, and within 120 frames he dies by laser.
		Assert.Equal(ActionType.DieLaser, Play.Hero.action);
		Assert.True(Play.Sounded("effectShoot") && Engine.emitted["particlesBeam"] > 0);

		Play.NewGame(2);
		// After swapping with the hero the guard patrols near its new spot, x between 84 and 104,
		// after 300 frames.
		Play.Run("touch Enter", "type swap guard", "wait 300");
		Assert.InRange(Guard.transform.position.x, 84, 104);
	}

	[Fact]
	public void AcidFireAndArmedSpikesKillTheHero()
	{
		Play.NewGame(2);
		// Placed at -40 and walking left, the hero reaches the acid, which kills him with the fire
		// death.
		Play.Put(Play.Hero, -40, -14);
		Play.Run("a 30");
		Assert.Equal(ActionType.DieFire, Play.Hero.action);

		Play.NewGame(2);
		Play.Run("touch Enter", "type burn potplant");
		// Put at (-72, 0) next to the burning pot plant, the hero burns within 30 frames.
		Play.Put(Play.Hero, -72, 0);
		Play.Run("wait 30");
		Assert.Equal(ActionType.DieFire, Play.Hero.action);

		Play.NewGame(2);
		Play.Put(Play.Hero, 26, -14);
		Play.Run("a 20");
		// The spikes must be active, meaning armed, and the hero's action is the plain Die.
		Assert.True(Play.Find("DeathSpikes").active);
		Assert.Equal(ActionType.Die, Play.Hero.action);
	}

	[Fact]
	public void PressureButtonUnderAPropOrTheHeroSwitchesItsDoorAndBeeps()
	{
		Play.NewGame(2);
		var door = Play.Find("Door");
		// Putting the crate on the button at x 24 makes the door inactive and beeps; moving it to
		// -8 brings the door back.
		Play.Put(Crate, 24, -17);
		Play.Run("wait 2");
		Assert.False(door.active);
		Assert.True(Play.Sounded("effectBeep"));
		Play.Put(Crate, -8, -17);
		Play.Run("wait 2");
		Assert.True(door.active);
		// The hero walking right onto the button for 8 frames makes the door inactive too.
		Play.Put(Play.Hero, 21, -14);
		Play.Run("d 8");
		Assert.False(door.active);
	}

	[Fact]
	public void TurretZoneRaisesTheTurretWhichShootsTheHeroLevelInFront()
	{
		Play.NewGame(2);
		var turret = Play.Find("Turret").transform;
		// After 70 frames walking left the hero is in the turret's zone, and the turret has risen
		// above y -16.
		Play.Run("a 70");
		Assert.True(turret.position.y > -16);
		Play.Run("wait 60");
		Assert.Equal(ActionType.DieLaser, Play.Hero.action);
		Assert.True(Play.Sounded("effectShoot") && Engine.emitted["particlesBeam"] > 0);
	}

	[Fact]
	public void LaserTripMakesItsTurretFire()
	{
		Play.NewGame(2);
		Play.Put(Play.Hero, 60, -14);
		// The jump at x 60 trips the laser, and five frames later a shot and beam particles have
		// been recorded.
		Play.Run("wait 2", "w", "wait 5");
		Assert.True(Play.Sounded("effectShoot") && Engine.emitted["particlesBeam"] > 0);
	}

	[Fact]
	public void TrapsFlaggedForNoEnemiesFollowTheGuardCount()
	{
		Play.NewGame(2);
		var elevator = Play.Get<Trap>("Elevator");
		// At x 70 the hero stands at the elevator, which stays off while the guard lives.
		Play.Put(Play.Hero, 70, -14);
		Play.Run("wait 2");
		Assert.False(elevator.switchedOn);
		Play.Put(Play.Hero, 94, -14);
		Play.Run("touch Enter", "type pull guard", "wait 150");
		Assert.True(Guard.dead);
		// With the guard dead the alarm, also a trap, is off.
		Assert.False(Play.Get<Trap>("Alarm").switchedOn);
		Play.Put(Play.Hero, 70, -14);
		Play.Run("wait 2");
		// Back at x 70 the elevator now switches on.
		Assert.True(elevator.switchedOn);
	}

	[Fact]
	public void KnockedPropFliesSpinsAndFloatsInAcid()
	{
		Play.NewGame(2);
		Play.Run("touch Enter", "type push crate", "wait 20");
		Assert.True(Crate.transform.position.x < -20);
		float angle = Crate.transform.eulerAngles.z;
		// Twenty frames after the push the crate has flown left past -20 and turned away from 0.
		Assert.NotEqual(0, angle);
		Play.Run("wait 5");
		// Five frames later the angle is exactly the same, so the turn is held, not recomputed
		// each frame.
		Assert.Equal(angle, Crate.transform.eulerAngles.z);
		Play.Run("wait 235");
		// After 260 frames in all the crate rests in the acid, x -62 to -44 and y -27 to -18.
		Assert.InRange(Crate.transform.position.x, -62, -44);
		Assert.InRange(Crate.transform.position.y, -27, -18);
	}

	[Fact]
	public void JumpingFromAPropPushesItDown()
	{
		Play.NewGame(2);
		Play.Put(Play.Hero, -8, -4);
		Play.Run("wait 5");
		// Play.Frame holds w for exactly one step and then clears every held key, so the crate's
		// speed is read on the jump's first frame.
		Play.Frame("w");
		Assert.True(CrateBody.velocity.y < -50);
	}

	[Fact]
	public void DeadHeroExplodesThenTheFailPictureCoversTheScreenAndAClickRetries()
	{
		Play.NewGame(2);
		Play.Run("a 70", "wait 120");
		Assert.False(Play.Hero.gameObject.active);
		// Seventy frames of walking left and 120 of waiting leave the hero dead and inactive, the
		// level failed, with blood particles and an explosion sound.
		Assert.True(Map.failed && Engine.emitted["particlesBloodPixel"] > 0 && Play.Sounded("effectExplode"));
		Play.Run("wait 120");
		// A further 120 frames later the fail picture is drawn over the whole 1280 × 720 screen.
		Assert.True(Play.Drawn("DrawTexture textureFail (0,0 1280x720)"));
		// A click, mouse0 held for one frame, retries.
		Play.Run("mouse0");
		Assert.False(Play.Hero.dead || Map.failed);

		// No NewGame here: the retry put the hero back at the start, so the same walk kills him
		// again, and the Enter touch button then brings him back too.
		Play.Run("a 70", "wait 120", "touch Enter");
		Assert.False(Play.Hero.dead);
	}

	[Fact]
	public void BeamNarrowsAndGoesFireBurnsOutBubblesRiseAndTexturesScroll()
	{
		Play.NewGame(2);
		Play.Run("wait 1");
		Map.DrawBeam(Vector3.zero, Vector3.right * 30);
		Play.Run("wait 2");
		float width = Play.All<Beam>().Single().line.startWidth;
		Play.Run("wait 10");
		// Narrower 12 frames after it is drawn and gone by 32, so the beam lives fewer than 32
		// frames.
		Assert.True(Play.All<Beam>().Single().line.startWidth < width);
		Play.Run("wait 20");
		Assert.Empty(Play.All<Beam>());

		var offset = Play.Get<MeshRenderer>("Background").material.mainTextureOffset.x;
		Play.Run("touch Enter", "type burn potplant", "wait 170");
		// The fire is still burning 170 frames after it is lit, with plasma and smoke puffs, and
		// has burnt out by 310.
		Assert.Single(Play.All<Fire>());
		Assert.True(Engine.emitted["particlesPlasma"] > 0 && Engine.emitted["particlesSmokePuffs"] > 0);
		Play.Run("wait 140");
		Assert.Empty(Play.All<Fire>());
		// The counts are totals since NewGame; the small bubbles emit more than the big ones.
		Assert.True(Engine.emitted["particlesBubbles"] > Engine.emitted["particlesBubblesBig"]);
		// The background's texture offset, read before these 310 frames, has moved, which is the
		// scroll.
		Assert.NotEqual(offset, Play.Get<MeshRenderer>("Background").material.mainTextureOffset.x);
	}

	[Fact]
	public void ShipExplosionThrowsDebrisAndWispsThatTrailAndVanishAndKnocksProps()
	{
		Play.NewGame(2);
		Play.Run("wait 1");
		// The blast, of size 400, is set 3 units right of the crate so the crate gets knocked;
		// only the size of its x speed is checked.
		Map.Explosion(Crate.transform.position + Vector3.right * 3, 400, ExplosionType.GoodShip);
		var debris = Play.All<Debri>();
		Assert.NotEmpty(debris);
		Assert.NotEmpty(Play.All<ExplosionWisp>());
		var place = debris[0].transform.position;
		// Clearing here makes the smoke counts and logs come only from the frames after the blast.
		Engine.Clear();
		Play.Run("wait 20");
		Assert.NotEqual(place.x, debris[0].transform.position.x);
		Assert.True(Engine.emitted["particlesSmokePuffs"] > 0 && Engine.emitted["particlesSmoke"] > 0);
		Assert.True(System.Math.Abs(CrateBody.velocity.x) > 1);
		Play.Run("wait 180");
		Assert.Empty(Play.All<Debri>());
		Assert.Empty(Play.All<ExplosionWisp>());
		// The 200 frames after the blast log no line that starts with Error.
		Assert.DoesNotContain(Engine.logs, l => l.StartsWith("Error"));
	}

	[Fact]
	public void WarpButtonGreyedUntilScorePaysThenWarpsInAFighterThatADragSends()
	{
		Play.NewGame(2);
		var button = Play.Get<Button>("WarpButton");
		var tooltip = Play.Get<GUIText>("Tooltip");
		Play.Run("mouse 160 40", "mouse0");
		// With the score too low the click warps nothing: the button stays greyed and the tooltip
		// shows the cost in red, green channel 0.
		Assert.False(button.isEnabled);
		Assert.Equal("Warp In Fighter (100)", tooltip.text);
		Assert.Equal(0, Play.Get<Player>("Player").tooltipMaterial.GetColor("_Color").g);
		Assert.Null(Play.Find("Fighter(Clone)"));

		Play.Run("l", "mouse 160 41");
		Assert.True(button.isEnabled);
		// After l the button is lit and the tooltip turns green, its _Color green channel going
		// from 0 to 1.
		Assert.Equal(1, Play.Get<Player>("Player").tooltipMaterial.GetColor("_Color").g);
		Play.Run("mouse0");
		Assert.NotNull(Play.Find("Fighter(Clone)"));
		// The warp clones a fighter with warp particles and its sound at volume 0.5.
		Assert.True(Engine.emitted["particlesWarp"] > 0 && Play.Sounded("effectSexy1 volume 0.5"));
		for (int i = 0; i < 9; i++) Play.Run("mouse0");
		// After nine more clicks the score no longer pays, and the button is greyed again.
		Assert.False(button.isEnabled);

		Play.Run("drag 640 276 800 400", "wait 120");
		var point = Play.Get<Camera>("Camera").ScreenToWorldPoint(new Vector3(800, 400, 100));
		// A ship has reached the world point under screen point 800,400 at depth 100, within 0.01.
		Assert.Contains(Play.All<Ship>(), ship => (ship.transform.position - point).magnitude < 0.01f);
		// a drag that ends on another ship sends the dragged one after it
		Play.Run("drag 640 276 800 400", "drag 800 400 500 200", "wait 200");
		point = Play.Get<Camera>("Camera").ScreenToWorldPoint(new Vector3(500, 200, 100));
		// After 200 frames two ships are within 0.01 of the world point under 500,200.
		Assert.Equal(2, Play.All<Ship>().Count(ship => (ship.transform.position - point).magnitude < 0.01f));
		Assert.DoesNotContain(Engine.logs, log => log.StartsWith("Error"));
	}
}
