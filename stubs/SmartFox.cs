// Stand-in for the SmartFoxServer client library and for the game server at its other end:
// what the client sends is printed and kept in Received; Respond is the server sending.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Sfs2X
{
    public class SFSObject
    {
        Dictionary<string, object> data = new Dictionary<string, object>();

        object Get(string key)
        {
            object value;
            data.TryGetValue(key, out value);
            return value;
        }

        public string GetUtfString(string key) { return Get(key) as string; }
        public byte GetByte(string key) { return Convert.ToByte(Get(key)); }
        public int GetInt(string key) { return Convert.ToInt32(Get(key)); }
        public long GetLong(string key) { return Convert.ToInt64(Get(key)); }
        public bool GetBool(string key) { return Convert.ToBoolean(Get(key)); }
        public ByteArray GetByteArray(string key) { return Get(key) as ByteArray; }
        public SFSObject GetSFSObject(string key) { return Get(key) as SFSObject; }
        public SFSArray GetSFSArray(string key) { return Get(key) as SFSArray; }
        public void PutUtfString(string key, string value) { data[key] = value; }
        public void PutByte(string key, byte value) { data[key] = value; }

        public string ToJson()
        {
            return JsonSerializer.Serialize(data);
        }

        public static SFSObject NewFromJsonData(string json)
        {
            return (SFSObject)Read(JsonDocument.Parse(json).RootElement);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    SFSObject obj = new SFSObject();
                    foreach (JsonProperty p in e.EnumerateObject()) obj.data[p.Name] = Read(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    // In this stub a JSON array becomes an SFSArray only when it holds an object,
                    // and any other array is read as bytes into a ByteArray, which SmartFox's own
                    // JSON reading does not do.
                    if (e.EnumerateArray().Any(i => i.ValueKind == JsonValueKind.Object))
                        return new SFSArray(e.EnumerateArray().Select(i => (SFSObject)Read(i)).ToList());
                    return new ByteArray(e.EnumerateArray().Select(i => i.GetByte()).ToArray());
                case JsonValueKind.Number:
                    return e.GetInt64();
                case JsonValueKind.String:
                    return e.GetString();
                default:
                    return e.ValueKind == JsonValueKind.True;
            }
        }
    }

    public class SFSArray
    {
        List<SFSObject> items;
        public SFSArray(List<SFSObject> items) { this.items = items; }
        public int Size() { return items.Count; }
        public SFSObject GetSFSObject(int index) { return items[index]; }
    }

    public class ByteArray
    {
        public byte[] Bytes;
        public ByteArray(byte[] bytes) { Bytes = bytes; }
        public int Length { get { return Bytes.Length; } }
    }

    public class Room
    {
        public int Id;
        public Room(int id) { Id = id; }
    }

    public class SmartFox
    {
        public List<string> Received = new List<string>();
        public event Action<uint, SFSObject> ExtensionResponse;

        public void Send(uint cmd, SFSObject data) { Receive(cmd + " " + data.ToJson()); }
        public void LeaveRoom(Room room) { Receive("leave " + room.Id); }
        public void Respond(uint cmd, SFSObject data) { ExtensionResponse(cmd, data); }

        void Receive(string request)
        {
            Console.WriteLine("server <- " + request);
            Received.Add(request);
        }
    }
}
