// The Photon server stand-in inside the test process, and a bare client of it speaking for the
// other player, as NetworkManagerHUD_Custom's RPCs on PhotonView 1.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameDriver;

sealed class BareClient : IDisposable
{
    readonly TcpClient tcp = new TcpClient("127.0.0.1", MultiDriver.server.port);
    readonly StreamWriter writer;
    public readonly BlockingCollection<JsonObject> received = new BlockingCollection<JsonObject>();

    public BareClient()
    {
        writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
        StreamReader reader = new StreamReader(tcp.GetStream());
        new Thread(() =>
        {
            try { for (string line; (line = reader.ReadLine()) != null;) received.Add((JsonObject)JsonNode.Parse(line)); }
            catch (Exception) { } // closed
        }) { IsBackground = true }.Start();
        send("{\"op\":\"connect\"}");
        next("connected");
    }

    public void send(string json) { writer.WriteLine(json); }

    public void rpc(string target, string msg)
    {
        send(new JsonObject { ["op"] = "rpc", ["viewId"] = 1, ["method"] = "ReceiveMessageRPC", ["target"] = target, ["args"] = new JsonArray(msg) }.ToJsonString());
    }

    // The next message of that op, stepping the game while waiting.
    public JsonObject next(string op, float gameSeconds = 10)
    {
        JsonObject found = null;
        MultiDriver.until(() => received.TryTake(out JsonObject m) && (string)m["op"] == op && (found = m) != null, gameSeconds);
        Assert.NotNull(found);
        return found;
    }

    // The next message the game sent through ReceiveMessageRPC that starts with the prefix.
    public string nextMessage(string prefix, float gameSeconds = 10)
    {
        string found = null;
        MultiDriver.until(() => received.TryTake(out JsonObject m) && (string)m["op"] == "rpc"
            && ((string)m["args"][0]).StartsWith(prefix) && (found = (string)m["args"][0]) != null, gameSeconds);
        Assert.NotNull(found);
        return found;
    }

    public void Dispose() { tcp.Close(); }
}

static class MultiDriver
{
    public static readonly PhotonCloudServer server = new PhotonCloudServer(0);

    static MultiDriver()
    {
        server.start();
        Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + server.port);
    }

    // Steps frames, giving the network a moment each, until the condition holds or the game
    // time runs out.
    public static bool until(Func<bool> condition, float gameSeconds)
    {
        for (int i = 0; i < gameSeconds * EngineHost.FramesPerSecond; i++)
        {
            if (condition()) return true;
            Thread.Sleep(1);
            EngineHost.step();
        }
        return condition();
    }

    public static void createRoom(this BareClient c, int n)
    {
        c.send("{\"op\":\"createRoom\",\"name\":\"ROOM-" + n + "\",\"maxPlayers\":2}");
        c.next("joinedRoom");
    }

    public static void joinRoom(this BareClient c, int n)
    {
        c.send("{\"op\":\"joinRoom\",\"name\":\"ROOM-" + n + "\"}");
        c.next("joinedRoom");
    }

    // The other player's PLAYER_INFO with three pieces: (dinosaur, position, hp) each.
    public static string playerInfo(params (int dino, int pos, int hp)[] team)
    {
        return "MSG:PLAYER_INFO:PLAYERNAME_BARE:WIN_4:LOSE_2:" + string.Concat(team.Select(p => "DINOINFO_0_" + p.dino + "_" + p.hp + "_" + p.pos + "_0_0:"));
    }

    // The game creates room n and hosts; the other player joins and is answered.
    public static void hostFor(BareClient other, int n, bool fresh = true)
    {
        toLobby(fresh);
        click("Room" + n);
        Assert.True(until(() => PhotonNetwork.inRoom, 5));
        other.joinRoom(n);
        other.rpc("MasterClient", "MSG:CONNECT_REQUEST");
        other.nextMessage("MSG:CONNECT_RESPONSE");
        Assert.True(until(() => scene == "Manage", 2));
        EngineHost.step(2);
    }

    // The other player creates room n; the game joins it, after that long in the lobby, and asks
    // to connect.
    public static void joinAsClient(BareClient other, int n, bool fresh = true, float lobbySeconds = 0)
    {
        other.createRoom(n);
        toLobby(fresh);
        Assert.True(until(() => find<Image>("Room" + n).sprite?.name == "1_waiting", 3));
        until(() => false, lobbySeconds);
        click("Room" + n);
        other.nextMessage("MSG:CONNECT_REQUEST", 3);
    }

    // Dinosaurs 1, 2 and 3 and go, on the selection screen.
    public static void pickAndGo()
    {
        for (int i = 0; i < 3; i++)
        {
            toggle("SelectToggle");
            click("NextButton");
        }
        click("GoButton");
    }

    // The game hosts room n and goes first with dinosaurs 1, 2 and 3 against the other's team;
    // its first turn opens.
    public static void hostMatch(BareClient other, int n, params (int dino, int pos, int hp)[] team)
    {
        hostFor(other, n);
        pickAndGo();
        other.rpc("MasterClient", playerInfo(team));
        Assert.True(until(() => scene == "Play", 2));
        seconds(5.1f);
    }

    // From a fresh start, or else from Title in the same run, to the lobby of mode select.
    public static void toLobby(bool fresh = true)
    {
        if (fresh)
        {
            PhotonNetwork.Disconnect();
            start();
        }
        click("StartButton");
        click("MultiPlayButton");
        Assert.True(until(() => PhotonNetwork.connectionStateDetailed == ClientState.JoinedLobby, 5));
    }
}
