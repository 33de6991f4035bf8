// Stand-in for the networking plugin (the PhotonNetwork API): PhotonNetwork, here one process with one
// local client and no network traffic. Connecting, the lobby, creating, joining and leaving rooms
// succeed or fail locally; the rooms this process made (and those of the other players a test
// brings in through PhotonStandIn) are the room list; the master client of a room is the player
// longest in it. As in the real plugin, the callbacks (OnJoinedRoom...) reach every
// MonoBehaviour that has them from the networking plugin's own update: at the start of the next frame, never
// inside the call that caused them. Each frame in a room the views this client owns get
// OnPhotonSerializeView with a writing stream.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public static class PhotonNetwork
{
	// View ids are owner * MaxViewIds + n (n from 1 to MaxViewIds - 1); the scene is owner 0.
	internal const int MaxViewIds = 1000;
	const int LocalPlayerId = 1;

	// Photon's error codes, passed to the failure callbacks as { code, message }.
	const short GameFull = 32765;
	const short GameClosed = 32764;
	const short GameDoesNotExist = 32758;

	enum RoomRequest { Join, JoinOrCreate }

	// The online connection state; offline mode keeps it as it was and derives its own.
	static PeerState s_state;
	static bool s_offline;
	static Room s_room;
	static PhotonPlayer s_player;
	static int s_nextPlayerId;
	static string s_gameVersion;
	static bool s_autoJoinLobby;
	static readonly List<Room> s_rooms = new List<Room>();
	static readonly List<System.Action> s_queue = new List<System.Action>();
	static readonly Dictionary<int, PhotonView> s_views = new Dictionary<int, PhotonView>();
	static readonly Dictionary<int, int> s_lastSubId = new Dictionary<int, int>();
	static readonly List<GameObject> s_roomObjects = new List<GameObject>();
	static readonly Dictionary<System.Type, List<MethodInfo>> s_rpcMethods = new Dictionary<System.Type, List<MethodInfo>>();

	static PhotonNetwork()
	{
		ResetState();
		Engine.ResetHooks.Add(ResetState);
		Engine.FrameStartHooks.Add(Pump);
	}

	static void ResetState()
	{
		s_state = PeerState.PeerCreated;
		s_offline = false;
		s_room = null;
		s_player = new PhotonPlayer(true, LocalPlayerId, "");
		s_nextPlayerId = LocalPlayerId + 1;
		s_gameVersion = null;
		s_autoJoinLobby = true;
		s_rooms.Clear();
		s_queue.Clear();
		s_views.Clear();
		s_lastSubId.Clear();
		s_roomObjects.Clear();
		s_rpcMethods.Clear();
		Friends = null;
	}

	// ---- state ----

	static bool OnlineConnecting { get { return s_state != PeerState.PeerCreated && s_state != PeerState.Disconnected; } }

	public static bool connected
	{
		get
		{
			if (s_offline) return true;
			switch (s_state)
			{
				case PeerState.Authenticated:
				case PeerState.ConnectedToMaster:
				case PeerState.JoinedLobby:
				case PeerState.Joining:
				case PeerState.Joined:
				case PeerState.Leaving:
					return true;
				default:
					return false;
			}
		}
	}

	public static PeerState connectionStateDetailed
	{
		get
		{
			if (s_offline) return s_room != null ? PeerState.Joined : PeerState.ConnectedToMaster;
			return s_state;
		}
	}

	// Offline mode is a local room without a server: turning it on reaches the master at once
	// (OnConnectedToMaster follows), and the room calls enter their room at once.
	public static bool offlineMode
	{
		get { return s_offline; }
		set
		{
			if (value == s_offline) return;
			if (value)
			{
				if (OnlineConnecting)
				{
					Debug.LogError("Can't start offline mode while connected (state: " + s_state + "). Disconnect first.");
					return;
				}
				s_offline = true;
				Enqueue(() => { if (s_offline) Engine.SendToAll("OnConnectedToMaster"); });
			}
			else
			{
				CloseRoom();
				s_offline = false;
			}
		}
	}

	// The master client of a room is the player who has been in it longest.
	public static bool isMasterClient { get { return s_offline || (s_room != null && s_room.m_players[0] == s_player); } }

	internal static bool IsMasterClientId(int id)
	{
		if (s_offline) return id == LocalPlayerId;
		return s_room != null && s_room.m_players[0].ID == id;
	}

	public static PhotonPlayer player { get { return s_player; } }

	public static string playerName
	{
		get { return s_player.name; }
		set { s_player.name = value; }
	}

	public static PhotonPlayer[] playerList { get { return s_room != null ? s_room.m_players.ToArray() : new PhotonPlayer[0]; } }

	public static PhotonPlayer[] otherPlayers
	{
		get
		{
			var others = new List<PhotonPlayer>();
			if (s_room != null)
				foreach (PhotonPlayer p in s_room.m_players)
					if (!p.isLocal) others.Add(p);
			return others.ToArray();
		}
	}

	public static Room room { get { return s_room; } }

	// Players on the server: those in the rooms this process made, and the local one on the
	// master server when it is in no room.
	public static int countOfPlayers
	{
		get
		{
			if (s_offline || !connected) return 0;
			int count = s_room == null ? 1 : 0;
			foreach (Room r in s_rooms) count += r.playerCount;
			return count;
		}
	}

	public static string gameVersion
	{
		get { return s_gameVersion; }
		set { s_gameVersion = value; }
	}

	public static bool autoJoinLobby
	{
		get { return s_autoJoinLobby; }
		set { s_autoJoinLobby = value; }
	}

	public static ServerConnection Server { get { return s_room != null && !s_offline ? ServerConnection.GameServer : ServerConnection.MasterServer; } }

	public static string ServerAddress
	{
		get
		{
			if (s_offline) return "<offline mode>";
			if (!connected) return "<not connected>";
			return s_room != null ? "local game server (in process)" : "local master server (in process)";
		}
	}

	// The round trip in milliseconds: nothing leaves the process.
	public static int GetPing() { return 0; }

	// The answer of the last friend lookup; none has been made.
	public static List<FriendInfo> Friends { get; private set; }

	// The visible rooms this process made on the (local) server, while connected to it.
	public static RoomInfo[] GetRoomList()
	{
		var list = new List<RoomInfo>();
		if (s_offline || !connected) return list.ToArray();
		foreach (Room r in s_rooms)
			if (r.visible) list.Add(r.Snapshot());
		return list.ToArray();
	}

	// ---- connection ----

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (s_offline)
		{
			Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
			offlineMode = false;
		}
		if (OnlineConnecting)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while disconnected. Current state: " + s_state);
			return false;
		}
		s_gameVersion = gameVersion;
		s_state = PeerState.ConnectingToMasterserver;
		Enqueue(ReachMaster);
		return true;
	}

	static void ReachMaster()
	{
		if (s_state != PeerState.ConnectingToMasterserver) return;
		if (s_autoJoinLobby)
		{
			s_state = PeerState.Authenticated;
			Enqueue(EnterLobby);
		}
		else
		{
			s_state = PeerState.ConnectedToMaster;
			Engine.SendToAll("OnConnectedToMaster");
		}
	}

	static void EnterLobby()
	{
		if (s_state != PeerState.Authenticated) return;
		s_state = PeerState.JoinedLobby;
		Engine.SendToAll("OnJoinedLobby");
		Engine.SendToAll("OnReceivedRoomListUpdate");
	}

	public static bool JoinLobby()
	{
		if (s_offline || s_state != PeerState.ConnectedToMaster)
		{
			Debug.LogWarning("JoinLobby() failed. The client must be connected to the master server and in no lobby or room. State: " + connectionStateDetailed);
			return false;
		}
		s_state = PeerState.Authenticated;
		Enqueue(EnterLobby);
		return true;
	}

	public static void Disconnect()
	{
		if (s_offline)
		{
			CloseRoom();
			s_offline = false;
			s_state = PeerState.Disconnected;
			Enqueue(() => Engine.SendToAll("OnDisconnectedFromPhoton"));
			return;
		}
		if (!OnlineConnecting || s_state == PeerState.Disconnecting) return;
		s_state = PeerState.Disconnecting;
		Enqueue(() =>
		{
			if (s_state != PeerState.Disconnecting) return;
			CloseRoom();
			s_state = PeerState.Disconnected;
			Engine.SendToAll("OnDisconnectedFromPhoton");
		});
	}

	// ---- rooms ----

	public static bool JoinRoom(string roomName) { return RequestRoom(RoomRequest.Join, roomName, null); }
	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return RequestRoom(RoomRequest.JoinOrCreate, roomName, roomOptions); }

	static bool RequestRoom(RoomRequest request, string roomName, RoomOptions options)
	{
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.LogError(request + "Room failed. A roomname is required.");
			return false;
		}
		if (s_offline)
		{
			if (s_room != null)
			{
				Debug.LogError(request + "Room failed. The client is in room '" + s_room.name + "' already.");
				return false;
			}
			EnterRoom(new Room(roomName, options));
			Enqueue(() =>
			{
				Engine.SendToAll("OnCreatedRoom");
				Engine.SendToAll("OnJoinedRoom");
			});
			return true;
		}
		if (s_state != PeerState.ConnectedToMaster && s_state != PeerState.JoinedLobby)
		{
			Debug.LogError(request + "Room failed. The client is not on the master server or not ready yet (state: " + s_state + "). Wait for OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}
		PeerState before = s_state;
		s_state = PeerState.Joining;
		Enqueue(() => AnswerRoomRequest(request, roomName, options, before));
		return true;
	}

	// The server's answer to a room request, one frame after it.
	static void AnswerRoomRequest(RoomRequest request, string roomName, RoomOptions options, PeerState before)
	{
		if (s_state != PeerState.Joining) return;
		Room found = s_rooms.Find(r => r.name == roomName);
		if (request == RoomRequest.Join && found == null)
		{
			Fail(before, "OnPhotonJoinRoomFailed", GameDoesNotExist, "Game does not exist");
			return;
		}
		if (found != null && !found.open)
		{
			Fail(before, "OnPhotonJoinRoomFailed", GameClosed, "Game closed");
			return;
		}
		if (found != null && found.IsFull)
		{
			Fail(before, "OnPhotonJoinRoomFailed", GameFull, "Game full");
			return;
		}
		bool created = found == null;
		if (created)
		{
			found = new Room(roomName, options);
			s_rooms.Add(found);
		}
		EnterRoom(found);
		s_state = PeerState.Joined;
		if (created) Engine.SendToAll("OnCreatedRoom");
		Engine.SendToAll("OnJoinedRoom");
	}

	static void Fail(PeerState before, string callback, short code, string message)
	{
		s_state = before;
		Engine.SendToAll(callback, (object)new object[] { code, message });
	}

	static void EnterRoom(Room r)
	{
		r.m_players.Add(s_player);
		s_room = r;
	}

	// Leaves the current room: the local player leaves it and the objects that
	// PhotonNetwork.Instantiate made in it are destroyed.
	static void CloseRoom()
	{
		if (s_room == null) return;
		s_room.m_players.Remove(s_player);
		s_room = null;
		foreach (GameObject go in s_roomObjects)
			if (go != null) Object.Destroy(go);
		s_roomObjects.Clear();
	}

	public static bool LeaveRoom()
	{
		if (s_room == null)
		{
			Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + connectionStateDetailed);
			return false;
		}
		if (s_offline)
		{
			CloseRoom();
			Enqueue(() => Engine.SendToAll("OnLeftRoom"));
			return true;
		}
		if (s_state != PeerState.Joined)
		{
			Debug.LogWarning("LeaveRoom() failed. State: " + s_state);
			return false;
		}
		s_state = PeerState.Leaving;
		Enqueue(() =>
		{
			if (s_state != PeerState.Leaving) return;
			CloseRoom();
			// Back to the master server, and into the lobby again when autoJoinLobby is on.
			s_state = PeerState.ConnectingToMasterserver;
			Engine.SendToAll("OnLeftRoom");
			Enqueue(ReachMaster);
		});
		return true;
	}

	internal static PhotonPlayer FindPlayer(int id)
	{
		if (id == s_player.ID) return s_player;
		if (s_room != null)
			foreach (PhotonPlayer p in s_room.m_players)
				if (p.ID == id) return p;
		return null;
	}

	// ---- views ----

	// The owner's view, or a view whose owner is in no room with us when this client is master.
	internal static bool IsMine(PhotonView view)
	{
		if (view.ownerId == s_player.ID) return true;
		bool ownerActive = false;
		if (s_room != null && view.ownerId != 0)
			foreach (PhotonPlayer p in s_room.m_players)
				if (p.ID == view.ownerId) ownerActive = true;
		return !ownerActive && isMasterClient;
	}

	internal static void RegisterView(PhotonView view)
	{
		int id = view.m_viewID;
		if (id == 0 || view.gameObject == null || view.gameObject.m_isAsset || view.m_destroyed) return;
		PhotonView listed;
		if (s_views.TryGetValue(id, out listed) && listed != null && !ReferenceEquals(listed, view))
			Debug.LogError("PhotonView ID duplicate found: " + id + ". New: " + view.gameObject.name + " old: " + listed.gameObject.name + ". The new one replaces the old in the lookup.");
		s_views[id] = view;
	}

	internal static void UnregisterView(PhotonView view)
	{
		PhotonView listed;
		if (s_views.TryGetValue(view.m_viewID, out listed) && ReferenceEquals(listed, view)) s_views.Remove(view.m_viewID);
	}

	internal static PhotonView FindView(int viewID)
	{
		PhotonView view;
		if (!s_views.TryGetValue(viewID, out view)) return null;
		if (view != null) return view;
		s_views.Remove(viewID);
		return null;
	}

	// A view placed in a scene gets the next free scene view id when it first needs one, as the
	// editor gives one to each view in a scene.
	internal static void EnsureSceneViewId(PhotonView view)
	{
		if (view.m_viewID != 0 || view.m_destroyed || view.gameObject == null || view.gameObject.m_isAsset) return;
		int id = AllocateViewId(0, null);
		if (id == 0) return;
		view.m_viewID = id;
		view.ownerId = 0;
		RegisterView(view);
	}

	static int AllocateViewId(int owner, ICollection<int> reserved)
	{
		int last;
		s_lastSubId.TryGetValue(owner, out last);
		for (int i = 1; i < MaxViewIds; i++)
		{
			int sub = (last + i - 1) % (MaxViewIds - 1) + 1;
			int id = owner * MaxViewIds + sub;
			if (FindView(id) != null || (reserved != null && reserved.Contains(id))) continue;
			s_lastSubId[owner] = sub;
			return id;
		}
		Debug.LogError("AllocateViewID() failed: all " + (MaxViewIds - 1) + " view ids of " + (owner == 0 ? "the scene" : "player " + owner) + " are in use.");
		return 0;
	}

	// ---- instantiation ----

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		return NetworkInstantiate(prefabName, position, rotation, group, false, s_player);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		return NetworkInstantiate(prefabName, position, rotation, group, false, s_player);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		return NetworkInstantiate(prefabName, position, rotation, group, true, s_player);
	}

	// creator: the client that asked for the object (this one, or another player in the room).
	static GameObject NetworkInstantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, bool sceneObject, PhotonPlayer creator)
	{
		string call = sceneObject ? "InstantiateSceneObject" : "Instantiate";
		if (!connected || s_room == null)
		{
			Debug.LogError("Failed to " + call + " prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
			return null;
		}
		if (sceneObject && !IsMasterClientId(creator.ID))
		{
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room.");
			return null;
		}
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to " + call + " prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
			return null;
		}
		PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
		if (views.Length == 0)
		{
			Debug.LogError("Failed to " + call + " prefab: " + prefabName + ". It has no PhotonView component.");
			return null;
		}
		int owner = sceneObject ? 0 : creator.ID;
		var ids = new List<int>();
		foreach (PhotonView v in views)
		{
			int id = AllocateViewId(owner, ids);
			if (id == 0) return null;
			ids.Add(id);
		}

		// The ids and owner go on the prefab's views for the copy, so that the copy's Awake
		// sees them, and come off again after.
		for (int i = 0; i < views.Length; i++)
		{
			views[i].m_viewID = ids[i];
			views[i].ownerId = owner;
			views[i].group = group;
			views[i].m_instantiationId = ids[0];
		}
		GameObject go;
		try
		{
			go = Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			foreach (PhotonView v in views)
			{
				v.m_viewID = 0;
				v.ownerId = 0;
				v.group = 0;
				v.m_instantiationId = 0;
			}
		}
		foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true)) RegisterView(v);
		s_roomObjects.Add(go);
		var info = new PhotonMessageInfo(creator, Time.unscaledTime, go.GetComponent<PhotonView>());
		Engine.SendMessage(go, "OnPhotonInstantiate", info, SendMessageOptions.DontRequireReceiver);
		return go;
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView == null)
		{
			Debug.LogError("Destroy(targetPhotonView) failed, because the view is null.");
			return;
		}
		Destroy(targetView.gameObject);
	}

	// Destroys an object that PhotonNetwork.Instantiate made; in a room only its owner (or the
	// master client for scene objects) may.
	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null)
		{
			Debug.LogError("Failed to network-destroy a GameObject because it's null.");
			return;
		}
		PhotonView[] views = targetGo.GetComponentsInChildren<PhotonView>(true);
		if (views.Length == 0)
		{
			Debug.LogError("Failed to network-destroy GameObject " + targetGo.name + " because it has no PhotonView.");
			return;
		}
		if (s_room != null)
		{
			if (!views[0].isMine)
			{
				Debug.LogError("Failed to network-destroy GameObject " + targetGo.name + ". Client is neither owner nor master client of view " + views[0].viewID + ".");
				return;
			}
			if (views[0].m_instantiationId == 0)
			{
				Debug.LogError("Failed to network-destroy GameObject " + targetGo.name + " because PhotonNetwork did not instantiate it (view " + views[0].viewID + "). Not destroyed.");
				return;
			}
		}
		s_roomObjects.Remove(targetGo);
		Object.Destroy(targetGo);
	}

	// ---- RPCs ----

	static bool CanSendRpc(string methodName)
	{
		if (!connected)
		{
			Debug.LogError("Cannot send RPC \"" + methodName + "\" when not connected. Either connect to Photon OR use offline mode!");
			return false;
		}
		if (s_room == null)
		{
			Debug.LogWarning("RPCs can only be sent in rooms. \"" + methodName + "\" was not sent.");
			return false;
		}
		return true;
	}

	internal static void SendRpc(PhotonView view, string methodName, PhotonTargets target, object[] args)
	{
		if (!CanSendRpc(methodName)) return;
		bool reachesMe;
		switch (target)
		{
			case PhotonTargets.All:
			case PhotonTargets.AllBuffered:
			case PhotonTargets.AllViaServer:
			case PhotonTargets.AllBufferedViaServer:
				reachesMe = true;
				break;
			case PhotonTargets.MasterClient:
				reachesMe = isMasterClient;
				break;
			default:
				reachesMe = false;
				break;
		}
		if (reachesMe) ExecuteRpc(view, methodName, args ?? new object[0], s_player);
	}

	internal static void SendRpc(PhotonView view, string methodName, PhotonPlayer targetPlayer, object[] args)
	{
		if (!CanSendRpc(methodName)) return;
		if (targetPlayer == null)
		{
			Debug.LogError("RPC \"" + methodName + "\" was not sent: the target player is null.");
			return;
		}
		if (targetPlayer.ID == s_player.ID) ExecuteRpc(view, methodName, args ?? new object[0], s_player);
	}

	// Calls every [PunRPC] method of that name on the view's GameObject whose parameters take the
	// arguments (with a trailing PhotonMessageInfo parameter given the sender); logs an error when
	// none does.
	static void ExecuteRpc(PhotonView view, string methodName, object[] args, PhotonPlayer sender)
	{
		int named = 0, called = 0;
		foreach (MonoBehaviour b in view.GetComponents<MonoBehaviour>())
		{
			if (b == null) continue;
			foreach (MethodInfo m in RpcMethods(b.GetType()))
			{
				if (m.Name != methodName) continue;
				named++;
				object[] callArgs = MatchArguments(m.GetParameters(), args, view, sender);
				if (callArgs == null) continue;
				called++;
				object result;
				try
				{
					result = m.Invoke(b, callArgs);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
					throw;
				}
				var routine = result as IEnumerator;
				if (routine != null) b.StartCoroutine(routine);
			}
		}
		if (called > 0) return;
		var types = new List<string>();
		foreach (object a in args) types.Add(a == null ? "null" : a.GetType().Name);
		string argList = string.Join(", ", types);
		if (named == 0)
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute! Args: " + argList);
		else
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + argList);
	}

	static object[] MatchArguments(ParameterInfo[] ps, object[] args, PhotonView view, PhotonPlayer sender)
	{
		int count = args.Length;
		bool withInfo = ps.Length == count + 1 && ps[count].ParameterType == typeof(PhotonMessageInfo);
		if (ps.Length != count && !withInfo) return null;
		var callArgs = new object[ps.Length];
		for (int i = 0; i < count; i++)
		{
			System.Type p = ps[i].ParameterType;
			object a = args[i];
			if (a == null)
			{
				if (p.IsValueType && System.Nullable.GetUnderlyingType(p) == null) return null;
			}
			else if (!p.IsInstanceOfType(a))
			{
				if (p.IsEnum && System.Enum.GetUnderlyingType(p) == a.GetType()) a = System.Enum.ToObject(p, a);
				else if (a.GetType().IsEnum && System.Enum.GetUnderlyingType(a.GetType()) == p) a = System.Convert.ChangeType(a, p);
				else return null;
			}
			callArgs[i] = a;
		}
		if (withInfo) callArgs[count] = new PhotonMessageInfo(sender, Time.unscaledTime, view);
		return callArgs;
	}

	// The [PunRPC] methods of a type and its bases, any access; an override counts once.
	static List<MethodInfo> RpcMethods(System.Type type)
	{
		List<MethodInfo> list;
		if (s_rpcMethods.TryGetValue(type, out list)) return list;
		list = new List<MethodInfo>();
		var seen = new HashSet<string>();
		for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!m.IsDefined(typeof(PunRPC), true)) continue;
				var key = new System.Text.StringBuilder(m.Name);
				foreach (ParameterInfo p in m.GetParameters()) key.Append(',').Append(p.ParameterType.FullName);
				if (seen.Add(key.ToString())) list.Add(m);
			}
		}
		s_rpcMethods[type] = list;
		return list;
	}

	// ---- the other clients (PhotonStandIn) ----

	// Another client joins the named room, which it makes (with at most maxPlayers, 0: no limit)
	// when no one has; this client hears of it in the room (OnPhotonPlayerConnected) or in the
	// lobby (OnReceivedRoomListUpdate).
	internal static PhotonPlayer RemoteJoin(string playerName, string roomName, int maxPlayers)
	{
		Room r = s_rooms.Find(x => x.name == roomName);
		if (r == null)
		{
			r = new Room(roomName, new RoomOptions { maxPlayers = (byte)maxPlayers });
			s_rooms.Add(r);
		}
		else if (r.IsFull || !r.open)
		{
			Debug.LogError("Player " + playerName + " could not join room " + roomName + ": it is " + (r.IsFull ? "full" : "closed") + ".");
			return null;
		}
		var remote = new PhotonPlayer(false, s_nextPlayerId++, playerName);
		r.m_players.Add(remote);
		if (r == s_room) Engine.SendToAll("OnPhotonPlayerConnected", remote);
		else if (s_state == PeerState.JoinedLobby) Engine.SendToAll("OnReceivedRoomListUpdate");
		return remote;
	}

	// Another client leaves its room: the objects it made there go, and this client hears of it
	// in the room (OnPhotonPlayerDisconnected, and OnMasterClientSwitched when it was the master)
	// or in the lobby.
	internal static void RemoteLeave(PhotonPlayer remote)
	{
		Room r = s_rooms.Find(x => x.m_players.Contains(remote));
		if (remote == null || remote.isLocal || r == null) return;
		bool wasMaster = r.m_players[0] == remote;
		r.m_players.Remove(remote);
		if (r != s_room)
		{
			if (s_state == PeerState.JoinedLobby) Engine.SendToAll("OnReceivedRoomListUpdate");
			return;
		}
		foreach (GameObject go in s_roomObjects.ToArray())
		{
			PhotonView view = go == null ? null : go.GetComponent<PhotonView>();
			if (view != null && view.ownerId == remote.ID)
			{
				s_roomObjects.Remove(go);
				Object.Destroy(go);
			}
		}
		Engine.SendToAll("OnPhotonPlayerDisconnected", remote);
		if (wasMaster) Engine.SendToAll("OnMasterClientSwitched", r.m_players[0]);
	}

	// PhotonNetwork.Instantiate as another player in this client's room called it.
	internal static GameObject RemoteInstantiate(PhotonPlayer remote, string prefabName, Vector3 position, Quaternion rotation)
	{
		if (s_room == null || !s_room.m_players.Contains(remote))
		{
			Debug.LogError("Player " + (remote == null ? "null" : remote.name) + " is not in this client's room.");
			return null;
		}
		return NetworkInstantiate(prefabName, position, rotation, 0, false, remote);
	}

	// An RPC that another player in this client's room sent through this view.
	internal static void RemoteRpc(PhotonPlayer remote, PhotonView view, string methodName, object[] args)
	{
		if (s_room == null || !s_room.m_players.Contains(remote))
		{
			Debug.LogError("RPC \"" + methodName + "\" not delivered: player " + (remote == null ? "null" : remote.name) + " is not in this client's room.");
			return;
		}
		ExecuteRpc(view, methodName, args ?? new object[0], remote);
	}

	// The values that the owner of a view wrote in its OnPhotonSerializeView, read by this client's
	// copy: each MonoBehaviour of the view's GameObject reads from the one stream in turn.
	internal static void RemoteSerialize(PhotonView view, object[] values)
	{
		PhotonPlayer owner = view.isSceneView ? null : FindPlayer(view.ownerId);
		if (view.isMine || owner == null)
		{
			Debug.LogError("View " + view.viewID + " is not owned by another player in this room; its state is not read.");
			return;
		}
		var stream = new PhotonStream(false, values);
		var info = new PhotonMessageInfo(owner, Time.unscaledTime, view);
		foreach (MonoBehaviour b in view.GetComponents<MonoBehaviour>())
		{
			if (b == null || !b.m_awoken) continue;
			Engine.CallMessage(b, "OnPhotonSerializeView", stream, info);
		}
	}

	// ---- the pump ----

	static void Enqueue(System.Action action) { s_queue.Add(action); }

	// Runs at the start of each frame: delivers what the calls of the frame before queued, then
	// lets the views this client owns write their state.
	static void Pump()
	{
		if (s_queue.Count > 0)
		{
			System.Action[] due = s_queue.ToArray();
			s_queue.Clear();
			foreach (System.Action action in due) action();
		}
		if (s_room != null || s_offline) SerializeViews();
	}

	static void SerializeViews()
	{
		var ids = new List<int>(s_views.Keys);
		ids.Sort();
		var done = new HashSet<GameObject>();
		foreach (int id in ids)
		{
			PhotonView view = FindView(id);
			if (view == null || !view.gameObject.activeInHierarchy || !view.isMine) continue;
			if (!done.Add(view.gameObject)) continue;
			var stream = new PhotonStream(true, null);
			var info = new PhotonMessageInfo(s_player, Time.unscaledTime, view);
			foreach (MonoBehaviour b in view.GetComponents<MonoBehaviour>())
			{
				if (b == null || !b.m_live) continue;
				Engine.CallMessage(b, "OnPhotonSerializeView", stream, info);
			}
		}
	}
}
