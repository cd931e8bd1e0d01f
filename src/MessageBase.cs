/*
 * Defines the network messages sent through UnityEngine.Networking, one class for each
 * message-type code in Globals. Each writes its ints as packed unsigned integers, magicCode first,
 * and PlayerInfoMessage adds a string. Deserialize reads fields back in exactly the order
 * Serialize wrote them. The bytes carry no field names, so a change to the order or count on one
 * side must be made on the other too.
 */
using UnityEngine;

using UnityEngine.Networking;

/// <summary>
/// Six classes, this one included, carry only magicCode, so their bytes are identical, and only the
/// message type code they are sent under tells them apart.
/// </summary>
public class ConnectRequestMessage : MessageBase
{
    public int magicCode;
    public ConnectRequestMessage()
    { }
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)magicCode);
    }
    public override void Deserialize(NetworkReader reader)
    {
        // The unchecked cast back to int restores negatives: -1 goes out as 4294967295 and reads
        // back as -1.
        magicCode = (int)reader.ReadPackedUInt32();
    }
}
public class ConnectResponseMessage : MessageBase
{
    public int magicCode;
    public ConnectResponseMessage()
    { }
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)magicCode);
    }
    public override void Deserialize(NetworkReader reader)
    {
        magicCode = (int)reader.ReadPackedUInt32();
    }
}
public class DisConnectRequestMessage : MessageBase
{
    public int magicCode;
    public DisConnectRequestMessage()
    { }
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)magicCode);
    }
    public override void Deserialize(NetworkReader reader)
    {
        magicCode = (int)reader.ReadPackedUInt32();
    }
}

public class HeartBeatMessage : MessageBase
{
    public int magicCode;
    public HeartBeatMessage()
    { }
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)magicCode);
    }
    public override void Deserialize(NetworkReader reader)
    {
        magicCode = (int)reader.ReadPackedUInt32();
    }
}

public partial class PlayerInfoMessage : MessageBase
{
    public int magicCode;
    public string playerName;
    public PlayerInfoMessage()
    { }
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)magicCode);
        // The name follows magicCode, so the reader must take the string second.
        writer.Write(playerName);
    }
    public override void Deserialize(NetworkReader reader)
    {
        magicCode = (int)reader.ReadPackedUInt32();
        playerName = reader.ReadString();
    }
}

public class StartTurnMessage : MessageBase
{
    public int magicCode;
    public StartTurnMessage()
    { }
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)magicCode);
    }
    public override void Deserialize(NetworkReader reader)
    {
        magicCode = (int)reader.ReadPackedUInt32();
    }
}
public class EndTurnMessage : MessageBase
{
    public int magicCode;
    public EndTurnMessage()
    { }
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)magicCode);
    }
    public override void Deserialize(NetworkReader reader)
    {
        magicCode = (int)reader.ReadPackedUInt32();
    }
}

public class PlayContentMessage : MessageBase
{
    public int magicCode;
    public int method;
    public int fromDinoIndex;
    public int toDinoIndex;
    public int cost;
    public int methodType;
    public PlayContentMessage()
    { }
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)magicCode);
        writer.WritePackedUInt32((uint)method);
        writer.WritePackedUInt32((uint)fromDinoIndex);
        writer.WritePackedUInt32((uint)toDinoIndex);
        writer.WritePackedUInt32((uint)cost);
        writer.WritePackedUInt32((uint)methodType);
    }
    /// <summary>
    /// All six fields share one type, so reading two in swapped order would not fail but would
    /// silently assign values to the wrong fields.
    /// </summary>
    public override void Deserialize(NetworkReader reader)
    {
        magicCode = (int)reader.ReadPackedUInt32();
        method = (int)reader.ReadPackedUInt32();
        fromDinoIndex = (int)reader.ReadPackedUInt32();
        toDinoIndex = (int)reader.ReadPackedUInt32();
        cost = (int)reader.ReadPackedUInt32();
        methodType = (int)reader.ReadPackedUInt32();
    }
}

/// <summary>
/// Has the same fields in the same order as PlayContentMessage, so the two differ on the wire only
/// by their message type code.
/// </summary>
public class PlayContentAckMessage : MessageBase
{
    public int magicCode;
    public int method;
    public int fromDinoIndex;
    public int toDinoIndex;
    public int cost;
    public int methodType;
    public PlayContentAckMessage()
    { }
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)magicCode);
        writer.WritePackedUInt32((uint)method);
        writer.WritePackedUInt32((uint)fromDinoIndex);
        writer.WritePackedUInt32((uint)toDinoIndex);
        writer.WritePackedUInt32((uint)cost);
        writer.WritePackedUInt32((uint)methodType);
    }
    public override void Deserialize(NetworkReader reader)
    {
        magicCode = (int)reader.ReadPackedUInt32();
        method = (int)reader.ReadPackedUInt32();
        fromDinoIndex = (int)reader.ReadPackedUInt32();
        toDinoIndex = (int)reader.ReadPackedUInt32();
        cost = (int)reader.ReadPackedUInt32();
        methodType = (int)reader.ReadPackedUInt32();
    }
}

public class EndGameMessage : MessageBase
{
    public int magicCode;
    /// <summary>
    /// Sent as an int through the same packed path rather than as a bool.
    /// </summary>
    public int winIntFlag;
    public EndGameMessage()
    { }
    public override void Serialize(NetworkWriter writer)
    {
        writer.WritePackedUInt32((uint)magicCode);
        writer.WritePackedUInt32((uint)winIntFlag);
    }
    public override void Deserialize(NetworkReader reader)
    {
        magicCode = (int)reader.ReadPackedUInt32();
        winIntFlag = (int)reader.ReadPackedUInt32();
    }
}
