// Stand-in for the SmartFoxServer 2X client API (Sfs2X.dll) and for the server it talks to, which
// can't be had here: the client members that the game calls, over a plain in-process server with one
// zone, rooms by name and users numbered by the server. Each client's events wait in its queue until
// its ProcessEvents() hands them out, as the real client does in Unity. No game logic runs on it.
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;

namespace Sfs2X.Logging {
	public enum LogLevel { INFO }
}

namespace Sfs2X.Core {
	public delegate void EventListenerDelegate(BaseEvent evt);

	public class BaseEvent {
		public string Type;
		public Dictionary<string, object> Params;
	}

	public class SFSEvent : BaseEvent {
		public const string CONNECTION = "connection", LOGIN = "login", ROOM_JOIN = "roomJoin";
		public const string USER_ENTER_ROOM = "userEnterRoom", USER_EXIT_ROOM = "userExitRoom";
		public const string OBJECT_MESSAGE = "objectMessage", ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
	}
}

namespace Sfs2X.Entities {
	public class User {
		public int Id;
		internal SmartFox client;
	}

	public class Room {
		public List<User> UserList = new List<User>();
		internal Dictionary<string, RoomVariable> variables = new Dictionary<string, RoomVariable>();
		public RoomVariable GetVariable(string name) => variables.GetValueOrDefault(name);
		public bool ContainsVariable(string name) => variables.ContainsKey(name);
	}
}

namespace Sfs2X.Entities.Data {
	public interface ISFSObject {
		int GetInt(string key);
		float GetFloat(string key);
		string GetUtfString(string key);
		float[] GetFloatArray(string key);
	}

	public class SFSObject : ISFSObject {
		Dictionary<string, object> data = new Dictionary<string, object>();
		public void PutInt(string key, int value) => data[key] = value;
		public void PutFloat(string key, float value) => data[key] = value;
		public void PutUtfString(string key, string value) => data[key] = value;
		public void PutFloatArray(string key, float[] value) => data[key] = value.ToArray();
		public int GetInt(string key) => (int)data[key];
		public float GetFloat(string key) => (float)data[key];
		public string GetUtfString(string key) => (string)data[key];
		public float[] GetFloatArray(string key) => (float[])data[key];
	}
}

namespace Sfs2X.Entities.Variables {
	public interface RoomVariable {
		string Name { get; }
		string GetStringValue();
		double GetDoubleValue();
	}

	public class SFSRoomVariable : RoomVariable {
		object value;
		public string Name { get; }
		public SFSRoomVariable(string name, object value) { Name = name; this.value = value; }
		public string GetStringValue() => (string)value;
		public double GetDoubleValue() => (double)value;
	}
}

namespace Sfs2X.Requests {
	public interface IRequest {}

	public class LoginRequest : IRequest {
		public LoginRequest(string userName) {}
	}

	public class JoinRoomRequest : IRequest {
		internal string roomName;
		public JoinRoomRequest(string roomName) { this.roomName = roomName; }
	}

	/// <summary>Sends the object to the other users of the room.</summary>
	public class ObjectMessageRequest : IRequest {
		internal ISFSObject message;
		public ObjectMessageRequest(ISFSObject message) { this.message = message; }
	}

	/// <summary>Stores the variables in the room and tells every user of it, the sender included.</summary>
	public class SetRoomVariablesRequest : IRequest {
		internal List<RoomVariable> variables;
		public SetRoomVariablesRequest(List<RoomVariable> variables) { this.variables = variables; }
	}
}

namespace Sfs2X {
	public class SmartFox {
		static Dictionary<string, Room> rooms = new Dictionary<string, Room>();
		static int lastUserId;
		Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
		Queue<BaseEvent> events = new Queue<BaseEvent>();

		public User MySelf { get; private set; }
		public Room LastJoinedRoom { get; private set; }

		/// <summary>Empties the in-process server: no rooms, user numbers from 1.</summary>
		public static void resetServer() { rooms.Clear(); lastUserId = 0; }

		public void AddEventListener(string type, EventListenerDelegate listener) => listeners[type] = listeners.GetValueOrDefault(type) + listener;

		public void Connect(string host, int port)
		{
			queue(SFSEvent.CONNECTION, "success", true);
		}

		public void ProcessEvents()
		{
			for (int n = events.Count; n > 0; n--)
			{
				BaseEvent e = events.Dequeue();
				listeners.GetValueOrDefault(e.Type)?.Invoke(e);
			}
		}

		/// <summary>A room request before a room is joined is dropped, as the real client only warns.</summary>
		public void Send(IRequest request)
		{
			if (LastJoinedRoom == null && (request is ObjectMessageRequest || request is SetRoomVariablesRequest)) return;
			switch (request)
			{
				case LoginRequest r:
					MySelf = new User { Id = ++lastUserId, client = this };
					queue(SFSEvent.LOGIN, "user", MySelf);
					break;
				case JoinRoomRequest r:
					if (!rooms.TryGetValue(r.roomName, out Room room)) rooms[r.roomName] = room = new Room();
					room.UserList.Add(MySelf);
					LastJoinedRoom = room;
					queue(SFSEvent.ROOM_JOIN, "room", room);
					foreach (User u in others()) u.client.queue(SFSEvent.USER_ENTER_ROOM, "user", MySelf, "room", room);
					break;
				case ObjectMessageRequest r:
					foreach (User u in others()) u.client.queue(SFSEvent.OBJECT_MESSAGE, "sender", MySelf, "message", r.message);
					break;
				case SetRoomVariablesRequest r:
					r.variables.ForEach(v => LastJoinedRoom.variables[v.Name] = v);
					List<string> changed = r.variables.Select(v => v.Name).ToList();
					foreach (User u in LastJoinedRoom.UserList) u.client.queue(SFSEvent.ROOM_VARIABLES_UPDATE, "room", LastJoinedRoom, "changedVars", changed);
					break;
			}
		}

		/// <summary>Leaves the room; its other users get USER_EXIT_ROOM.</summary>
		public void Disconnect()
		{
			if (LastJoinedRoom == null) return;
			LastJoinedRoom.UserList.Remove(MySelf);
			foreach (User u in LastJoinedRoom.UserList) u.client.queue(SFSEvent.USER_EXIT_ROOM, "user", MySelf, "room", LastJoinedRoom);
			LastJoinedRoom = null;
		}

		IEnumerable<User> others() => LastJoinedRoom.UserList.Where(u => u != MySelf).ToList();

		void queue(string type, params object[] pairs)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			for (int i = 0; i < pairs.Length; i += 2) parameters[(string)pairs[i]] = pairs[i + 1];
			events.Enqueue(new SFSEvent { Type = type, Params = parameters });
		}
	}
}
