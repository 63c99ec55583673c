/*
 * TNet core types: a reflected method cached with a byte id, target object and parameters; a
 * datagram pairing a buffer with the sender's endpoint; binary and DataNode serialization
 * contracts; and message targets.
 */
using System.IO;
using System.Net;
using System.Reflection;

namespace TNet
{
    public struct CachedFunc
    {
        public byte id;
        public object obj;
        public MethodInfo func;
        public ParameterInfo[] parameters;
    }

    public struct Datagram
    {
        public Buffer buffer;
        public IPEndPoint ip;
    }

    public interface IBinarySerializable
    {
        void Serialize(BinaryWriter writer);
        void Deserialize(BinaryReader reader);
    }

    public interface IDataNodeSerializable
    {
        void Serialize(DataNode node);
        void Deserialize(DataNode node);
    }

    /// <summary>
    /// The Saved variants sit next to All and Others.
    /// </summary>
    public enum Target
    {
        All,
        AllSaved,
        Others,
        OthersSaved,
        Host,
        Broadcast,
        Admin
    }
}
