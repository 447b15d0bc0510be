/*
 * Pairs an SQL parameter name with its value in a serializable form, so parameters can travel
 * inside a MessageBody.
 */
using System;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 可序列化的SQL参数(名称形如 @xxx)，随 MessageBody 在网络上传送
    /// </summary>
    [Serializable]
    public class SerialParameter
    {
        public SerialParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
