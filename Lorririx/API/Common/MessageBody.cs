/*
 * Carries one request to the exam service: the target store, the SQL statements, the result table
 * names and the parameters, all sent as serialized bytes by SocketClient.
 */
using System;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 客户端与考试服务之间传送的消息体(BinaryFormatter)
    /// </summary>
    [Serializable]
    public class MessageBody
    {
        //null 表示系统库，否则为题库编号
        public string StoreId { get; set; }

        public string[] SqlStringCollection { get; set; }

        public string[] TableNameCollection { get; set; }

        public SerialParameter[] ParameterList { get; set; }
    }
}
