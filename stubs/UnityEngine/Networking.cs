// Stand-in for UNET (UnityEngine.Networking): message serialization with a packed unsigned
// integer (7 bits a byte, low first) and length-prefixed UTF-8 strings, LAN discovery's callback,
// and the network manager's client start and stop (no transport: no packets are sent).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        readonly List<byte> buffer = new List<byte>();

        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                buffer.Add((byte)(value | 0x80));
                value >>= 7;
            }
            buffer.Add((byte)value);
        }

        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            WritePackedUInt32((uint)bytes.Length);
            buffer.AddRange(bytes);
        }

        public byte[] ToArray() { return buffer.ToArray(); }
    }

    public class NetworkReader
    {
        readonly byte[] buffer;
        int position;

        public NetworkReader(byte[] buffer) { this.buffer = buffer; }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = buffer[position++];
                value |= (uint)(b & 0x7f) << shift;
                if (b < 0x80) return value;
            }
        }

        public string ReadString()
        {
            int length = (int)ReadPackedUInt32();
            string value = Encoding.UTF8.GetString(buffer, position, length);
            position += length;
            return value;
        }
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkDiscovery : MonoBehaviour
    {
        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }
    }

    public class NetworkClient
    {
        public static bool active { get; internal set; }
    }

    // Keeps its object across scene loads, as UNET's manager does.
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; private set; }
        public string networkAddress = "localhost";

        void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public NetworkClient StartClient()
        {
            NetworkClient.active = true;
            Debug.Log("UNET client for " + networkAddress);
            return new NetworkClient();
        }

        public void StopClient() { NetworkClient.active = false; }
    }
}

// One type in each, so that the scripts' using directives resolve.
namespace UnityEngine.Networking.Match
{
    public class NetworkMatch { }
}

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
}
