// The start: does Unity's part for the game's scripts. It builds the Start and Main scenes as their
// scene files would, with blank placeholder art and sounds, and runs frames from standard input.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Global.usingGrenades = args.Contains("grenades");
		Scenes.load(args.FirstOrDefault(a => a != "grenades") ?? "Start");
		Console.WriteLine(Scenes.report());
		string line;
		while (!Application.quit && (line = Console.ReadLine()) != null)
			Console.WriteLine(Scenes.run(line));
	}
}

public static class Scenes
{
	static Vector3 v(float x, float y, float z) => new Vector3(x, y, z);
	static Texture2D texture(string name) => new Texture2D { name = name };
	static AudioClip clip(string name) => new AudioClip { name = name };

	public static void load(string name)
	{
		Engine.clear();
		Input.mousePosition = v(Screen.width/2, Screen.height/2, 0);
		box("Floor", v(0, -0.5f, 0), v(100, 1, 100));
		Camera camera = thing("Camera", v(0, 10, 0)).AddComponent<Camera>();
		camera.gameObject.tag = "MainCamera";
		camera.gameObject.AddComponent<AudioSource>();
		GameManager gm = thing("GameManager", Vector3.zero).AddComponent<GameManager>();
		gm.flarePrefab = prefab("Flare").transform;
		if (name == "Main") main(camera, gm); else start(camera, gm);
	}

	static void start(Camera camera, GameManager gm)
	{
		follow(camera, player(gm, null, null));
		GameObject light = thing("Light", v(0, 20, 0));
		light.AddComponent<Light>();
		light.AddComponent<DirectionalLightController>();
		GameObject startDoor = box("StartDoor", v(-10, 1.5f, 0), v(2, 3, 4), true);
		startDoor.AddComponent<AudioSource>();
		StartTrigger startTrigger = startDoor.AddComponent<StartTrigger>();
		startTrigger.startClip = clip("start");
		startTrigger.black = texture("fade");
		box("ExitDoor", v(10, 1.5f, 0), v(2, 3, 4), true).AddComponent<ExitTrigger>().black = texture("fade");
	}

	static void main(Camera camera, GameManager gm)
	{
		foreach (float side in new[] { -1f, 1f })
		{
			box("Wall", v(side*30, 1.5f, 0), v(1, 3, 61)).layer = LayerMask.NameToLayer("Barrier");
			box("Wall", v(0, 1.5f, side*30), v(61, 3, 1)).layer = LayerMask.NameToLayer("Barrier");
		}
		box("Wall", v(-12, 1.5f, 0), v(1, 3, 10)).layer = LayerMask.NameToLayer("Barrier");

		GameObject flag = box("Flag", v(15, 1, 15), v(1, 2, 1), true);
		flag.AddComponent<AudioSource>();
		FlagManager flagManager = flag.AddComponent<FlagManager>();
		flagManager.flag = thing("FlagVisual", Vector3.zero, flag).transform;
		flagManager.scoreClip = clip("score");
		flagManager.loseClip = clip("lose");

		NetworkManager nm = thing("NetworkManager", Vector3.zero).AddComponent<NetworkManager>();
		GameObject player = Scenes.player(gm, nm, flag.transform);
		follow(camera, player);
		flagManager.NM = nm;
		nm.player = player.transform;
		nm.GM = gm;
		nm.flag = flagManager;

		Engine.buildingPrefabs = true;
		GameObject remote = box("Remote", Vector3.zero, v(1, 2, 1));
		RemoteCharacterMotor motor = remote.AddComponent<RemoteCharacterMotor>();
		CharacterMotor local = player.GetComponent<CharacterMotor>();
		motor.square = thing("Square", Vector3.zero, remote).transform;
		motor.normalTexture = local.normalTexture;
		motor.flagTexture = local.flagTexture;
		motor.shot = local.shot;
		motor.GrenadeExplosion = local.GrenadeExplosion;
		Engine.buildingPrefabs = false;
		nm.remotePlayerPrefab = remote.transform;
	}

	static GameObject player(GameManager gm, NetworkManager nm, Transform flag)
	{
		GameObject p = thing("Player", v(0, 1, 0));
		p.layer = LayerMask.NameToLayer("Player");
		p.tag = "Player";
		p.AddComponent<CharacterController>();
		p.AddComponent<AudioSource>();
		CharacterMotor m = p.AddComponent<CharacterMotor>();
		m.GM = gm;
		m.NM = nm;
		m.flag = flag;
		m.square = thing("Square", Vector3.zero, p).transform;
		if (flag) m.radar = thing("Radar", v(0, 1, 0), p).transform;
		m.shotSpawnPoint = thing("ShotSpawnPoint", v(-1, 0, 0), p).transform;
		m.shotSpawnPoint.localRotation = Quaternion.Euler(0, 180, 0);
		m.shootRage = 10;
		m.barrierLayer = 1 << LayerMask.NameToLayer("Barrier");
		m.respawnPoints = new[] { thing("Respawn", v(-20, 1, -20)), thing("Respawn", v(20, 1, 20)) };
		m.normalTexture = texture("normal");
		m.flagTexture = texture("flag");
		m.shotClips = new[] { clip("shot1"), clip("shot2") };
		m.grenadeClip = clip("grenade");
		m.shot = prefab("Shot").transform;
		m.spark = prefab("Spark").AddComponent<ParticleEmitter>();
		m.scorch = prefab("Scorch");
		m.ghostPrefab = prefab("Ghost").transform;
		m.ghostPrefab.gameObject.AddComponent<Ghost>();
		m.GrenadeExplosion = prefab("GrenadeExplosion");
		m.GrenadeExplosion.AddComponent<GrenadeSplash>();
		return p;
	}

	static void follow(Camera camera, GameObject target) => camera.gameObject.AddComponent<CameraManager>().target = target.transform;

	/// <summary>An object with a blank renderer, a child of parent when one is given.</summary>
	static GameObject thing(string name, Vector3 position, GameObject parent = null)
	{
		GameObject g = new GameObject(name);
		g.AddComponent<Renderer>();
		g.transform.parent = parent ? parent.transform : null;
		g.transform.localPosition = position;
		return g;
	}

	static GameObject prefab(string name)
	{
		Engine.buildingPrefabs = true;
		GameObject g = thing(name, Vector3.zero);
		Engine.buildingPrefabs = false;
		return g;
	}

	static GameObject box(string name, Vector3 position, Vector3 size, bool trigger = false)
	{
		GameObject g = thing(name, position);
		BoxCollider c = g.AddComponent<BoxCollider>();
		c.size = size;
		c.isTrigger = trigger;
		return g;
	}

	/// <summary>Holds the line's inputs for its frames, then reports.</summary>
	public static string run(string line)
	{
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || !int.TryParse(words[0], out int frames)) return "? <frames> [up] [down] [left] [right] [jump] [fire] [mouse X Y]";
		Input.vertical = (words.Contains("up") ? 1 : 0) - (words.Contains("down") ? 1 : 0);
		Input.horizontal = (words.Contains("right") ? 1 : 0) - (words.Contains("left") ? 1 : 0);
		Input.held.Clear();
		if (words.Contains("jump")) Input.held.Add(KeyCode.Space);
		if (words.Contains("fire")) Input.held.Add(KeyCode.Mouse0);
		int mouse = Array.IndexOf(words, "mouse");
		if (mouse > 0) Input.mousePosition = v(float.Parse(words[mouse + 1]), float.Parse(words[mouse + 2]), 0);
		for (int f = 0; f < frames && !Application.quit; f++)
		{
			Engine.step(1/30f);
			if (Application.levelToLoad != null) load(Application.levelToLoad);
		}
		return report();
	}

	/// <summary>The camera's distance from the point it follows, the player plus its offset.</summary>
	public static float cameraDistance()
	{
		CameraManager c = Camera.main.GetComponent<CameraManager>();
		return (c.transform.position - c.target.position - c.cameraOffset).magnitude;
	}

	/// <summary>One line of state, then what happened since the last report.</summary>
	public static string report()
	{
		CharacterMotor m = (CharacterMotor)UnityEngine.Object.FindSceneObjectsOfType(typeof(CharacterMotor))[0];
		Transform p = m.transform;
		string radar = !m.radar ? "" : m.radar.renderer.enabled ? $" radar={m.radar.eulerAngles.y:F0}/{m.radar.renderer.material.color.a:F2}" : " radar=off";
		string state = $"t={Time.time:F2} pos={p.position} yaw={p.eulerAngles.y:F0} {(m.isAlive ? "alive" : "dead")} cam={cameraDistance():F1}{radar} hud=[{string.Join(" | ", GUI.drawn)}]";
		string events = string.Concat(Engine.log.GroupBy(e => e).Select(g => "\n  " + g.Key + (g.Count() > 1 ? " x" + g.Count() : "")));
		Engine.log.Clear();
		return state + events;
	}
}
