/*
 * Converts objects to and from two formats: JSON text through DataContractJsonSerializer in UTF-8,
 * and byte arrays through BinaryFormatter. The JSON pair needs the same T on both sides. The
 * binary pair returns whatever type was written, and BytesToMessage casts that result to
 * MessageBody, throwing InvalidCastException when the bytes hold another type.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 对象序列化：BinaryFormatter(消息体、DataTable、DataSet)与JSON(RegInfo)
    /// </summary>
    public static class Serializer
    {
        public static string Serialize<T>(T obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(ms, obj);
                // ToArray copies only the bytes that were written, not the spare capacity of the
                // buffer.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static T Deserialize<T>(string json)
        {
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
            }
        }

        public static byte[] ToBytes(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        public static object BytesToObject(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                return new BinaryFormatter().Deserialize(ms);
            }
        }

        public static MessageBody BytesToMessage(byte[] data)
        {
            return (MessageBody)BytesToObject(data);
        }
    }
}
