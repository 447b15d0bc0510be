/*
 * Client side of the exam service's database protocol. Each call serialises SQL text, table names
 * and parameters into a MessageBody, sends a one-line header "COMMAND:args:length" followed by the
 * payload through SocketClient, and turns the reply into a DataSet, a string or a row count.
 * Overloads without an address use SocketClient.Host and SocketClient.Port. Queries read a RECDATA
 * header and then exactly the announced number of bytes. Every other command returns one reply
 * line, which passes through SocketClient.Check before it is handed back.
 */
using System;
using System.Data;
using System.IO;
using System.Net.Sockets;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 经考试服务(esds 协议：EXEQUERY/EXESCAL/EXECOMM/IMPORT/BACKUPDB/RESTOREDB)访问数据库。
    /// 不带地址的重载连接 SysEnv.ServerIP:SysEnv.SocketPort；服务端返回 BAD: 或连接断开时抛出异常。
    /// </summary>
    public static class DbHandler
    {
        public static DataSet ExecuteQuery(string sql, string tableName)
        {
            return ExecuteQuery(new string[] { sql }, new string[] { tableName });
        }

        public static DataSet ExecuteQuery(string[] sqls, string[] tableNames)
        {
            return ExecuteQuery(SocketClient.Host, SocketClient.Port, sqls, tableNames);
        }

        public static DataSet ExecuteQuery(string serverIP, int port, string[] sqls, string[] tableNames)
        {
            return Query(serverIP, port, null, sqls, tableNames);
        }

        public static DataSet ExecuteQuery(string serverIP, int port, string[] sqls, string[] tableNames, SerialParameter[] p)
        {
            return Query(serverIP, port, null, sqls, tableNames, p);
        }

        //storeId 为 null 时查询系统库，否则查询该题库
        internal static DataSet Query(string serverIP, int port, string storeId, string[] sqls, string[] tableNames, SerialParameter[] p = null)
        {
            MessageBody body = new MessageBody();
            body.StoreId = storeId;
            body.SqlStringCollection = sqls;
            body.TableNameCollection = tableNames;
            body.ParameterList = p;
            byte[] data = Serializer.ToBytes(body);
            // The header carries the payload length, so the server knows how many bytes follow the
            // line. For example, a 512-byte body gives "EXEQUERY:512".
            using (TcpClient client = SocketClient.Send(serverIP, port, "EXEQUERY:" + data.Length, data))
            {
                NetworkStream ns = client.GetStream();
                // The reply header is expected as RECDATA:<length>. Any other first field is
                // thrown as the exception message.
                string[] head = SocketClient.Check(SocketClient.ReadLine(ns)).Split(':');
                if (head[0] != "RECDATA") throw new Exception(head[0]);
                // The announced length limits how many bytes ReadBytes takes from the stream.
                // ConvertToInt32 turns a non-numeric length into 0.
                return DataFormatter.ByteToDataSet(SocketClient.ReadBytes(ns, Func.ConvertToInt32(head[1])));
            }
        }

        public static string ExecuteScalar(string sql)
        {
            return ExecuteScalar(SocketClient.Host, SocketClient.Port, sql, null);
        }

        public static string ExecuteScalar(string sql, SerialParameter[] p)
        {
            return ExecuteScalar(SocketClient.Host, SocketClient.Port, sql, p);
        }

        public static string ExecuteScalar(string serverIP, int port, string sql)
        {
            return ExecuteScalar(serverIP, port, sql, null);
        }

        public static string ExecuteScalar(string serverIP, int port, string sql, SerialParameter[] p)
        {
            return Request(serverIP, port, "EXESCAL", new string[] { sql }, p);
        }

        public static int ExecCommand(string sql)
        {
            return ExecCommand(new string[] { sql });
        }

        //多条语句由服务端作为一批执行，返回影响行数之和
        public static int ExecCommand(string[] sqls)
        {
            // An empty batch is answered locally with 0, and no connection is made.
            if (sqls.Length == 0) return 0;
            // The reply line is the affected-row count as text; Convert.ToInt32 throws if it is
            // not numeric.
            return Convert.ToInt32(Request(SocketClient.Host, SocketClient.Port, "EXECOMM", sqls, null));
        }

        public static int ExecCommand(string sql, SerialParameter[] p)
        {
            return Convert.ToInt32(Request(SocketClient.Host, SocketClient.Port, "EXECOMM", new string[] { sql }, p));
        }

        //导入(插入或替换)到服务端系统库中与 table.TableName 同名的表
        public static int ImportInto(string serverIP, int port, DataTable table)
        {
            byte[] data = Serializer.ToBytes(table);
            // The second field is left empty, so the header is IMPORT::<table>:<length>, for
            // example IMPORT::Sys_User:2048.
            return Convert.ToInt32(Call(serverIP, port, "IMPORT::" + table.TableName + ":" + data.Length, data));
        }

        //服务端备份系统库到 data_bak，成功返回 OK
        public static string BackupSysDataBase()
        {
            // No payload follows; the header alone is BACKUPDB:.
            return Call(SocketClient.Host, SocketClient.Port, "BACKUPDB:", null);
        }

        //用服务端的备份文件(相对应用程序目录，如 \data_bak\x.bak)还原
        public static string RestoreDataBase(string serverRelativeBakFile)
        {
            // Unlike the upload overload, the second field is empty, the third holds the
            // server-side path, and no payload or length follows.
            return Call(SocketClient.Host, SocketClient.Port, "RESTOREDB::" + serverRelativeBakFile, null);
        }

        //上传本地备份到服务端 serverTempFile(\temp\temp.bak 为系统库备份，否则为题库文件名)并还原
        public static string RestoreDataBase(string localBakFile, string serverTempFile)
        {
            byte[] data = File.ReadAllBytes(localBakFile);
            // The whole local file is read into memory and sent after the header
            // RESTOREDB:<serverTempFile>:<length>.
            return Call(SocketClient.Host, SocketClient.Port, "RESTOREDB:" + serverTempFile + ":" + data.Length, data);
        }

        /// <summary>
        /// StoreId is left unset, the form Query uses for the system database, and no table names
        /// are sent.
        /// </summary>
        private static string Request(string serverIP, int port, string command, string[] sqls, SerialParameter[] p)
        {
            MessageBody body = new MessageBody();
            body.SqlStringCollection = sqls;
            body.ParameterList = p;
            byte[] data = Serializer.ToBytes(body);
            return Call(serverIP, port, command + ":" + data.Length, data);
        }

        private static string Call(string serverIP, int port, string command, byte[] data)
        {
            string reply = SocketClient.Call(serverIP, port, command, data);
            SocketClient.Check(reply);
            // Line terminators are stripped so callers can compare the reply with plain values
            // such as OK.
            return reply.TrimEnd('\r', '\n');
        }
    }
}
