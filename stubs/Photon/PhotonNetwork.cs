// Stand-in for Photon PUN's PhotonNetwork: a TCP client of the PhotonServer stand-in at env PHOTON_SERVER
// ("host:port", default 127.0.0.1:5055). A reader thread queues messages; PhotonHandler.Update applies them.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

public enum PhotonLogLevel { ErrorsOnly }

public enum ClientState { PeerCreated, Connecting, ConnectedToMaster, JoiningLobby, JoinedLobby, Joining, Joined, Disconnected }

public class RoomInfo
{
    public string Name { get; internal set; }
    public int PlayerCount { get; internal set; }
}

public class Room : RoomInfo { }

public class RoomOptions { public byte MaxPlayers; public bool IsVisible = true; }

public class TypedLobby { }

public class AuthenticationValues { public string UserId { get; set; } }

public class PhotonHandler : MonoBehaviour
{
    void Update() { PhotonNetwork.dispatch(); }
}

public static class PhotonNetwork
{
    static TcpClient tcp;
    static ConcurrentQueue<JsonObject> inbox; // null item: connection closed
    static PhotonHandler handler;
    static bool inLobby;
    static RoomInfo[] roomList = new RoomInfo[0];

    /// <summary>
    /// Real PUN filters its logging by this level; here the value is stored and never read.
    /// </summary>
    public static PhotonLogLevel logLevel { get; set; }
    public static ClientState connectionStateDetailed { get; private set; } = ClientState.PeerCreated;
    public static bool connected { get; private set; }
    public static bool inRoom { get; private set; }
    public static bool isMasterClient { get; private set; }
    public static Room room { get; private set; }
    public static AuthenticationValues AuthValues { get; set; } = new AuthenticationValues();

    public static RoomInfo[] GetRoomList() { return roomList; }

    /// <summary>
    /// Real PUN uses gameVersion to keep players of different versions apart and sends AuthValues
    /// when it connects; this stub ignores the version and never sends AuthValues.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            handler = go.AddComponent<PhotonHandler>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }
        if (tcp != null)
        {
            Debug.Log("PhotonNetwork: already connected");
            return false;
        }
        string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
        if (string.IsNullOrEmpty(address)) address = "127.0.0.1:5055";
        TcpClient t = new TcpClient { NoDelay = true };
        try
        {
            int colon = address.LastIndexOf(':');
            t.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
        }
        catch (Exception e)
        {
            t.Close();
            Debug.Log("PhotonNetwork: can't connect to " + address + ": " + e.Message);
            connectionStateDetailed = ClientState.Disconnected;
            return false;
        }
        tcp = t;
        ConcurrentQueue<JsonObject> q = inbox = new ConcurrentQueue<JsonObject>();
        new Thread(() => read(t, q)) { IsBackground = true }.Start();
        connectionStateDetailed = ClientState.Connecting;
        return send(new JsonObject { ["op"] = "connect" });
    }

    public static bool JoinLobby()
    {
        return request(new JsonObject { ["op"] = "joinLobby" }, ClientState.JoiningLobby);
    }

    public static bool JoinRoom(string name)
    {
        return request(new JsonObject { ["op"] = "joinRoom", ["name"] = name }, ClientState.Joining);
    }

    public static bool CreateRoom(string name, RoomOptions options, TypedLobby lobby)
    {
        options = options ?? new RoomOptions();
        return request(new JsonObject { ["op"] = "createRoom", ["name"] = name ?? Guid.NewGuid().ToString(),
            ["maxPlayers"] = (int)options.MaxPlayers, ["isVisible"] = options.IsVisible }, ClientState.Joining);
    }

    /// <summary>
    /// Unlike real PUN, disconnecting here calls no OnDisconnectedFromPhoton callback.
    /// </summary>
    public static void Disconnect()
    {
        tcp?.Close();
        tcp = null;
        inbox = null;
        connected = inRoom = isMasterClient = inLobby = false;
        room = null;
        roomList = new RoomInfo[0];
        connectionStateDetailed = ClientState.Disconnected;
    }

    internal static void sendRpc(int viewId, string method, PhotonTargets target, object[] args)
    {
        if (!inRoom)
        {
            Debug.Log("PhotonNetwork: RPC " + method + " dropped, not in a room");
            return;
        }
        JsonArray a = new JsonArray((args ?? new object[0]).Select(o => JsonSerializer.SerializeToNode(o)).ToArray());
        send(new JsonObject { ["op"] = "rpc", ["viewId"] = viewId, ["method"] = method, ["target"] = target.ToString(), ["args"] = a });
    }

    static bool request(JsonObject m, ClientState state)
    {
        if (!connected || !send(m)) return false;
        connectionStateDetailed = state;
        return true;
    }

    static bool send(JsonObject m)
    {
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(m.ToJsonString() + "\n");
            tcp.GetStream().Write(bytes, 0, bytes.Length);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("PhotonNetwork: send failed: " + e.Message);
            return false;
        }
    }

    static void read(TcpClient t, ConcurrentQueue<JsonObject> q)
    {
        try
        {
            System.IO.StreamReader reader = new System.IO.StreamReader(t.GetStream(), new UTF8Encoding(false));
            for (string line; (line = reader.ReadLine()) != null;)
            {
                try { if (JsonNode.Parse(line) is JsonObject m) q.Enqueue(m); } catch (JsonException) { }
            }
        }
        catch (Exception) { } // closed
        q.Enqueue(null);
    }

    internal static void dispatch()
    {
        JsonObject m;
        while (inbox != null && inbox.TryDequeue(out m))
        {
            if (m == null)
            {
                Debug.Log("PhotonNetwork: disconnected by the server");
                Disconnect();
            }
            else apply(m);
        }
    }

    static void apply(JsonObject m)
    {
        switch (text(m, "op"))
        {
            case "connected":
                connected = true;
                connectionStateDetailed = ClientState.ConnectedToMaster;
                callback(b => b.OnConnectedToMaster());
                break;
            case "joinedLobby":
                inLobby = true;
                connectionStateDetailed = ClientState.JoinedLobby;
                callback(b => b.OnJoinedLobby());
                break;
            // Real PUN also calls OnReceivedRoomListUpdate when a list arrives; this stub only
            // stores it.
            case "roomList":
                roomList = (m["rooms"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                    .Select(r => new RoomInfo { Name = text(r, "name"), PlayerCount = number(r, "count") }).ToArray();
                break;
            case "joinedRoom":
                inLobby = false;
                inRoom = true;
                roomList = new RoomInfo[0];
                room = new Room { Name = text(m, "name"), PlayerCount = number(m, "count") };
                isMasterClient = m["master"]?.ToJsonString() == "true";
                connectionStateDetailed = ClientState.Joined;
                callback(b => b.OnJoinedRoom());
                break;
            // Real PUN raises player-joined, player-left and master-switched callbacks here; this
            // stub only updates the count and the master flag.
            case "room":
                if (room != null) room.PlayerCount = number(m, "count");
                isMasterClient = m["master"]?.ToJsonString() == "true";
                break;
            // Real PUN calls OnPhotonCreateRoomFailed or OnPhotonJoinRoomFailed on a failed
            // request; this stub only logs and rolls the state back.
            case "failed":
                Debug.Log("PhotonNetwork: request failed: " + text(m, "reason"));
                connectionStateDetailed = inRoom ? ClientState.Joined : inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
                break;
            case "rpc":
                invoke(number(m, "viewId"), text(m, "method"), m["args"] as JsonArray ?? new JsonArray());
                break;
        }
    }

    static void callback(Action<Photon.PunBehaviour> call)
    {
        foreach (Photon.PunBehaviour b in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
        {
            try { if (b != null) call(b); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    // Calls the [PunRPC] method on each component of the view's object that has one.
    static void invoke(int viewId, string method, JsonArray args)
    {
        PhotonView view = UnityEngine.Object.FindObjectsOfType<PhotonView>().FirstOrDefault(v => v.viewID == viewId);
        bool found = false;
        foreach (MonoBehaviour mb in view == null ? new MonoBehaviour[0] : view.gameObject.GetComponents<MonoBehaviour>())
        {
            MethodInfo mi = null;
            for (Type t = mb.GetType(); mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Count && x.IsDefined(typeof(PunRPC), false));
            }
            if (mi == null) continue;
            found = true;
            try { mi.Invoke(mb, mi.GetParameters().Select((p, i) => args[i]?.Deserialize(p.ParameterType)).ToArray()); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); }
        }
        if (!found) Debug.Log("PhotonNetwork: no RPC " + method + " on PhotonView " + viewId);
    }

    static string text(JsonObject m, string key) { return m[key] is JsonValue v && v.TryGetValue(out string s) ? s : null; }

    static int number(JsonObject m, string key) { return m[key] is JsonValue v && v.TryGetValue(out int n) ? n : 0; }
}
