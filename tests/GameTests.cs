/*
 * Drives whole example scenes through the engine's static test harness and checks what they print
 * and leave behind. `run` loads a scene (or continues the current one when given null) and feeds
 * it input lines, joining their printed output so tests can search it. The nested `Other` class
 * logs a second client into the same room, sends it messages and collects what it receives, so
 * tests can check what the local player broadcasts. The constructor resets the shared static
 * settings before each test, and that shared state is why tests must not run in parallel.
 */
using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays a fresh scene of the example through its input lines; engine state is static.</summary>
public class GameTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so this constructor resets every static flag and
	/// mode a test may have changed; without it a test could see the previous test's clock, server
	/// rooms or game mode.
	/// </summary>
	public GameTests()
	{
		Time.time = 0;
		Application.quit = false;
		SmartFox.resetServer();
		FlagManager.isCaptured = false;
		Global.usingGrenades = false;
		CharacterModel.ghostType = GhostType.FLAG_HOLDER;
		CharacterModel.gamePlay = GamePlay.PRAY_BOOST;
		CharacterModel.cameraEffect = CameraEffect.ZOOM_IF_FIRE;
	}

	/// <summary>
	/// A null scene keeps the current scene, so tests chain calls and check output in stages; each
	/// line's output from `Scenes.run` becomes one newline-separated chunk of the result.
	/// </summary>
	static string run(string scene, params string[] lines)
	{
		if (scene != null) Scenes.load(scene);
		return string.Join("\n", lines.Select(Scenes.run));
	}

	/// <summary>
	/// Returns the first live object of that type, or null when there is none.
	/// </summary>
	static T find<T>() where T : Component => (T)UnityEngine.Object.FindSceneObjectsOfType(typeof(T)).FirstOrDefault();
	static CharacterMotor player => find<CharacterMotor>();
	static string owner(Room room) => room.GetVariable("flagOwner").GetStringValue();
	/// <summary>
	/// Takes the most recently created object with that name, so after several shots it is the
	/// newest one.
	/// </summary>
	static Transform last(string name) => Engine.objects.Last(g => g.name == name).transform;

	/// <summary>A second client of the stand-in API, playing the other player.</summary>
	class Other
	{
		public SmartFox sfs = new SmartFox();
		List<ISFSObject> got = new List<ISFSObject>();

		public Other()
		{
			// Messages queue on the client until `ProcessEvents` runs, which is why `all` calls it
			// before filtering.
			sfs.AddEventListener(SFSEvent.OBJECT_MESSAGE, e => got.Add((ISFSObject)e.Params["message"]));
			sfs.Send(new LoginRequest("other"));
			sfs.Send(new JoinRoomRequest("Arena"));
		}

		public string id => sfs.MySelf.Id.ToString();

		/// <summary>
		/// Position is always sent with height 1, and the color is always pure red; `target` is
		/// added only when given, so messages other than hits carry none.
		/// </summary>
		public void send(EventType type, float x = 0, float z = 0, string target = null)
		{
			SFSObject m = new SFSObject();
			m.PutInt("type", (int)type);
			m.PutFloatArray("pos", new float[] { x, 1, z });
			m.PutFloatArray("angles", new float[] { 0, 90, 0 });
			m.PutFloatArray("color", new float[] { 1, 0, 0 });
			m.PutFloat("yaw", 0);
			m.PutFloat("scale", 0.5f);
			if (target != null) m.PutUtfString("target", target);
			sfs.Send(new ObjectMessageRequest(m));
		}

		public List<ISFSObject> all(EventType type)
		{
			sfs.ProcessEvents();
			return got.Where(m => m.GetInt("type") == (int)type).ToList();
		}
	}

	[Fact]
	public void walkingMovesOverTheFloorUntilAWall()
	{
		run("Main", "20 up");
		Assert.InRange(player.transform.position.x, -3, -1);
		Assert.Equal(1, player.transform.position.y, 2);
		run(null, "150 up");
		Assert.Equal(-11, player.transform.position.x, 2);
	}

	[Fact]
	public void playerFacesTheMousePointOnTheFloor()
	{
		run("Main", "30 mouse 700 300");
		Vector3 front = player.shotSpawnPoint.position - player.transform.position;
		Assert.True(front.z > 0.9f, front.ToString());
	}

	[Fact]
	public void jumpDoublesSpeedOnceWithinRejumpTime()
	{
		Other other = new Other();
		// The first jump comes after 20 walking steps, and the test expects its speed of about 6
		// to 8.1 to be roughly double the 3.9 to 4.1 seen after the later jump.
		run("Main", "20 up", "1 up jump", "6 up");
		Assert.InRange(player.GetComponent<CharacterController>().velocity.magnitude, 6, 8.1f);
		run(null, "1 up jump", "20 up");
		Assert.InRange(player.GetComponent<CharacterController>().velocity.magnitude, 3.9f, 4.1f);
		run(null, "1 up jump");
		// Three jumps are made, but the other client should receive only two JUMP messages.
		Assert.Equal(2, other.all(EventType.JUMP).Count);
	}

	[Fact]
	public void shotAtAWallLeavesScorchAndSparks()
	{
		Other other = new Other();
		string seen = run("Main", "45 up", "1 fire", "1");
		Assert.Contains("made Scorch(Clone) at (-11.50", seen);
		Assert.Contains("sparks at", seen);
		Assert.Contains("sound shot", seen);
		Assert.Single(other.all(EventType.SHOOT));
	}

	[Fact]
	public void shotPowerFallsBy0_7AShotAndComesBack()
	{
		run("Main", "30 mouse 700 300", "1 fire", "1");
		// A full-power shot has scale 20 / 39.4, about 0.508.
		Assert.Equal(20 / 39.4f, last("Shot(Clone)").localScale.x, 2);
		run(null, "1 fire", "1");
		// The second shot starts from power 0.7 plus one step of regain, 0.8/30; so 3 + 17 ×
		// 0.7267 ≈ 15.35, divided by 39.4 ≈ 0.390.
		Assert.Equal((3 + 17 * (0.7f + 0.8f / 30)) / 39.4f, last("Shot(Clone)").localScale.x, 2);
		run(null, "60", "1 fire", "1");
		Assert.Equal(20 / 39.4f, last("Shot(Clone)").localScale.x, 2);
	}

	[Fact]
	public void grenadeLandsByHoldTimeAndSplashGoes()
	{
		Global.usingGrenades = true;
		Other other = new Other();
		string seen = run("Main", "5", "1 fire", "6 fire", "1");
		Transform splash = last("GrenadeExplosion(Clone)");
		// Fire is held for 1 + 6 steps, which the test writes as 7/30; the expected splash
		// distance from one unit above the player is 14 × (7/30) / 0.5 ≈ 6.53.
		Assert.Equal(14 * (7 / 30f) / 0.5f, (splash.position - player.transform.position - Vector3.up).magnitude, 1);
		Assert.True(splash.position.x < -6, splash.position.ToString());
		Assert.Single(other.all(EventType.GRENADE));
		Assert.Contains("destroyed GrenadeExplosion(Clone)", run(null, "10"));
	}

	[Fact]
	public void ghostsFollowByGhostTypeInThePlayersColorAndFade()
	{
		// With the default FLAG_HOLDER ghost type and no flag held, walking leaves no ghosts.
		Assert.DoesNotContain("Ghost", run("Main", "30 up"));
		CharacterModel.ghostType = GhostType.ALL;
		Assert.Contains("made Ghost(Clone)", run(null, "30 up"));
		Material ghost = last("Ghost(Clone)").renderer.material;
		Color color = player.getColor();
		Assert.Equal((color.r, color.g, color.b), (ghost.color.r, ghost.color.g, ghost.color.b));
		// The alpha must lie strictly between 0 and 1, showing the ghost is part way through
		// fading.
		Assert.InRange(ghost.color.a, 0.01f, 0.99f);
		Assert.Contains("destroyed Ghost(Clone)", run(null, "120"));
	}

	[Fact]
	public void radarPointsAtTheFlagAndHidesWhenDead()
	{
		Assert.Contains("radar=180/1.00", run("Main", "1"));
		player.die();
		Assert.Contains("radar=off", run(null, "1"));
	}

	[Fact]
	public void hudWarnsWhileARemotePlayerIsInSightAndNotBehindAWall()
	{
		Other other = new Other();
		run("Main", "5");
		// The remote joins at (5, 5) with no wall between, then moves to (-20, 0), where the
		// warning must clear.
		other.send(EventType.JOIN, 5, 5);
		Assert.Contains("You are in sight!", run(null, "10"));
		other.send(EventType.COORDINATE, -20, 0);
		Assert.DoesNotContain("You are in sight!", run(null, "30"));
	}

	[Fact]
	public void cameraFollowsAtFixedAnglesAndZoomsByEffect()
	{
		run("Main", "30 up");
		Assert.Equal(new Vector3(50, 270, 0).ToString(), Camera.main.transform.eulerAngles.ToString());
		Assert.Contains("cam=20.", run(null, "1"));
		Camera.main.SendMessage("flagChanged", true);
		// Six shoot messages while the flag is held should zoom the camera in from 20 to about
		// 12.6 after 28 steps, then back to 20 after 90 more.
		for (int i = 0; i < 6; i++) Camera.main.SendMessage("shoot");
		run(null, "28");
		Assert.InRange(Scenes.cameraDistance(), 12.4f, 12.8f);
		run(null, "90");
		Assert.Equal(20f, Scenes.cameraDistance(), 1);
		CharacterModel.cameraEffect = CameraEffect.ZOOM_FOR_PREY;
		Camera.main.SendMessage("flagChanged", true);
		run(null, "60");
		Assert.Equal(12.5f, Scenes.cameraDistance(), 1);
	}

	[Fact]
	public void colorHasOneFullChannelOnTheSquareAndInGameManager()
	{
		run("Main", "5");
		Color color = player.square.renderer.material.color;
		Assert.Equal(color, find<GameManager>().color);
		Assert.Contains(1f, new[] { color.r, color.g, color.b });
		// The square's color must keep one channel at 1 and another at 65/255, and must match the
		// color held by GameManager.
		Assert.Contains(65 / 255f, new[] { color.r, color.g, color.b });
	}

	[Fact]
	public void positionIsBroadcastAtMostEveryInterval()
	{
		Other other = new Other();
		run("Main", "60 up");
		List<ISFSObject> sent = other.all(EventType.COORDINATE);
		Assert.InRange(sent.Count, 5, 20);
		// The player walks toward negative x, so the last broadcast x lies at or ahead of the
		// current x by at most 0.5.
		Assert.InRange(sent.Last().GetFloatArray("pos")[0] - player.transform.position.x, 0, 0.5f);
	}

	[Fact]
	public void hudShowsScoreSightDeathAndFlag()
	{
		run("Main", "1");
		GameManager gm = find<GameManager>();
		gm.addScore(200);
		gm.inSight();
		gm.dead();
		gm.scoreFlag();
		// The HUD joins its parts with " | " in this fixed order: score, sight, death, flag.
		Assert.Contains("[Score: 200 | You are in sight! | Dead: respawn in 3 | You have the flag]", run(null, "1"));
		Assert.DoesNotContain("Dead", run(null, "100"));
	}

	[Fact]
	public void startDoorFadesInPlaysAndLoadsMain()
	{
		Assert.Contains("fade alpha 0.9", run("Start", "1"));
		string seen = run(null, "60", "75 up");
		Assert.Contains("fade alpha 0.0", seen);
		Assert.Contains("sound start", seen);
		Assert.Contains("level Main", run(null, "75"));
		Assert.NotNull(find<NetworkManager>());
	}

	[Fact]
	public void exitDoorFadesToBlackAndQuits()
	{
		run("Start", "90 down");
		Assert.False(Application.quit);
		Assert.Contains("quit", run(null, "75"));
		Assert.True(Application.quit);
		Assert.True(Camera.main.audio.volume < 0.1f);
	}

	[Fact]
	public void lightIsOffWhileItsControllerIsEnabled()
	{
		run("Start", "1");
		Assert.False(find<Light>().enabled);
		find<DirectionalLightController>().enabled = false;
		Assert.True(find<Light>().enabled);
	}

	[Fact]
	public void remotePlayerJoinsFollowsShootsAndLeaves()
	{
		Other other = new Other();
		run("Main", "5");
		other.send(EventType.JOIN, 5, 5);
		run(null, "1");
		RemoteCharacterMotor remote = find<RemoteCharacterMotor>();
		// The red channel is 1 because `send` always puts color (1, 0, 0).
		Assert.Equal((LayerMask.NameToLayer("Remote"), "Remote", 1f), (remote.gameObject.layer, remote.tag, remote.getColor().r));
		// The local client answers the join with exactly one POSITION message.
		Assert.Single(other.all(EventType.POSITION));
		other.send(EventType.COORDINATE, 8, 5);
		other.send(EventType.SHOOT);
		other.send(EventType.GRENADE);
		string seen = run(null, "30");
		Assert.Equal(8, remote.transform.position.x, 1);
		Assert.Contains("made Shot(Clone)", seen);
		Assert.Contains("made GrenadeExplosion(Clone)", seen);
		other.sfs.Disconnect();
		run(null, "1");
		// A destroyed Unity object compares as false, so this checks that the remote was removed
		// after disconnect.
		Assert.False(remote);
	}

	[Fact]
	public void localShotKillsARemoteAndScores200()
	{
		Other other = new Other();
		run("Main", "5");
		other.send(EventType.JOIN, -5, 0);
		// The remote stands at (-5, 0) in the player's line of fire, so one shot kills it and adds
		// 200 points.
		Assert.Contains("Score: 200", run(null, "1 fire", "1"));
		Assert.False(find<RemoteCharacterMotor>().isAlive);
		Assert.Equal(other.id, other.all(EventType.HIT_OPPONENT).Single().GetUtfString("target"));
	}

	[Fact]
	public void flagHolderHitByARemoteDropsItForAllAndRespawns()
	{
		Other other = new Other();
		run("Main", "5");
		other.send(EventType.JOIN, -25, 25);
		// Walking down and right for 200 steps carries the player onto the flag, which sets the
		// room's flagOwner to the local id.
		string seen = run(null, "200 down right");
		NetworkManager nm = find<NetworkManager>();
		Assert.Contains("You have the flag", seen);
		Assert.Contains("made Ghost(Clone)", seen);
		Assert.Equal(nm.myId, owner(other.sfs.LastJoinedRoom));
		other.send(EventType.HIT_OPPONENT, target: nm.myId);
		seen = run(null, "2");
		Assert.False(player.isAlive);
		Assert.Contains("made Flare(Clone)", seen);
		// Once the holder is hit, flagOwner is cleared to the empty string for every client in the
		// room.
		Assert.Equal("", owner(other.sfs.LastJoinedRoom));
		// A dead player standing on the flag must not capture it; after respawn at |x| between 16
		// and 24 it can capture again.
		player.transform.position = find<FlagManager>().transform.position;
		run(null, "30");
		Assert.False(FlagManager.isCaptured);
		run(null, "60");
		Assert.True(player.isAlive);
		Assert.InRange(Mathf.Abs(player.transform.position.x), 16, 24);
		Assert.Single(other.all(EventType.RESPAWN));
		player.transform.position = find<FlagManager>().transform.position;
		run(null, "2");
		Assert.True(FlagManager.isCaptured);
	}

	[Fact]
	public void joinerGetsTheHolderWhoDropsTheFlagOnLeaving()
	{
		Other other = new Other();
		Room room = other.sfs.LastJoinedRoom;
		// The owner is set before the local scene loads, so the local player learns the holder on
		// joining.
		other.sfs.Send(new SetRoomVariablesRequest(new List<RoomVariable> { new SFSRoomVariable("flagOwner", other.id) }));
		run("Main", "5");
		other.send(EventType.POSITION, 5, 5);
		run(null, "50");
		Assert.Equal(find<RemoteCharacterMotor>().transform, find<FlagManager>().owner);
		// The radar's green channel is 0 while another player holds the flag.
		Assert.Equal(0f, player.radar.renderer.material.color.g);
		other.sfs.Disconnect();
		run(null, "1");
		Assert.False(FlagManager.isCaptured);
		Assert.Equal("", owner(room));
	}

	[Fact]
	public void preyFiresOnlyJustAfterARemoteShot()
	{
		CharacterModel.gamePlay = GamePlay.PRAY_FIRE_IF_OTHERS;
		Other other = new Other();
		run("Main", "5");
		other.send(EventType.JOIN, 25, -25);
		player.transform.position = find<FlagManager>().transform.position;
		run(null, "3");
		// Standing on the flag makes the player prey; in this mode prey cannot fire unless a
		// remote has just shot.
		Assert.DoesNotContain("sound shot", run(null, "1 fire", "1"));
		other.send(EventType.SHOOT);
		Assert.Contains("sound shot", run(null, "1 fire", "1"));
		// Thirty steps after the remote shot, the window to fire has closed again.
		Assert.DoesNotContain("sound shot", run(null, "30", "1 fire", "1"));
		player.die();
		// After `die()` and 100 steps, the shot sounds without any remote shot.
		Assert.Contains("sound shot", run(null, "100", "1 fire", "1"));
	}
}
