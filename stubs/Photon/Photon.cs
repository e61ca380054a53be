// Stand-in for Photon PUN 2, Realtime, Chat and ExitGames (Photon.Pun, Photon.Realtime, Photon.Chat,
// ExitGames.Client.Photon): the Photon cloud is a game server and is not rebuilt. Here one process plays the server:
// connecting succeeds at once, there is one lobby per name, rooms are created and joined with their options and
// custom properties, players keep custom properties, and the MonoBehaviourPunCallbacks messages that src/ overrides
// are raised on the next frame when these change (a change set in a room reaches the local copy then too, in the order
// sent, as it comes back from the server). RPCs call the [PunRPC] methods of the views in this process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// All state sits in the static PhotonNetwork: rooms by name, the local player and the enabled
    /// callback targets. Each operation changes that state at once and posts its callbacks through
    /// Raise, so callers see the results a frame later. Room and player property changes run
    /// through Merge only when the posted change runs. Reset empties all of it for a fresh start.
    /// </summary>
    public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1, WebSocket = 4, WebSocketSecure = 5 }
    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

    /// <summary>Photon's Hashtable: a dictionary whose indexer gives null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }
        public new object this[object key]
        {
            get => TryGetValue(key, out var v) ? v : null;
            set => base[key] = value;
        }
        /// <summary>Enumerates the entries as DictionaryEntry, as Photon's Hashtable does.</summary>
        public new IEnumerator<System.Collections.DictionaryEntry> GetEnumerator() { foreach (var kv in (Dictionary<object, object>)this) yield return new System.Collections.DictionaryEntry(kv.Key, kv.Value); }
        public object Clone() { var h = new Hashtable(); foreach (var kv in (Dictionary<object, object>)this) h[kv.Key] = kv.Value; return h; }
        public string ToStringFull() => "{" + string.Join(", ", ((Dictionary<object, object>)this).Select(kv => "(" + kv.Key.GetType().Name + ")" + kv.Key + "=(" + kv.Value?.GetType().Name + ")" + kv.Value)) + "}";
        public override string ToString() => "{" + string.Join(", ", ((Dictionary<object, object>)this).Select(kv => kv.Key + "=" + kv.Value)) + "}";
    }
}

namespace Photon.Realtime
{
    using ExitGames.Client.Photon;

    public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }
    public enum ServerConnection { MasterServer, GameServer, NameServer }
    public enum DisconnectCause { None, ExceptionOnConnect, Exception, ServerTimeout, ClientTimeout, DisconnectByServerLogic, DisconnectByServerReasonUnknown, InvalidAuthentication, MaxCcuReached, InvalidRegion, OperationNotAllowedInCurrentState, CustomAuthenticationFailed, DisconnectByClientLogic }

    public static class ErrorCode
    {
        public const short GameFull = 32765;
        public const short GameClosed = 32764;
        public const short GameIdAlreadyExists = 32766;
        public const short GameDoesNotExist = 32758;
    }

    public class TypedLobby
    {
        public string Name;
        public LobbyType Type;
        public static readonly TypedLobby Default = new TypedLobby();
        public TypedLobby() { Name = ""; }
        public TypedLobby(string name, LobbyType type) { Name = name ?? ""; Type = type; }
        public override string ToString() => "lobby '" + Name + "'[" + Type + "]";
    }

    public class AppSettings
    {
        public string AppIdRealtime, AppIdChat, AppIdVoice, AppVersion, FixedRegion, Server;
        public bool UseNameServer = true;
        public int Port;
        public ConnectionProtocol Protocol = ConnectionProtocol.Udp;
        public DebugLevel NetworkLogging = DebugLevel.ERROR;
        public bool IsBestRegion => string.IsNullOrEmpty(FixedRegion);
        public bool IsDefaultNameServer => UseNameServer && string.IsNullOrEmpty(Server);
    }

    public class RoomOptions
    {
        public bool IsVisible = true;
        public bool IsOpen = true;
        public byte MaxPlayers;
        public bool PublishUserId;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby = new string[0];
    }

    public class Player
    {
        public int ActorNumber { get; internal set; }
        public string UserId { get; internal set; }
        public string NickName { get; set; } = "";
        public bool IsLocal { get; internal set; }
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();
        internal Room room;
        public bool IsMasterClient => room != null && room.MasterClientId == ActorNumber;

        /// <summary>Out of a room, merges the properties at once (a null value removes the key); in a room, sends them:
        /// they are merged when the change comes back, and every callback target is told then, in the order sent.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, object webFlags = null)
        {
            if (propertiesToSet == null) return false;
            // Expected values are compared here against the local copy when sending, not on the
            // server when the change arrives, as in PUN.
            if (expectedValues != null && expectedValues.Any(kv => !Equals(CustomProperties[kv.Key], kv.Value))) return false;
            if (room == null) { Pun.PhotonNetwork.Merge(CustomProperties, propertiesToSet); return true; }
            var into = CustomProperties;
            var changed = (Hashtable)propertiesToSet.Clone();
            Pun.PhotonNetwork.Raise(t => t.OnPlayerPropertiesUpdate(this, changed), room, () => Pun.PhotonNetwork.Merge(into, changed));
            return true;
        }
        public override string ToString() => "#" + ActorNumber + " '" + NickName + "'";
    }

    public class RoomInfo
    {
        public string Name { get; internal set; }
        public bool RemovedFromList { get; internal set; }
        public virtual int PlayerCount { get; internal set; }
        public byte MaxPlayers { get; set; }
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();
        public int masterClientId { get; internal set; }
        public override string ToString() => "Room: '" + Name + "' " + PlayerCount + "/" + MaxPlayers;
    }

    public class Room : RoomInfo
    {
        internal readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
        internal TypedLobby lobby;
        internal RoomOptions options;
        internal int nextActor = 1;
        public Dictionary<int, Player> Players => players;
        public override int PlayerCount => players.Count;
        public int MasterClientId => masterClientId;

        /// <summary>Sends the properties: they are merged when the change comes back (a null value removes the key), and
        /// every callback target is told then, in the order sent.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, object webFlags = null)
        {
            if (propertiesToSet == null) return false;
            if (expectedValues != null && expectedValues.Any(kv => !Equals(CustomProperties[kv.Key], kv.Value))) return false;
            var changed = (Hashtable)propertiesToSet.Clone();
            Pun.PhotonNetwork.Raise(t => t.OnRoomPropertiesUpdate(changed), this, () => { Pun.PhotonNetwork.Merge(CustomProperties, changed); Pun.PhotonNetwork.RoomListChanged(lobby); });
            return true;
        }
        public Player GetPlayer(int id) => players.TryGetValue(id, out var p) ? p : null;
    }
}

namespace Photon.Pun
{
    using ExitGames.Client.Photon;
    using Photon.Realtime;

    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

    [AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }

    public interface IPunObservable { void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info); }
    public interface IPunPrefabPool { GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation); void Destroy(GameObject gameObject); }

    public class PhotonStream
    {
        readonly Queue<object> data = new Queue<object>();
        public PhotonStream(bool write) { IsWriting = write; }
        public bool IsWriting { get; internal set; }
        public int Count => data.Count;
        public void SendNext(object obj) => data.Enqueue(obj);
        public object ReceiveNext() => data.Count > 0 ? data.Dequeue() : null;
    }

    public struct PhotonMessageInfo
    {
        public Player Sender;
        public PhotonView photonView;
        public double SentServerTime;
        /// <summary>
        /// SentServerTime here is the local Time.realtimeSinceStartup, not the server's clock as in
        /// PUN.
        /// </summary>
        public PhotonMessageInfo(Player player, PhotonView view) { Sender = player; photonView = view; SentServerTime = Time.realtimeSinceStartup; }
    }

    public class ServerSettings : ScriptableObject
    {
        public AppSettings AppSettings = new AppSettings();
    }

    /// <summary>Instantiates the prefabs it was given by name, else those of Resources.</summary>
    public class DefaultPool : IPunPrefabPool
    {
        public readonly Dictionary<string, GameObject> ResourceCache;
        public DefaultPool() { ResourceCache = new Dictionary<string, GameObject>(); }
        public DefaultPool(Dictionary<string, GameObject> cache) { ResourceCache = cache; }
        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            // Unlike PUN's DefaultPool, a prefab loaded from Resources is not added to
            // ResourceCache here, so each spawn calls Resources.Load again.
            if (!ResourceCache.TryGetValue(prefabId, out var prefab)) prefab = Resources.Load<GameObject>(prefabId);
            if (prefab == null) { Debug.LogError("DefaultPool failed to load \"" + prefabId + "\"."); return null; }
            return UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        public void Destroy(GameObject gameObject) => UnityEngine.Object.Destroy(gameObject);
    }

    public class PhotonView : MonoBehaviour
    {
        public Player Owner { get; internal set; }
        public bool IsRoomView { get; internal set; }
        public static PhotonView Get(Component component) => component.GetComponent<PhotonView>();
        public static PhotonView Get(GameObject gameObj) => gameObj.GetComponent<PhotonView>();

        /// <summary>Calls the [PunRPC] method of this object's components: for every target that is this process.</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            // Others targets call nothing. Buffered and ViaServer targets run at once and store
            // nothing for players who join later, unlike PUN.
            if (target == RpcTarget.Others || target == RpcTarget.OthersBuffered) return;
            if (target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient) return;
            Call(methodName, parameters);
        }
        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (targetPlayer == null || targetPlayer.IsLocal) Call(methodName, parameters);
        }
        void Call(string methodName, object[] parameters)
        {
            parameters ??= new object[0];
            var info = new PhotonMessageInfo(PhotonNetwork.LocalPlayer, this);
            foreach (var c in GetComponents<MonoBehaviour>())
                foreach (var m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Methods are matched by name and argument count only. When none matches,
                    // nothing is called and nothing is logged, whereas PUN logs an error. A
                    // trailing PhotonMessageInfo parameter is filled in: RPC("Hit", All, 5) calls
                    // Hit(int) with 5, and Hit(int, PhotonMessageInfo) with 5 and info.
                    if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
                    var ps = m.GetParameters();
                    object[] args = ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo)
                        ? parameters.Concat(new object[] { info }).ToArray() : parameters;
                    if (ps.Length != args.Length) continue;
                    m.Invoke(c, args);
                }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        PhotonView view;
        public PhotonView photonView => view != null ? view : view = GetComponent<PhotonView>();
    }

    /// <summary>Gets the callbacks of the simulated server while it is enabled.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);
        public virtual void OnConnected() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }

    public static class PhotonNetwork
    {
        static readonly List<MonoBehaviourPunCallbacks> targets = new List<MonoBehaviourPunCallbacks>();
        static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        static int nextUser = 1;

        public static ServerSettings PhotonServerSettings { get; } = new ServerSettings();
        public static string GameVersion { get; set; } = "";
        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static bool IsConnected { get; private set; }
        public static bool InLobby { get; private set; }
        public static bool InRoom => CurrentRoom != null;
        public static ServerConnection Server { get; private set; } = ServerConnection.NameServer;
        public static TypedLobby CurrentLobby { get; private set; } = TypedLobby.Default;
        public static Room CurrentRoom { get; private set; }
        public static Player LocalPlayer { get; private set; } = NewLocalPlayer();
        public static IPunPrefabPool PrefabPool { get; set; } = new DefaultPool();
        public static Player[] PlayerList => CurrentRoom == null ? new Player[0] : CurrentRoom.players.Values.OrderBy(p => p.ActorNumber).ToArray();
        public static Player MasterClient => CurrentRoom?.GetPlayer(CurrentRoom.MasterClientId);
        public static bool IsMasterClient => CurrentRoom == null || CurrentRoom.MasterClientId == LocalPlayer.ActorNumber;

        static Player NewLocalPlayer() => new Player { IsLocal = true, UserId = "user" + nextUser++ };

        public static void AddCallbackTarget(MonoBehaviourPunCallbacks target) { if (!targets.Contains(target)) targets.Add(target); }
        public static void RemoveCallbackTarget(MonoBehaviourPunCallbacks target) => targets.Remove(target);

        /// <summary>Raises a callback on every enabled target, on the next frame, as a message from the server would arrive;
        /// a change of a room's properties or its players' reaches the server's copy first, and the targets only while
        /// this client is in that room.</summary>
        internal static void Raise(Action<MonoBehaviourPunCallbacks> callback, Room room = null, Action change = null)
        {
            EngineLoop.Post(() =>
            {
                change?.Invoke();
                if (room != null && room != CurrentRoom) return;
                foreach (var t in targets.ToList()) if (t != null && targets.Contains(t)) callback(t);
            });
        }

        internal static Hashtable Merge(Hashtable into, Hashtable from)
        {
            var changed = new Hashtable();
            foreach (var kv in from)
            {
                if (kv.Value == null) into.Remove(kv.Key); else into[kv.Key] = kv.Value;
                changed[kv.Key] = kv.Value;
            }
            return changed;
        }

        /// <summary>
        /// The list holds the live Room objects with all their custom properties, not only the
        /// CustomRoomPropertiesForLobby keys that PUN's lobby list carries. The lobby type is not
        /// compared, only the name.
        /// </summary>
        static List<RoomInfo> RoomList(TypedLobby lobby) =>
            rooms.Values.Where(r => r.IsVisible && r.lobby.Name == (lobby?.Name ?? "")).Cast<RoomInfo>().ToList();

        internal static void RoomListChanged(TypedLobby lobby)
        {
            if (InLobby && CurrentLobby.Name == (lobby?.Name ?? "")) Raise(t => t.OnRoomListUpdate(RoomList(lobby)));
        }

        public static bool ConnectUsingSettings()
        {
            // Connecting never fails or waits, and only OnConnectedToMaster is raised, while PUN
            // raises OnConnected as well.
            IsConnected = true;
            Server = ServerConnection.MasterServer;
            Raise(t => t.OnConnectedToMaster());
            return true;
        }

        public static void Disconnect()
        {
            if (InRoom) LeaveRoomNow();
            IsConnected = false; InLobby = false;
            Raise(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        public static bool JoinLobby() => JoinLobby(TypedLobby.Default);
        public static bool JoinLobby(TypedLobby typedLobby)
        {
            if (!IsConnected || InRoom) return false;
            CurrentLobby = typedLobby ?? TypedLobby.Default;
            InLobby = true;
            Raise(t => t.OnJoinedLobby());
            var list = RoomList(CurrentLobby);
            Raise(t => t.OnRoomListUpdate(list));
            return true;
        }

        public static bool GetCustomRoomList(TypedLobby typedLobby, string sqlLobbyFilter)
        {
            // sqlLobbyFilter is ignored, so every visible room of that lobby is listed whether it
            // matches or not.
            var list = RoomList(typedLobby);
            Raise(t => t.OnRoomListUpdate(list));
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
        {
            if (!IsConnected || InRoom) return false;
            roomName ??= Guid.NewGuid().ToString();
            if (rooms.ContainsKey(roomName))
            {
                Raise(t => t.OnCreateRoomFailed(ErrorCode.GameIdAlreadyExists, "A game with the specified id already exist."));
                return true;
            }
            roomOptions ??= new RoomOptions();
            var room = new Room
            {
                Name = roomName, MaxPlayers = roomOptions.MaxPlayers, IsOpen = roomOptions.IsOpen, IsVisible = roomOptions.IsVisible,
                lobby = typedLobby ?? CurrentLobby, options = roomOptions,
                CustomProperties = roomOptions.CustomRoomProperties == null ? new Hashtable() : (Hashtable)roomOptions.CustomRoomProperties.Clone()
            };
            rooms[roomName] = room;
            Enter(room);
            Raise(t => t.OnCreatedRoom());
            Raise(t => t.OnJoinedRoom());
            return true;
        }

        public static bool JoinRoom(string roomName, string[] expectedUsers = null)
        {
            if (!IsConnected || InRoom) return false;
            if (!rooms.TryGetValue(roomName, out var room)) { Raise(t => t.OnJoinRoomFailed(ErrorCode.GameDoesNotExist, "Game does not exist")); return true; }
            if (!room.IsOpen) { Raise(t => t.OnJoinRoomFailed(ErrorCode.GameClosed, "Game closed")); return true; }
            if (room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers) { Raise(t => t.OnJoinRoomFailed(ErrorCode.GameFull, "Game full")); return true; }
            Enter(room);
            Raise(t => t.OnJoinedRoom());
            return true;
        }

        static void Enter(Room room)
        {
            LocalPlayer.ActorNumber = room.nextActor++;
            LocalPlayer.room = room;
            room.players[LocalPlayer.ActorNumber] = LocalPlayer;
            if (room.players.Count == 1) room.masterClientId = LocalPlayer.ActorNumber;
            CurrentRoom = room;
            InLobby = false;
            Server = ServerConnection.GameServer;
            RoomListChanged(room.lobby);
        }

        /// <summary>For the host or a test: another player enters the current room, as one from another machine would.</summary>
        public static Player AddRemotePlayer(string nickName, Hashtable properties = null)
        {
            var room = CurrentRoom ?? throw new InvalidOperationException("not in a room");
            var p = new Player { ActorNumber = room.nextActor++, UserId = "user" + nextUser++, NickName = nickName, room = room };
            if (properties != null) Merge(p.CustomProperties, properties);
            room.players[p.ActorNumber] = p;
            Raise(t => t.OnPlayerEnteredRoom(p));
            return p;
        }

        /// <summary>For the host or a test: a room that a player of another machine made in a lobby, that player its master.</summary>
        public static Player AddRemoteRoom(string roomName, RoomOptions roomOptions, TypedLobby lobby, string nickName, Hashtable properties = null)
        {
            var room = new Room
            {
                Name = roomName, MaxPlayers = roomOptions.MaxPlayers, IsOpen = roomOptions.IsOpen, IsVisible = roomOptions.IsVisible,
                lobby = lobby ?? TypedLobby.Default, options = roomOptions,
                CustomProperties = roomOptions.CustomRoomProperties == null ? new Hashtable() : (Hashtable)roomOptions.CustomRoomProperties.Clone()
            };
            var p = new Player { ActorNumber = room.nextActor++, UserId = "user" + nextUser++, NickName = nickName, room = room };
            if (properties != null) Merge(p.CustomProperties, properties);
            room.players[p.ActorNumber] = p;
            room.masterClientId = p.ActorNumber;
            rooms[roomName] = room;
            RoomListChanged(room.lobby);
            return p;
        }

        /// <summary>For the host or a test: a player leaves the current room; the master client passes on if it was them.</summary>
        public static void RemoveRemotePlayer(Player player)
        {
            var room = CurrentRoom;
            if (room == null || !room.players.Remove(player.ActorNumber)) return;
            player.room = null;
            Raise(t => t.OnPlayerLeftRoom(player));
            if (room.masterClientId == player.ActorNumber && room.players.Count > 0)
            {
                room.masterClientId = room.players.Keys.Min();
                var master = room.players[room.masterClientId];
                Raise(t => t.OnMasterClientSwitched(master));
            }
        }

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom) return false;
            LeaveRoomNow();
            Raise(t => t.OnLeftRoom());
            Raise(t => t.OnConnectedToMaster());
            return true;
        }

        static void LeaveRoomNow()
        {
            var room = CurrentRoom;
            room.players.Remove(LocalPlayer.ActorNumber);
            LocalPlayer.room = null;
            LocalPlayer.CustomProperties = new Hashtable();
            CurrentRoom = null;
            Server = ServerConnection.MasterServer;
            if (room.players.Count == 0) rooms.Remove(room.Name);
            else if (room.masterClientId == LocalPlayer.ActorNumber) room.masterClientId = room.players.Keys.Min();
            RoomListChanged(room.lobby);
        }

        public static void LoadLevel(string levelName) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
        public static void LoadLevel(int levelNumber) => UnityEngine.SceneManagement.SceneManager.LoadScene(levelNumber);

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null) => Spawn(prefabName, position, rotation, false);
        public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null) => Spawn(prefabName, position, rotation, true);
        static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, bool roomObject)
        {
            var go = PrefabPool.Instantiate(prefabName, position, rotation);
            if (go == null) return null;
            // No view IDs are assigned, no OnPhotonInstantiate callback is made, and the group and
            // data arguments are ignored. Any client may make a room object here, where PUN allows
            // only the master client.
            foreach (var view in go.GetComponentsInChildren<PhotonView>(true)) { view.Owner = roomObject ? null : LocalPlayer; view.IsRoomView = roomObject; }
            // The network's object comes alive once its views are set up, whatever the prefab's own state.
            go.SetActive(true);
            return go;
        }
        /// <summary>
        /// There is no ownership check, so any caller removes the object, where PUN lets only the
        /// owner or the master client destroy it.
        /// </summary>
        public static void Destroy(GameObject targetGo) => PrefabPool.Destroy(targetGo);

        /// <summary>Forgets every room and starts disconnected, with a new local player.</summary>
        public static void Reset()
        {
            rooms.Clear(); targets.Clear();
            IsConnected = false; InLobby = false; CurrentRoom = null; CurrentLobby = TypedLobby.Default;
            Server = ServerConnection.NameServer;
            LocalPlayer = NewLocalPlayer();
        }
    }
}

namespace Photon.Chat
{
    using ExitGames.Client.Photon;

    public class ChatAppSettings
    {
        public string AppId, AppVersion, FixedRegion, Server;
        public ConnectionProtocol Protocol;
        public DebugLevel NetworkLogging;
    }
}

/// <summary>The chat panel of Photon Chat's demo, as ChannelSelector calls it: it keeps the channel shown.</summary>
public class ChatGui : MonoBehaviour
{
    public string selectedChannelName;
    public void ShowChannel(string channelName) => selectedChannelName = channelName;
}
