using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Lorririx.API.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetExam.Tests
{
    /// <summary>
    /// The exam service in this process: a listener on 127.0.0.1 and a free port, each client
    /// handed to SocketClientResponse as FmExamServiceControler.TcpListen does. The application
    /// folder is the test output folder (where the service's own files are), with fresh data,
    /// paper and material folders.
    /// </summary>
    public static class Service
    {
        static readonly object gate = new object();
        static bool started;
        public static int Port;
        public static Encoding GB = Encoding.GetEncoding("GB2312");

        public static void Start()
        {
            lock (gate)
            {
                if (started) return;
                SysEnv.AppPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
                SysEnv.PaperPath = SysEnv.AppPath + "\\ExamPage\\";
                SysEnv.DataSourse = "SQLITE";
                SysEnv.ConnString = "";
                SysEnv.ServerIP = "127.0.0.1";
                Reset();
                TcpListener s = new TcpListener(IPAddress.Loopback, 0);
                s.Start();
                Port = ((IPEndPoint)s.LocalEndpoint).Port;
                SysEnv.SocketPort = Port.ToString();
                Thread t = new Thread(() =>
                {
                    while (true)
                    {
                        TcpClient c = s.AcceptTcpClient();
                        Thread r = new Thread(new SocketClientResponse(c).ClientResponse);
                        r.IsBackground = true;
                        r.Start();
                    }
                });
                t.IsBackground = true;
                t.Start();
                started = true;
            }
        }

        /// <summary>Drops the system database and the folders the service writes, so the next use starts fresh.</summary>
        public static void Reset()
        {
            DbMapper.Close();
            foreach (string d in new[] { "ExamPage", "Material", "data_bak", "TEMP" })
                if (Directory.Exists(Path.Combine(SysEnv.AppPath, d))) Directory.Delete(Path.Combine(SysEnv.AppPath, d), true);
            foreach (string f in Directory.GetFiles(Path.Combine(SysEnv.AppPath, "data"), "*.db"))
                File.Delete(f);
            Directory.CreateDirectory(SysEnv.PaperPath);
            Directory.CreateDirectory(Path.Combine(SysEnv.AppPath, "TEMP"));
        }

        /// <summary>Sends one command line and reads the reply to the end of the connection.</summary>
        public static string Send(string line)
        {
            using (TcpClient c = new TcpClient("127.0.0.1", Port))
            {
                NetworkStream ns = c.GetStream();
                byte[] b = GB.GetBytes(line + "\r\n");
                ns.Write(b, 0, b.Length);
                return new StreamReader(ns, GB).ReadToEnd();
            }
        }

        /// <summary>SQL on the system database through the service (DbHandler), as the management program sends it.</summary>
        public static int Exec(params string[] sqls)
        {
            return DbHandler.ExecCommand(sqls);
        }

        public static string Scalar(string sql)
        {
            return DbHandler.ExecuteScalar(sql);
        }
    }
}
