/*
 * Checks that a set of network message types survive a serialize-then-deserialize pass through
 * NetworkWriter and NetworkReader, and how the discovery component reacts to received broadcasts.
 * The round-trip helper writes a filled message, builds an empty instance of the target type and
 * reads the written bytes into it. The assertions then compare the values set before writing with
 * the values read back.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class NetworkMessageTests
{
    /// <summary>
    /// T is given apart from the message's runtime type, so a message could be read back as another
    /// type; each call here uses the same type for both. The new() constraint is what lets the
    /// helper create the empty copy.
    /// </summary>
    static T roundTrip<T>(MessageBase message) where T : MessageBase, new()
    {
        NetworkWriter writer = new NetworkWriter();
        message.Serialize(writer);
        T copy = new T();
        // The reader starts at the first written byte, so each Deserialize must read its fields in
        // the order Serialize wrote them.
        copy.Deserialize(new NetworkReader(writer.ToArray()));
        return copy;
    }

    [Fact]
    public void theMessageSetRoundTrips()
    {
        // Together with the shared constant, the values 0, 1, 7 and 300 cover zero, small values
        // and a value above 255.
        Assert.Equal(Globals.MAGIC_CODE, roundTrip<ConnectRequestMessage>(new ConnectRequestMessage { magicCode = Globals.MAGIC_CODE }).magicCode);
        Assert.Equal(Globals.MAGIC_CODE, roundTrip<ConnectResponseMessage>(new ConnectResponseMessage { magicCode = Globals.MAGIC_CODE }).magicCode);
        Assert.Equal(7, roundTrip<DisConnectRequestMessage>(new DisConnectRequestMessage { magicCode = 7 }).magicCode);
        Assert.Equal(300, roundTrip<HeartBeatMessage>(new HeartBeatMessage { magicCode = 300 }).magicCode);
        Assert.Equal(1, roundTrip<StartTurnMessage>(new StartTurnMessage { magicCode = 1 }).magicCode);
        Assert.Equal(0, roundTrip<EndTurnMessage>(new EndTurnMessage { magicCode = 0 }).magicCode);

        // The name carries a non-ASCII character, so it must survive the writer's string encoding.
        PlayerInfoMessage info = roundTrip<PlayerInfoMessage>(new PlayerInfoMessage { magicCode = Globals.MAGIC_CODE, playerName = "TREX\u00e9" });
        Assert.Equal((Globals.MAGIC_CODE, "TREX\u00e9"), (info.magicCode, info.playerName));

        PlayContentMessage content = roundTrip<PlayContentMessage>(new PlayContentMessage { magicCode = 5, method = 3, fromDinoIndex = 6, toDinoIndex = 11, cost = 200, methodType = 1 });
        // Comparing tuples checks all six fields in one assertion.
        Assert.Equal((5, 3, 6, 11, 200, 1), (content.magicCode, content.method, content.fromDinoIndex, content.toDinoIndex, content.cost, content.methodType));
        PlayContentAckMessage ack = roundTrip<PlayContentAckMessage>(new PlayContentAckMessage { magicCode = 5, method = 2, fromDinoIndex = 1, toDinoIndex = 4, cost = 0, methodType = 0 });
        Assert.Equal((5, 2, 1, 4, 0, 0), (ack.magicCode, ack.method, ack.fromDinoIndex, ack.toDinoIndex, ack.cost, ack.methodType));
        // -1 (a lost game) travels as the largest packed value and comes back.
        Assert.Equal(-1, roundTrip<EndGameMessage>(new EndGameMessage { magicCode = 5, winIntFlag = -1 }).winIntFlag);
    }

    [Fact]
    public void aBroadcastStartsTheClientOnceAtTheSender()
    {
        GameDriver.start();
        // The flag is set true first so that the last assertion shows that receiving a broadcast
        // cleared it.
        Globals.g_ServerFlag = true;
        GameObject go = new GameObject("NetworkManager");
        go.AddComponent<NetworkManager>();
        MyNetworkDiscovery discovery = go.AddComponent<MyNetworkDiscovery>();

        discovery.OnReceivedBroadcast("127.0.0.2", "game");
        discovery.OnReceivedBroadcast("127.0.0.3", "game");

        // The address is still the first sender's after the second broadcast, so the later
        // broadcast must not have redirected the client.
        Assert.Equal("127.0.0.2", NetworkManager.singleton.networkAddress);
        Assert.True(NetworkClient.active);
        Assert.False(Globals.g_ServerFlag);
    }
}
