/*
 * Drives the game as the host does, through Program.Load and Program.Play, and checks positions,
 * speeds, the statics of the game scripts and the captured printed lines. An input line such as "W
 * *60" holds keys for a count of frames, so the distances asserted follow from frames of 1/30
 * second. Take picks printed lines by their opening words and clears the capture, so each later
 * Take sees only what came after. Where walking would be slow, a test moves, turns or wakes
 * objects directly, or sends OnInteract itself.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine and the scripts keep static state, so the tests stay in this one class, run one at a
// time. Each test starts on a new "The Scene", built but not yet woken, with no note found, and reads what
// the stand-in prints.
public class GameTests {
	readonly StringWriter m_out = new StringWriter();

	/// <summary>
	/// Capture starts before Load, so the "Loading level" line is caught. Note's statics and the
	/// quit flag outlive each test object, so they are reset first.
	/// </summary>
	public GameTests() {
		Console.SetOut(m_out);
		Note.s_found = 0;
		Note.s_won = false;
		Engine.quit = false;
		Program.Load("The Scene");
	}

	static GameObject Find(string name) => GameObject.Find(name);
	static Vector3 Pos(string name) => Find(name).transform.position;
	static float Speed => Find("Player").GetComponent<CharacterMotor>().movement.maxForwardSpeed;
	static bool Muted(GameObject creature) => creature.GetComponent<AudioSource>().mute;
	string Output => m_out.ToString();

	// The words of each printed line that starts so, and clears what was printed.
	string[][] Take(string start) {
		var lines = Output.Split('\n').Where(l => l.StartsWith(start)).Select(l => l.Trim().Split(' ')).ToArray();
		m_out.GetStringBuilder().Clear();
		return lines;
	}

	[Fact]
	public void AClickOnTheTitleLoadsTheScene() {
		Program.Load("Title");
		Program.Play("");
		Assert.Null(Find("Player"));
		Program.Play("Mouse0");
		Assert.Contains("Loading level The Scene", Output);
		Program.Play("*30");
		// The player's bottom starts on the ground's top at y 0, so after thirty frames it is
		// still at y 1 and grounded.
		Assert.Equal(1, Pos("Player").y, 0.001);
		Assert.True(Find("Player").GetComponent<CharacterController>().isGrounded);
	}

	[Fact]
	public void KeysWalkAtTheMotorsSpeedAndTheMouseTurns() {
		Program.Play("D *30");
		Assert.Equal(3, Speed);
		// Thirty frames of 1/30 s at speed 3 cover 3 units along x. MouseX=90 then turns forward
		// from +z to +x, so W adds x and no z.
		Assert.Equal(3, Pos("Player").x, 0.01);
		Program.Play("MouseX=90");
		Program.Play("W *15");
		Assert.True(Pos("Player").x > 4.5);
		Assert.Equal(0, Pos("Player").z, 0.01);
	}

	[Fact]
	public void TapsRaiseTheSpeedAndRunningTiresIntoPanting() {
		for (int i = 1; i <= 6; i++) {
			Program.Play("W");
			// Each one-frame tap of W is expected to raise the speed by one, giving 4 through 9.
			Assert.Equal(3 + i, Speed, 0.01);
			Program.Play("");
		}
		Program.Play("*48");
		var rested = Take("Player plays pant").Select(w => float.Parse(w[5])).ToArray();
		Program.Play("D *300");
		Take("");
		Program.Play("*60");
		var tired = Take("Player plays pant").Select(w => float.Parse(w[5])).ToArray();
		Assert.True(tired.Length > rested.Length);
		Assert.True(tired.Min() > rested.Max());
	}

	[Fact]
	public void AWindedPlayerWalksUntilRestedBelowTheThreshold() {
		Program.Play("D *250");
		Program.Play("");
		Program.Play("W");
		Assert.Equal(3, Speed);
		Program.Play("*300");
		Program.Play("W");
		Assert.Equal(3, Speed);
		Program.Play("*330");
		Program.Play("W");
		Assert.Equal(4, Speed);
	}

	[Fact]
	public void SpaceCrouchesSlowsAndQuietensTheSteps() {
		Program.Play("Space");
		// One crouched frame takes the camera's local y from 0.4 to 0.36. At the halved speed of
		// 1.5, sixty frames cover 3 units.
		Assert.Equal(0.36, Find("Camera").transform.localPosition.y, 0.001);
		Program.Play("Space D *60");
		Assert.Equal(1.5, Speed);
		Assert.Equal(3, Pos("Player").x, 0.01);
		Assert.Equal(0, Find("Camera").transform.localPosition.y, 0.01);
		Assert.All(Take("One shot audio plays step"), w => Assert.Equal("0.25", w[7]));
	}

	[Fact]
	public void StepsComeEveryFewUnitsNeverRepeatAndSplashOnTheLake() {
		// At speed 3 each 30-frame leg is 3 units along -x. The legs end at -3, then at -6, past
		// the lake's edge at -5, then at -8 inside the lake, where the pitch is expected near 2
		// rather than 1.
		Program.Play("A *30");
		var ground = Take("One shot audio plays step");
		Program.Play("A *30");
		var edge = Take("One shot audio plays step");
		Program.Play("A *20");
		var lake = Take("One shot audio plays step");
		Assert.InRange(ground.Length, 4, 5);
		Assert.All(ground, w => Assert.InRange(float.Parse(w[9]), 0.8, 1.2));
		Assert.All(lake, w => Assert.InRange(float.Parse(w[9]), 1.8, 2.2));
		var clips = ground.Concat(edge).Concat(lake).Select(w => w[5]).ToArray();
		Assert.All(clips.Skip(1).Zip(clips), p => Assert.NotEqual(p.First, p.Second));
	}

	[Fact]
	public void WalkingIntoANoteShowsItAndAClickClosesIt() {
		var creature = Find("Creature 1");
		Program.Play("W *60");
		var at = Pos("Player");
		Assert.Equal(1, Note.s_found);
		Assert.False(Player.InControl);
		Assert.Contains("Note 1 stops", Output);
		// Note 1 is at z 5, so the camera held 1.08 in front of it is at z 3.92.
		Assert.Equal(Pos("Note 1").z - 1.08, Pos("Camera").z, 0.01);
		Assert.False(creature.active);
		Program.Play("W *5");
		Assert.Equal(at, Pos("Player"));
		Program.Play("Mouse0");
		Assert.True(creature.active);
		Program.Play("*20");
		Assert.True(Player.InControl);
		Assert.Equal(at.z, Pos("Camera").z, 0.001);
		Program.Play("W *5");
		Assert.True(Pos("Player").z > at.z);
	}

	[Fact]
	public void OneNoteIsShownAtATimeAndEachCountsOnce() {
		// Caught while a note is open, the next game starts in control and its notes still show.
		var creature = Find("Creature 2");
		Program.Play("");
		// OnInteract opens Note 2 directly. Creature 2, set 1.5 units ahead of the player and
		// facing it, then ends the game while that note is open.
		Find("Note 2").SendMessage("OnInteract", null, SendMessageOptions.DontRequireReceiver);
		creature.transform.position = new Vector3(0, 1, 1.5f);
		creature.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
		creature.active = true;
		Program.Play("");
		Assert.Contains("Loading level END", Output);
		Program.Load("The Scene");
		Program.Play("");
		Assert.True(Player.InControl);
		// At z 4 the camera's line straight ahead, at eye height 1.8, meets Note 1, whose front
		// face is at z 4.95 and which spans y 1.5 to 2.1.
		Find("Player").transform.position = new Vector3(0, 1, 4);
		Program.Play("Mouse0");
		Assert.Equal(1, Note.s_found);
		Find("Note 2").SendMessage("OnInteract", null, SendMessageOptions.DontRequireReceiver);
		Assert.Equal(1, Note.s_found);
		Program.Play("*20");
		Program.Play("Space");
		Program.Play("*20");
		Program.Play("Mouse0");
		Assert.Equal(2, Take("OnInteract Note: Note 1").Length);
		Assert.Equal(1, Note.s_found);
		Assert.True(Player.InControl);
	}

	[Fact]
	public void TheThirdNoteWakesTheSkyWatcherAndTheFifthWins() {
		var creatures = new[] { "Creature 1", "Creature 2", "Creature 3", "Creature 4", "Creature 5", "Rush 1", "Rush 2" }.Select(Find).ToArray();
		for (int i = 1; i <= 5; i++) {
			// The notes lie 4 units apart. Each round walks on, presses Space and waits. The
			// capture is not cleared, so once the watcher's animation line appears, the check
			// stays true.
			Program.Play("W *60");
			Program.Play("Space");
			Program.Play("*20");
			Assert.Equal(i >= 3, Output.Contains("Sky root animation plays"));
		}
		Assert.True(Note.s_won);
		Assert.Equal(new Vector3(Pos("Player").x, 30, Pos("Player").z), Pos("Sky root"));
		Assert.All(creatures, c => Assert.True(c.active && !Muted(c)));
		Program.Play("*150");
		Assert.Contains("Loading level END", Output);
		Assert.Contains("You found all the locations.", Output);
		// A new game in the same run starts with no note found and the watcher asleep, hidden from by ducking.
		Program.Load("The Scene");
		// Below the sky root at z -60 the player is 29 units from the watcher. That lies between
		// the 20 and 40 set as its ducking and standing seeing distances.
		Find("Player").transform.position = new Vector3(0, 1, -60);
		Program.Play("Space");
		Assert.False(Note.s_won || Note.s_found > 0 || SkyMonster.LitUp);
		Program.Play("");
		Assert.True(SkyMonster.LitUp);
		Take("");
		SkyMonster.Go();
		Assert.Contains("Sky root animation plays", Output);
	}

	[Fact]
	public void AWokenCreatureWandersThenChasesAndCatchesThePlayerItSees() {
		var wanderer = Find("Creature 1");
		var hunter = Find("Creature 2");
		var blocked = Find("Creature 3");
		Program.Play("");
		wanderer.active = true;
		Program.Play("*40");
		Assert.InRange((Pos("Creature 1") - new Vector3(-30, 1, 4)).magnitude, 0.95, 1.1);
		Assert.True(Muted(wanderer));
		var facingWall = Quaternion.LookRotation(new Vector3(1, 0, 0));
		// This creature's box ends at x 5.49, just short of the wall at 5.5. Any step toward the
		// wall is blocked, so only its turning shows.
		blocked.transform.position = new Vector3(4.99f, 1, 10);
		blocked.transform.rotation = facingWall;
		blocked.active = true;
		Program.Play("*10");
		Assert.Equal(4.99, Pos("Creature 3").x, 0.001);
		Assert.NotEqual(facingWall, blocked.transform.rotation);
		hunter.transform.position = new Vector3(0, 1, 8);
		hunter.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
		hunter.active = true;
		Program.Play("*60");
		Assert.Contains("One shot audio plays creature step", Output);
		Assert.Contains("Loading level END", Output);
		Program.Play("");
		Assert.Contains("You found 0 of 5 locations.", Output);
	}

	[Fact]
	public void AWallHidesThePlayerAndACrouchingPlayerIsSeenOnlyClose() {
		var creature = Find("Creature 1");
		Program.Play("");
		// The wall, spanning x 5.5 to 6.5 and z 6 to 14, stands between the two at z 10. At z 30
		// there is no wall, and 8 units is past the crouched distance of 5 but within 15.
		Find("Player").transform.position = new Vector3(0, 1, 10);
		creature.transform.position = new Vector3(12, 1, 10);
		creature.transform.rotation = Quaternion.LookRotation(new Vector3(-1, 0, 0));
		creature.active = true;
		Program.Play("");
		Assert.True(Muted(creature));
		Find("Player").transform.position = new Vector3(0, 1, 30);
		creature.transform.position = new Vector3(8, 1, 30);
		Program.Play("Space");
		Assert.True(Muted(creature));
		Program.Play("");
		Assert.False(Muted(creature));
		Assert.Contains("Creature 1 mute False", Output);
	}

	[Fact]
	public void TheSkyWatcherThatSeesThePlayerCloseEndsTheGame() {
		Program.Play("");
		Find("Sky root").transform.position = new Vector3(0, 2.5f, 0);
		Program.Play("");
		Assert.Contains("Loading level END", Output);
	}

	[Fact]
	public void TheScreenIsALowResolutionNoisyTextureTintedByNearCreatures() {
		var creature = Find("Creature 1");
		var status = Program.Play("");
		var material = Find("Screen").renderer.material;
		Assert.Contains("screen=320x240 Point", status);
		Assert.Same(material.mainTexture, Find("Camera").GetComponent<Camera>().targetTexture);
		Assert.Contains("tint=RGBA(0.10, 0.10, 0.10, 1.00)", status);
		var noise = material.offsets["_MainTex"];
		creature.transform.position = new Vector3(0, 1, 8);
		creature.active = true;
		Program.Play("");
		Assert.NotEqual(noise, material.offsets["_MainTex"]);
		Assert.InRange(material.colors["_Color"].r, 0.5, 0.7);
		creature.transform.position = new Vector3(0, 1, 1.5f);
		Program.Play("");
		Assert.Equal(new Color(1, 0, 0), material.colors["_Color"]);
		Assert.Equal(new Color(1, 0, 0), material.colors["_TintColor"]);
	}

	[Fact]
	public void TheEndReportCountsTheNotesAndAKeyQuitsAfterFourSeconds() {
		Note.s_found = 2;
		Program.Load("END");
		Program.Play("Space");
		Assert.Contains("You found 2 of 5 locations.", Output);
		// Counting from the level's load, the Space at frame 102 comes about 3.4 seconds in and is
		// ignored. The one at frame 133 comes about 4.4 seconds in and quits.
		Program.Play("*100");
		Program.Play("Space");
		Assert.False(Engine.quit);
		Program.Play("*30");
		Program.Play("Space");
		Assert.Contains("QUIT", Output);
		Assert.True(Engine.quit);
	}

	[Fact]
	public void RoundToPixelSnapsXAndYToThePixelGrid() {
		Program.Play("");
		// At the scene's 16 pixels per unit, 1.03 is 16.48 pixels and rounds to 16, which is 1.
		// Likewise 2.97 is 47.52 pixels and rounds to 48, which is 3. z is left unchanged.
		Assert.Equal(new Vector3(1, 3, 0.51f), PixelTools.RoundToPixel(new Vector3(1.03f, 2.97f, 0.51f)));
	}
}
