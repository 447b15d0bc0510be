/*
 * Checks the service's hosting side: the service started from its build output (folders, database,
 * licence replies, the web host and its desktop link) and the tray form's controls. The tray tests
 * start the form's private listener and grading loops on their own threads through reflection,
 * drive its menu handlers, and observe the effects over TCP, in the log file and in SysEnv. Every
 * test that changes shared settings or starts a thread restores or aborts it in a finally block,
 * so later tests see the defaults.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Lorririx.API.Common;
using Lorririx.NetExam;
using Xunit;

namespace NetExam.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Starts the shared in-process service before every test.
        /// </summary>
        public ServiceTests()
        {
            Service.Start();
        }

        [Fact]
        public void ServiceStartsFromItsBuildOutput()
        {
            // The directory checks show that starting from the build output creates the paper and
            // temp folders and the database.
            using (Centre c = new Centre())
            {
                Assert.True(Directory.Exists(Path.Combine(c.Dir, "ExamPage")));
                Assert.True(Directory.Exists(Path.Combine(c.Dir, "TEMP")));
                Assert.True(File.Exists(Path.Combine(c.Dir, "data", "NetExam.db")));
                Assert.Equal("OK", Centre.Call("TEST:").Trim());
                // An unregistered install reports IsReg false in its JSON reply.
                Assert.Contains("\"IsReg\":false", Centre.Call("CHKLIC:"));
                // A client version below the current one gets UPDATED. A version far above it gets
                // BAD:0.
                Assert.Equal("UPDATED", Centre.Call("GETLIC:x:0.0.0.1").Trim());
                Assert.Equal("BAD:0", Centre.Call("GETLIC:x:99.0.0.0"));

                XmlDocument config = new XmlDocument();
                config.Load(Path.Combine(c.Dir, "ExamService.exe.config"));
                // The web port is read from the deployed configuration file, not from SysEnv.
                string port = config.SelectSingleNode("//add[@key='WebHostPort']/@value").Value;
                string name = Path.GetFileName(c.Dir) + ".txt";
                // The file is written in the parent of the service folder. Serving it by name
                // proves that folder is the web root.
                File.WriteAllText(Path.Combine(Path.GetDirectoryName(c.Dir), name), "served");
                try
                {
                    string url = "http://" + Centre.IP + ":" + port + "/";
                    string body = null;
                    // The web host may still be starting, so a failed download is retried up to 40
                    // times at 250 ms intervals.
                    for (int i = 0; i < 40 && body == null; i++)
                    {
                        try { body = new WebClient().DownloadString(url + name); } catch (WebException) { Thread.Sleep(250); }
                    }
                    Assert.Equal("served", body);
                    string link = File.ReadAllText(Path.Combine(c.Dir, "Desktop", "Web考试终端.url"));
                    Assert.Contains("URL=" + url, link);
                }
                finally
                {
                    // Removes the served file even when the assertions fail.
                    File.Delete(Path.Combine(Path.GetDirectoryName(c.Dir), name));
                }
            }
        }

        [Fact]
        public void TrayStopRefusesConnectionsAndStartAcceptsThemAgain()
        {
            // Kept here so the finally block can restore the shared port.
            string port = SysEnv.SocketPort;
            FmExamServiceControler fm = new FmExamServiceControler();
            // the listener thread as FmExamServiceControler_Load starts it
            SysEnv.ServerIP = "127.0.0.5";
            SysEnv.SocketPort = "11035";
            // The listener thread is stored in the form's private field so that the stop and start
            // handlers act on it.
            FieldInfo field = typeof(FmExamServiceControler).GetField("listenThread", BindingFlags.NonPublic | BindingFlags.Instance);
            ThreadStart listen = (ThreadStart)Delegate.CreateDelegate(typeof(ThreadStart), fm, "TcpListen");
            Thread t = new Thread(listen);
            t.IsBackground = true;
            field.SetValue(fm, t);
            t.Start();
            try
            {
                // Waits up to about four seconds for the listener to accept connections.
                for (int i = 0; i < 40 && !SocketClient.TestConnect(SysEnv.ServerIP, 11035); i++) Thread.Sleep(100);
                Assert.Equal("OK", Ask(5000));
                UI.Call(fm, "miStop_Click");
                // After a stop, a TEST request must go unanswered within 1.5 seconds.
                Assert.Null(Ask(1500));
                UI.Call(fm, "miStart_Click");
                Assert.Equal("OK", Ask(5000));
                // a listener on an address in use is reported, and the process goes on
                Assert.StartsWith("服务加载失败", Assert.Single(UI.Answer(() => listen())));
            }
            finally
            {
                // Aborts the listener and restores the shared address and port, even when an
                // assert fails.
                t.Abort();
                fm.Dispose();
                SysEnv.ServerIP = "127.0.0.1";
                SysEnv.SocketPort = port;
            }
        }

        [Fact]
        public void TrayGrading_APaperThatFailsIsLogged_AndTheGradingThreadGoesOn()
        {
            FmExamServiceControler fm = new FmExamServiceControler();
            // Runs the form's grading loop on a background thread, as the tray form itself would.
            Thread t = new Thread((ThreadStart)Delegate.CreateDelegate(typeof(ThreadStart), fm, "MessageQueueListen"));
            t.IsBackground = true;
            t.Start();
            try
            {
                string log = Path.Combine(SysEnv.AppPath, "SelvaVioExamService.log");
                File.Delete(log);
                foreach (string s in new[] { "S8", "S9" })   // committed stubs that are gone
                    MessageQueue.Send(new MessageContent("E9_" + s, Path.Combine(SysEnv.PaperPath, "E9", s, "Stub_" + s + ".epp")));
                // The second stub appears in the log only after the first failure was handled, so
                // finding it shows the loop went on past the first failure.
                for (int i = 0; i < 50 && !(File.Exists(log) && File.ReadAllText(log).Contains("Stub_S9")); i++) Thread.Sleep(100);
                Assert.Contains("试卷评分失败", File.ReadAllText(log));
                Assert.Contains("Stub_S9", File.ReadAllText(log));
                Assert.True(t.IsAlive);
            }
            finally
            {
                t.Abort();
                fm.Dispose();
            }
        }

        [Fact]
        public void SettingsMenus_SaveTheDataSourceAndTheBindAddress()
        {
            string port = SysEnv.SocketPort;
            FmExamServiceControler fm = new FmExamServiceControler();
            try
            {
                // The dialog's fields are filled and its OK handler is invoked without showing the
                // form to anyone.
                UI.Answer(() => UI.Call(fm, "mniSetDataSource_Click"), f =>
                {
                    UI.Field<ComboBox>(f, "cmbSource").SelectedItem = "MYSQL";
                    UI.Field<TextBox>(f, "txtConn").Text = "Server=127.0.0.1;Database=netexam";
                    UI.Call(f, "btnOK_Click");
                });
                // Reloading from the configuration shows the values were written there, not merely
                // held in SysEnv.
                ConfigHelper.getConnectionString();
                Assert.Equal("MYSQL", SysEnv.DataSourse);
                Assert.Equal("Server=127.0.0.1;Database=netexam", SysEnv.ConnString);

                UI.Answer(() => UI.Call(fm, "mniSetBindIP_Click"), f =>
                {
                    UI.Field<TextBox>(f, "txtIP").Text = "127.0.0.9";
                    UI.Field<TextBox>(f, "txtPort").Text = "2103";
                    UI.Call(f, "btnOK_Click");
                });
                // The same reload check applies to the bind address and port.
                ConfigHelper.getLocalIP();
                Assert.Equal("127.0.0.9", SysEnv.ServerIP);
                Assert.Equal("2103", SysEnv.SocketPort);
            }
            finally
            {
                // Puts back the SQLite source and the loopback address with the original port,
                // whatever the asserts did.
                ConfigHelper.setConnectionString("SQLITE", "");
                ConfigHelper.setLocalIP("127.0.0.1", port);
                fm.Dispose();
            }
        }

        /// <summary>TEST: on a fresh connection; null when no answer comes within the timeout.</summary>
        static string Ask(int timeout)
        {
            using (TcpClient c = new TcpClient(SysEnv.ServerIP, int.Parse(SysEnv.SocketPort)))
            {
                // A read that exceeds the timeout throws an IOException, which is turned into
                // null. A connection closed without any reply also gives null.
                c.ReceiveTimeout = timeout;
                NetworkStream ns = c.GetStream();
                byte[] b = Encoding.ASCII.GetBytes("TEST:\r\n");
                ns.Write(b, 0, b.Length);
                try { return new StreamReader(ns).ReadLine(); }
                catch (IOException) { return null; }
            }
        }
    }
}
