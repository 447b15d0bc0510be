/*
 * Talks to the exam service over TCP with one connection per request. Each request is a GB2312
 * command line ending in CRLF, then an optional binary payload once the server answers SENDSQL or
 * TRANSBEGIN, then a reply read to the end of the stream. File downloads use a handshake instead:
 * the server announces RECFILE:name:length, the client answers OK and reads exactly length bytes.
 * ReadLine reads one byte at a time, so binary data after a line stays in the stream for Copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 考试服务客户端：每个请求一个 TCP 连接，命令行及文本应答为 GB2312，默认连接 SysEnv.ServerIP:SysEnv.SocketPort。
    /// 此处的连接与读写方法也供 DbHandler 使用。
    /// </summary>
    public static class SocketClient
    {
        private static readonly Encoding GB = Encoding.GetEncoding("GB2312");

        internal static string Host
        {
            get { return SysEnv.ServerIP; }
        }

        internal static int Port
        {
            // The port is parsed on every access, so a change to SysEnv.SocketPort takes effect on
            // the next call.
            get { return Func.ConvertToInt32(SysEnv.SocketPort); }
        }

        public static string CallRemoteService(string command)
        {
            return Call(Host, Port, command, null);
        }

        //发送 <CMD>:<长度>，收到 SENDSQL 后发送序列化的 MessageBody
        public static string CallRemoteService(string command, MessageBody body)
        {
            byte[] data = Serializer.ToBytes(body);
            // The number after the colon tells the server how many payload bytes to expect; for
            // example, a 512-byte body sends <CMD>:512.
            return Call(Host, Port, command + ":" + data.Length, data);
        }

        public static bool TestConnect(string serverIP, int port)
        {
            try
            {
                // Any failure, such as a refused connection, becomes false. A BAD reply is only
                // text here, not OK, so it also yields false.
                return Call(serverIP, port, "TEST:", null).Trim() == "OK";
            }
            catch
            {
                return false;
            }
        }

        //下载服务端文件(相对应用程序目录)，文件不存在时返回 false
        public static bool CallDownFileService(string serverFile, string localFile)
        {
            using (TcpClient client = Send(Host, Port, "DOWNFILE:" + serverFile, null))
            {
                NetworkStream ns = client.GetStream();
                // The header has the form RECFILE:name:length, so head[2] is the byte count. Any
                // other first line that is not BAD means the file is missing, while a BAD line or
                // a closed connection throws through Check.
                string[] head = Check(ReadLine(ns)).Split(':');
                if (head[0] != "RECFILE") return false;
                ReceiveFile(ns, localFile, long.Parse(head[2]));
                return true;
            }
        }

        //下载服务端目录中的文件到 localWorkPath\serverFolder，返回文件数(服务端没有该目录时为 0)
        public static int CallDownFolderService(string serverIP, int port, string serverFolder, string localWorkPath)
        {
            int count = 0;
            using (TcpClient client = Send(serverIP, port, "DOWNFOLDER:" + serverFolder, null))
            {
                NetworkStream ns = client.GetStream();
                string line;
                // The server sends one RECFILE header per file. The loop ends at the end of the
                // stream or at the first line that is not such a header.
                while ((line = ReadLine(ns)) != null && line.StartsWith("RECFILE:"))
                {
                    string[] head = line.Split(':');
                    // head[1] is the file name inside the served folder, and it is placed under
                    // localWorkPath\serverFolder.
                    ReceiveFile(ns, localWorkPath + "\\" + serverFolder + "\\" + head[1], long.Parse(head[2]));
                    count++;
                }
            }
            return count;
        }

        //应答 RECFILE 后接收文件内容(长度为 0 时服务端不再等待第二次应答)
        private static void ReceiveFile(NetworkStream ns, string fileName, long length)
        {
            // Parent directories are created first, so nested names can be written.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            // This OK asks the server to start sending, so the content must be read in full before
            // the second OK.
            WriteLine(ns, "OK");
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
                Copy(ns, fs, length);
            if (length > 0) WriteLine(ns, "OK");
        }

        #region 连接与读写
        //连接并发送命令行；data 不为空时等待一行应答(SENDSQL/TRANSBEGIN)后发送 data
        internal static TcpClient Send(string ip, int port, string command, byte[] data)
        {
            // The caller owns the returned client and must dispose it. On any failure inside this
            // method the client is closed before the exception is rethrown.
            TcpClient client = new TcpClient(ip, port);
            try
            {
                NetworkStream ns = client.GetStream();
                WriteLine(ns, command);
                if (data != null)
                {
                    // Only these two reply words allow the payload to be sent; any other reply
                    // becomes the exception message.
                    string reply = Check(ReadLine(ns));
                    if (reply != "SENDSQL" && reply != "TRANSBEGIN") throw new Exception(reply);
                    ns.Write(data, 0, data.Length);
                }
                return client;
            }
            catch
            {
                client.Close();
                throw;
            }
        }

        //发送命令并读取余下的全部应答
        internal static string Call(string ip, int port, string command, byte[] data)
        {
            using (TcpClient client = Send(ip, port, command, data))
                return GB.GetString(ReadBytes(client.GetStream(), -1));
        }

        //null 表示连接已断开，BAD: 表示服务端出错
        internal static string Check(string reply)
        {
            if (reply == null) throw new IOException("连接已断开");
            if (reply.StartsWith("BAD")) throw new Exception(reply);
            return reply;
        }

        internal static void WriteLine(Stream s, string line)
        {
            byte[] b = GB.GetBytes(line + "\r\n");
            s.Write(b, 0, b.Length);
        }

        //逐字节读一行，之后的二进制数据留在流中；流结束且无数据时返回 null
        internal static string ReadLine(Stream s)
        {
            List<byte> line = new List<byte>();
            int b;
            while ((b = s.ReadByte()) != -1 && b != '\n') line.Add((byte)b);
            // A last line without '\n' is still returned; only an empty read at the end of the
            // stream gives null.
            if (b == -1 && line.Count == 0) return null;
            return GB.GetString(line.ToArray()).TrimEnd('\r');
        }

        //读取 count 个字节，count 为 -1 时读到流结束
        internal static byte[] ReadBytes(Stream s, int count)
        {
            MemoryStream ms = new MemoryStream();
            Copy(s, ms, count);
            return ms.ToArray();
        }

        private static void Copy(Stream from, Stream to, long count)
        {
            byte[] buff = new byte[1024 * 8];
            while (count != 0)
            {
                // For a positive count, each read is capped at the bytes still owed, so the next
                // message stays in the stream; for example, a count of 10000 reads 8192 bytes and
                // then 1808.
                int got = from.Read(buff, 0, count < 0 ? buff.Length : (int)Math.Min(buff.Length, count));
                // A read that returns 0 means the stream has ended.
                if (got == 0) break;
                to.Write(buff, 0, got);
                if (count > 0) count -= got;
            }
            // Only a fixed count can fall short; reading to the end of the stream (-1) never
            // throws here.
            if (count > 0) throw new IOException("连接已断开");
        }
        #endregion
    }
}
