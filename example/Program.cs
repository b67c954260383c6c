// The host: the engine's part that cannot run here. It builds the three levels, art as blank
// placeholders, and plays frames from standard input, printing a status line after each input line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program {

	static readonly Vector3 s_one = new Vector3(1, 1, 1);

	/// <summary>
	/// Starts on the title level and runs each input line as frames followed by one status line.
	/// The run ends when input ends or once Engine.quit is set.
	/// </summary>
	static void Main() {
		Load("Title");
		string line;
		while (!Engine.quit && (line = Console.ReadLine()) != null)
			Console.WriteLine(Play(line));
	}

	/// <summary>
	/// The builder must be set before Engine.Load, because Load clears every object and then calls
	/// it to make the level.
	/// </summary>
	public static void Load(string level) {
		Engine.builder = Build;
		Engine.Load(level);
	}

	// The keys held (KeyCode names), MouseX=<value> for the mouse, and *N to hold the line for N frames.
	public static string Play(string line) {
		// Keys are rebuilt for each line, so a key not named on a line is released. The same set
		// is held for every frame of the line, and Input compares each frame with the one before,
		// so a key counts as pressed down only on the line's first frame.
		var keys = new HashSet<KeyCode>();
		float mouseX = 0;
		int frames = 1;
		foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
			// "MouseX=" is seven characters long, so the rest of the word is the value. With *N it
			// applies on each of the N frames, so "MouseX=90 *2" turns 180 degrees. A word that is
			// not a KeyCode name makes Enum.Parse throw.
			if (word.StartsWith("MouseX=")) mouseX = float.Parse(word.Substring(7), CultureInfo.InvariantCulture);
			else if (word.StartsWith("*")) frames = int.Parse(word.Substring(1));
			else keys.Add(Enum.Parse<KeyCode>(word));
		}
		for (int i = 0; i < frames && !Engine.quit; i++)
			Engine.Frame(keys, mouseX);
		return Status();
	}

	static string Status() {
		string status = $"t={Time.time:F2}";
		var player = GameObject.Find("Player");
		// The title and END levels have no Player, so only the time is given. Everything after
		// this reads objects that only BuildScene makes.
		if (!player) return status;
		var material = GameObject.Find("Screen").renderer.material;
		var texture = material.mainTexture as RenderTexture;
		return status + $" pos={player.transform.position} cam={GameObject.Find("Camera").transform.localPosition}"
			+ $" speed={player.GetComponent<CharacterMotor>().movement.maxForwardSpeed:F2} found={Note.s_found}"
			+ $" tint={material.colors.GetValueOrDefault("_Color")} screen={texture?.width}x{texture?.height} {texture?.filterMode}"
			+ $" noise={material.offsets.GetValueOrDefault("_MainTex")}";
	}

	/// <summary>
	/// A level name not matched here builds nothing. StartButton looks up StartGame on its own
	/// object, so both go on one object.
	/// </summary>
	static void Build(string level) {
		if (level == "Title") {
			var title = new GameObject("Title");
			title.AddComponent<StartGame>();
			title.AddComponent<StartButton>();
		}
		else if (level == "END") {
			var end = new GameObject("END");
			end.AddComponent<GUIText>();
			end.AddComponent<EndReport>();
		}
		else if (level == "The Scene") {
			BuildScene();
		}
	}

	// The player starts at the origin facing +z, the five notes ahead of it along z, their creatures
	// far to the sides, the rush creatures past the last note and the sky watcher high up behind.
	static void BuildScene() {
		new GameObject("PixelTools").AddComponent<PixelTools>().pixelsPerUnit = 16;
		// The ground's top is at y 0, so the player, two units tall and centred at y 1, starts
		// standing on it. The lake spans x -11 to -5 and rises only 0.01, within the skin, so it
		// is walked onto rather than blocking.
		Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));
		Box("lake", new Vector3(-8, 0, 0), new Vector3(6, 0.02f, 6));
		Box("Wall", new Vector3(6, 1.5f, 10), new Vector3(1, 3, 8));

		var player = Place("Player", new Vector3(0, 1, 0), new Vector3(1, 2, 1));
		var controller = player.AddComponent<CharacterController>();
		player.AddComponent<AudioSource>();
		player.AddComponent<CharacterMotor>();
		player.AddComponent<MouseLook>();
		// Place sets the parent first, so the world height 1.8 becomes a localPosition of (0, 0.4,
		// 0): 0.8 above the player's centre, divided by its y scale of 2.
		var camera = Place("Camera", new Vector3(0, 1.8f, 0), s_one, player).AddComponent<Camera>();
		camera.gameObject.AddComponent<TargetRTex>().thingWithRTex = "Screen";
		Set(player.AddComponent<MovementManager>(), "m_stepSounds", Clips("step"), "m_pantSounds", Clips("pant"), "m_cam", camera,
			"m_crouchTransform", Place("Crouch point", new Vector3(0, 1, 0), s_one, player).transform);
		Set(player.AddComponent<Player>(), "m_camera", camera);

		// The watcher sits at its root's position, so the root carries it. When looking straight
		// down, the cross product with up is zero, and LookRotation falls back to world right for
		// the x axis.
		var root = Place("Sky root", new Vector3(0, 30, -60), s_one);
		var sky = Place("Sky watcher", root.transform.position, s_one, root);
		sky.transform.rotation = Quaternion.LookRotation(Vector3.down);
		Set(sky.AddComponent<SkyMonster>(), "m_raycastTo", player.transform, "m_playerCollider", controller, "m_viewAngle", 30f,
			"m_turningRate", 20f, "m_seeingDistance", 40f, "m_seeingDistanceDucking", 20f,
			"m_animation", root.AddComponent<Animation>(), "m_root", root.transform);

		var creatures = new List<GameObject>();
		GameObject Creature(string name, Vector3 position) {
			var creature = Place(name, position, new Vector3(1, 2, 1));
			creature.AddComponent<CharacterController>();
			Set(creature.AddComponent<Monster>(), "m_raycastTo", player.transform, "m_playerCollider", controller,
				"m_viewAngle", 30f, "m_slowRate", 1f, "m_fastRate", 4f, "m_doomSound", creature.AddComponent<AudioSource>(),
				"m_turningRate", 90f, "m_seeingDistance", 15f, "m_seeingDistanceDucking", 5f);
			Set(creature.AddComponent<EnemyStepper>(), "m_stepSounds", Clips("creature step"));
			creatures.Add(creature);
			return creature;
		}
		// Note i is a thin trigger at eye height at z 4i+1 (5, 9 and so on up to 21). Walking into
		// it sends OnTriggerEnter instead of blocking. Its creature stands at z 4i, at x -30 for
		// odd i and 30 for even i.
		for (int i = 1; i <= 5; i++) {
			var note = Box("Note " + i, new Vector3(0, 1.8f, 4 * i + 1), new Vector3(0.6f, 0.6f, 0.1f));
			note.GetComponent<Collider>().isTrigger = true;
			note.AddComponent<AudioSource>();
			Set(note.AddComponent<Note>(), "m_activateThis", Creature("Creature " + i, new Vector3(i % 2 == 0 ? 30 : -30, 1, 4 * i)));
		}
		Set(new GameObject("EndGameRush").AddComponent<EndGameRush>(),
			"m_monsters", new[] { Creature("Rush 1", new Vector3(-5, 1, 26)), Creature("Rush 2", new Vector3(5, 1, 26)) });

		var screen = new GameObject("Screen");
		screen.AddComponent<Renderer>();
		screen.AddComponent<RTexer>();
		screen.AddComponent<RandomUV>();
		Set(screen.AddComponent<MonsterProximityEffects>(), "m_player", player.transform,
			"m_monsters", creatures.Select(c => c.transform).ToArray(), "m_closestDistance", 2f, "m_farthestDistance", 15f,
			"m_closestColour", new Color(1, 0, 0), "m_farthestColour", new Color(0.1f, 0.1f, 0.1f));
	}

	/// <summary>
	/// Parent is set before position, so the position is read as world and converted into the
	/// parent's space. localScale stays relative to the parent.
	/// </summary>
	static GameObject Place(string name, Vector3 position, Vector3 scale, GameObject parent = null) {
		var o = new GameObject(name);
		o.transform.parent = parent?.transform;
		o.transform.position = position;
		o.transform.localScale = scale;
		return o;
	}

	static GameObject Box(string name, Vector3 position, Vector3 scale) {
		var o = Place(name, position, scale);
		o.AddComponent<Collider>();
		return o;
	}

	static AudioClip[] Clips(string name) => Enumerable.Range(1, 3).Select(i => new AudioClip { name = name + " " + i, length = 0.5f }).ToArray();

	// Sets serialized fields by name, as the engine does when it loads a level.
	static void Set(Component script, params object[] fields) {
		for (int i = 0; i < fields.Length; i += 2)
			script.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, fields[i + 1]);
	}
}

// The title level's start button: a click calls StartGameNow.
class StartButton : MonoBehaviour {
	void Update() {
		// GetMouseButtonDown is true only on the frame the button goes down, so a click held for
		// many frames calls StartGameNow once.
		if (Input.GetMouseButtonDown(0)) GetComponent<StartGame>().StartGameNow();
	}
}
