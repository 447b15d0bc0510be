/*
 * Thin wrappers that turn a DataSet into bytes and back through Serializer; DbHandler uses
 * ByteToDataSet to decode query replies.
 */
using System.Data;

namespace Lorririx.API.Common
{
    /// <summary>
    /// DataSet 与字节流互转(BinaryFormatter)
    /// </summary>
    public static class DataFormatter
    {
        public static byte[] DataSetToByte(DataSet ds)
        {
            return Serializer.ToBytes(ds);
        }

        public static DataSet ByteToDataSet(byte[] data)
        {
            return (DataSet)Serializer.BytesToObject(data);
        }
    }
}
