// Stand-in for the Photon Cloud server: lobby, rooms, master client and RPC relay over TCP.
// Wire protocol: one JSON object per line (UTF-8), field "op". Closing the socket = disconnect.
// client -> server:
//   connect                                -> connected
//   joinLobby                              -> joinedLobby, roomList (failed when in a room)
//   createRoom{name,maxPlayers,isVisible}  -> joinedRoom, or failed (name taken, already in a room)
//   joinRoom{name}                         -> joinedRoom, or failed (no such room, full, already in a room)
//   rpc{viewId,method,target,args:[...]}   -> rpc{viewId,method,args} to the room's master
//                                             (target "MasterClient", even the sender) or the others ("Others")
// server -> client:
//   roomList{rooms:[{name,count}]}  visible rooms, to a lobby member on joining it and whenever the list changes
//   joinedRoom{name,count,master}   to the player entering (master: true when it is the master client)
//   room{count,master}              to the other players in the room on any join or leave
//   failed{reason}
// Entering a room leaves the lobby; the first player present is master; an empty room is removed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class PhotonCloudServer
{
    class Peer { public TcpClient tcp; public bool inLobby; public Room room; }

    class Room { public string name; public int max; public bool visible; public readonly List<Peer> players = new List<Peer>(); }

    readonly object gate = new object();
    readonly List<Peer> peers = new List<Peer>();
    readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    readonly int wantedPort;
    TcpListener listener;
    bool stopped;
    string lastList = "";

    public PhotonCloudServer(int port) { wantedPort = port; }

    public int port { get; private set; }

    public void start()
    {
        listener = new TcpListener(IPAddress.Loopback, wantedPort);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(acceptLoop) { IsBackground = true }.Start();
    }

    public void stop()
    {
        lock (gate)
        {
            stopped = true;
            listener?.Stop();
            peers.ForEach(p => p.tcp.Close());
        }
    }

    void acceptLoop()
    {
        try
        {
            while (true)
            {
                TcpClient tcp = listener.AcceptTcpClient();
                tcp.NoDelay = true;
                tcp.SendTimeout = 5000; // a stuck client is dropped
                Peer p = new Peer { tcp = tcp };
                lock (gate)
                {
                    if (stopped)
                    {
                        tcp.Close();
                        return;
                    }
                    peers.Add(p);
                }
                new Thread(() => serve(p)) { IsBackground = true }.Start();
            }
        }
        catch (Exception) { } // listener stopped
    }

    void serve(Peer p)
    {
        try
        {
            StreamReader reader = new StreamReader(p.tcp.GetStream(), new UTF8Encoding(false));
            for (string line; (line = reader.ReadLine()) != null;)
            {
                JsonObject msg = null;
                try { msg = JsonNode.Parse(line) as JsonObject; } catch (JsonException) { }
                if (msg != null)
                {
                    lock (gate) { handle(p, msg); }
                }
            }
        }
        catch (Exception) { } // closed
        lock (gate) { leave(p); }
        p.tcp.Close();
    }

    void handle(Peer p, JsonObject m)
    {
        string op = text(m, "op"), name = text(m, "name");
        Room r = null;
        if (p.room != null && (op == "joinLobby" || op == "createRoom" || op == "joinRoom"))
        {
            fail(p, "already in a room");
            return;
        }
        switch (op)
        {
            case "connect":
                send(p, new JsonObject { ["op"] = "connected" });
                break;
            case "joinLobby":
                p.inLobby = true;
                send(p, new JsonObject { ["op"] = "joinedLobby" });
                send(p, roomList());
                break;
            case "createRoom":
                if (string.IsNullOrEmpty(name) || rooms.ContainsKey(name)) fail(p, "room exists: " + name);
                else
                {
                    r = new Room { name = name, visible = !(m["isVisible"] is JsonValue v && v.TryGetValue(out bool b) && !b) };
                    r.max = m["maxPlayers"] is JsonValue mv && mv.TryGetValue(out int n) ? n : 0;
                    rooms[name] = r;
                    enter(p, r);
                }
                break;
            case "joinRoom":
                if (name == null || !rooms.TryGetValue(name, out r)) fail(p, "no room: " + name);
                else if (r.max > 0 && r.players.Count >= r.max) fail(p, "room full: " + name);
                else enter(p, r);
                break;
            case "rpc":
                if (p.room == null) break;
                string target = text(m, "target");
                m.Remove("target");
                foreach (Peer q in p.room.players.Where(q => target == "MasterClient" ? q == p.room.players[0] : target == "Others" && q != p).ToList())
                {
                    send(q, m);
                }
                break;
        }
    }

    void enter(Peer p, Room r)
    {
        p.inLobby = false;
        p.room = r;
        r.players.Add(p);
        send(p, new JsonObject { ["op"] = "joinedRoom", ["name"] = r.name, ["count"] = r.players.Count, ["master"] = r.players[0] == p });
        changed(r, p);
    }

    void leave(Peer p)
    {
        peers.Remove(p);
        p.inLobby = false;
        Room r = p.room;
        if (r == null) return;
        p.room = null;
        r.players.Remove(p);
        if (r.players.Count == 0) rooms.Remove(r.name);
        changed(r, null);
    }

    // Tells the room's players (but one) its new state, and the lobby the new room list.
    void changed(Room r, Peer except)
    {
        foreach (Peer q in r.players.ToList())
        {
            if (q != except) send(q, new JsonObject { ["op"] = "room", ["count"] = r.players.Count, ["master"] = r.players[0] == q });
        }
        JsonObject list = roomList();
        string s = list.ToJsonString();
        if (s != lastList)
        {
            lastList = s;
            peers.Where(q => q.inLobby).ToList().ForEach(q => send(q, list));
        }
    }

    JsonObject roomList()
    {
        JsonArray a = new JsonArray();
        foreach (Room r in rooms.Values.Where(r => r.visible).OrderBy(r => r.name, StringComparer.Ordinal))
        {
            a.Add(new JsonObject { ["name"] = r.name, ["count"] = r.players.Count });
        }
        return new JsonObject { ["op"] = "roomList", ["rooms"] = a };
    }

    void fail(Peer p, string reason) { send(p, new JsonObject { ["op"] = "failed", ["reason"] = reason }); }

    // A peer that can't take a message is closed; its reader thread then removes it.
    void send(Peer p, JsonObject m)
    {
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes(m.ToJsonString() + "\n");
            p.tcp.GetStream().Write(bytes, 0, bytes.Length);
        }
        catch (Exception) { p.tcp.Close(); }
    }

    static string text(JsonObject m, string key) { return m[key] is JsonValue v && v.TryGetValue(out string s) ? s : null; }
}
