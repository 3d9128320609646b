using System.Collections.Generic;
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;

/// <summary>
/// SmartFox client side of the game. Start connects, logs in and joins the room; the local player's
/// events go to the room's other users as objects carrying an EventType, and theirs are played on
/// their avatars. The flag's owner and dropped position live in the room's variables.
/// </summary>
public class NetworkManager : MonoBehaviour {
	
	public string serverHost = "localhost";
	public int serverPort = 9933;
	public string roomName = "Arena";
	
	public Transform player;
	public GameManager GM;
	public FlagManager flag;
	public Transform remotePlayerPrefab;
	public float movementUpdateInterval = 0.1f;
	
	internal string myId;
	internal Dictionary<string, RemoteCharacterMotor> players = new Dictionary<string, RemoteCharacterMotor>();
	internal float lastRemoteFireTime = -10f;
	
	SmartFox sfs;
	
	void Start()
	{
		sfs = new SmartFox();
		sfs.AddEventListener(SFSEvent.CONNECTION, onConnection);
		sfs.AddEventListener(SFSEvent.LOGIN, onLogin);
		sfs.AddEventListener(SFSEvent.ROOM_JOIN, onRoomJoin);
		sfs.AddEventListener(SFSEvent.OBJECT_MESSAGE, onObjectMessage);
		sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, onRoomVariablesUpdate);
		sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, onUserExitRoom);
		sfs.Connect(serverHost, serverPort);
	}
	
	void Update()
	{
		sfs.ProcessEvents();
	}
	
	void onConnection(BaseEvent e)
	{
		if ((bool)e.Params["success"]) sfs.Send(new LoginRequest(""));
	}
	
	void onLogin(BaseEvent e)
	{
		sfs.Send(new JoinRoomRequest(roomName));
	}
	
	void onRoomJoin(BaseEvent e)
	{
		Room room = (Room)e.Params["room"];
		myId = sfs.MySelf.Id.ToString();
		player.GetComponent<CharacterMotor>().setGetColor();
		sendPlace(EventType.JOIN);
		
		string owner = flagOwner(room);
		if (owner != "")
			flag.initialFlagOwner(owner);
		else if (room.ContainsVariable("flagX"))
			flag.initialFlag(flagPosition(room));
	}
	
	void onObjectMessage(BaseEvent e)
	{
		string id = ((User)e.Params["sender"]).Id.ToString();
		ISFSObject m = (ISFSObject)e.Params["message"];
		EventType type = (EventType)m.GetInt("type");
		RemoteCharacterMotor remote;
		players.TryGetValue(id, out remote);
		// Only JOIN and POSITION make an avatar; other messages from an unknown user are dropped.
		if (!remote && type != EventType.JOIN && type != EventType.POSITION) return;
		
		switch (type)
		{
			case EventType.JOIN:
			case EventType.POSITION:
				if (!remote) remote = spawn(id, m.GetFloatArray("color"));
				remote.place(getVector(m, "pos"), m.GetFloat("yaw"));
				if (type == EventType.JOIN) sendPlace(EventType.POSITION);
				break;
			case EventType.COORDINATE:
				remote.moveTo(getVector(m, "pos"), m.GetFloat("yaw"));
				break;
			case EventType.JUMP:
				if (FlagManager.isCaptured && FlagManager.ownerId == id) GM.lastPreyJumpTime = Time.time;
				break;
			case EventType.SHOOT:
				remote.shoot(getVector(m, "pos"), getVector(m, "angles"), m.GetFloat("scale"));
				lastRemoteFireTime = Time.time;
				break;
			case EventType.HIT_OPPONENT:
				string target = m.GetUtfString("target");
				CharacterMotor motor = player.GetComponent<CharacterMotor>();
				if (target == myId && motor.isAlive) motor.die();
				else if (players.ContainsKey(target)) players[target].gotHit();
				break;
			case EventType.RESPAWN:
				remote.respawn();
				break;
			case EventType.GRENADE:
				remote.grenade(getVector(m, "pos"));
				break;
		}
	}
	
	RemoteCharacterMotor spawn(string id, float[] c)
	{
		Transform avatar = Instantiate(remotePlayerPrefab, Vector3.zero, Quaternion.identity) as Transform;
		avatar.gameObject.layer = LayerMask.NameToLayer("Remote");
		avatar.gameObject.tag = "Remote";
		RemoteCharacterMotor remote = avatar.GetComponent<RemoteCharacterMotor>();
		remote.userId = id;
		remote.setColor(new Color(c[0], c[1], c[2]));
		players[id] = remote;
		return remote;
	}
	
	void onUserExitRoom(BaseEvent e)
	{
		string id = ((User)e.Params["user"]).Id.ToString();
		if (!players.ContainsKey(id)) return;
		Destroy(players[id].gameObject);
		players.Remove(id);
		
		// A holder who leaves drops the flag where it is, so a later joiner is not handed them.
		if (FlagManager.isCaptured && FlagManager.ownerId == id)
		{
			flag.ownerLeft();
			setFlag("", flag.transform.position);
		}
	}
	
	void onRoomVariablesUpdate(BaseEvent e)
	{
		Room room = (Room)e.Params["room"];
		string owner = flagOwner(room);
		if (owner != "" && !FlagManager.isCaptured)
		{
			flag.capture(owner);
			if (owner == myId) player.GetComponent<CharacterMotor>().scoreFlag();
			else players[owner].scoreFlag();
		}
		else if (owner == "" && FlagManager.isCaptured)
		{
			// Another player dropped it.
			if (players.ContainsKey(FlagManager.ownerId)) players[FlagManager.ownerId].loseFlag();
			flag.remoteLose(flagPosition(room));
		}
	}
	
	string flagOwner(Room room)
	{
		RoomVariable owner = room.GetVariable("flagOwner");
		return owner == null ? "" : owner.GetStringValue();
	}
	
	Vector3 flagPosition(Room room)
	{
		return new Vector3((float)room.GetVariable("flagX").GetDoubleValue(), (float)room.GetVariable("flagY").GetDoubleValue(), (float)room.GetVariable("flagZ").GetDoubleValue());
	}
	
	void setFlag(string owner, Vector3 pos)
	{
		List<RoomVariable> vars = new List<RoomVariable>();
		vars.Add(new SFSRoomVariable("flagOwner", owner));
		vars.Add(new SFSRoomVariable("flagX", (double)pos.x));
		vars.Add(new SFSRoomVariable("flagY", (double)pos.y));
		vars.Add(new SFSRoomVariable("flagZ", (double)pos.z));
		sfs.Send(new SetRoomVariablesRequest(vars));
	}
	
	// Asks for the flag; capture() runs when the room's update comes back to every client.
	internal void sendFlagCapture()
	{
		if (flagOwner(sfs.LastJoinedRoom) == "") setFlag(myId, flag.transform.position);
	}
	
	internal void sendFlagLose(Vector3 pos)
	{
		setFlag("", pos);
	}
	
	SFSObject message(EventType type)
	{
		SFSObject m = new SFSObject();
		m.PutInt("type", (int)type);
		return m;
	}
	
	void putVector(SFSObject m, string key, Vector3 v)
	{
		m.PutFloatArray(key, new float[] {v.x, v.y, v.z});
	}
	
	Vector3 getVector(ISFSObject m, string key)
	{
		float[] v = m.GetFloatArray(key);
		return new Vector3(v[0], v[1], v[2]);
	}
	
	void send(SFSObject m)
	{
		sfs.Send(new ObjectMessageRequest(m));
	}
	
	// JOIN and its answer POSITION carry the player's place and color.
	void sendPlace(EventType type)
	{
		SFSObject m = message(type);
		putVector(m, "pos", player.position);
		m.PutFloat("yaw", player.rotation.eulerAngles.y);
		Color c = player.GetComponent<CharacterMotor>().getColor();
		m.PutFloatArray("color", new float[] {c.r, c.g, c.b});
		send(m);
	}
	
	internal void sendCoordinate(Vector3 pos, float yaw)
	{
		SFSObject m = message(EventType.COORDINATE);
		putVector(m, "pos", pos);
		m.PutFloat("yaw", yaw);
		send(m);
	}
	
	internal void sendJump()
	{
		send(message(EventType.JUMP));
	}
	
	internal void sendShoot(Vector3 pos, Vector3 angles, float scale)
	{
		SFSObject m = message(EventType.SHOOT);
		putVector(m, "pos", pos);
		putVector(m, "angles", angles);
		m.PutFloat("scale", scale);
		send(m);
	}
	
	internal void sendHit(string target)
	{
		SFSObject m = message(EventType.HIT_OPPONENT);
		m.PutUtfString("target", target);
		send(m);
	}
	
	internal void sendRespawn()
	{
		send(message(EventType.RESPAWN));
	}
	
	internal void sendGrenade(Vector3 pos)
	{
		SFSObject m = message(EventType.GRENADE);
		putVector(m, "pos", pos);
		send(m);
	}
}
