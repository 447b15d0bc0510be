/*
 * Runs a second copy of the service as a separate process to act as the exam centre, and tests the
 * commands a site sends to it through the in-process service. Centre copies the executables,
 * libraries, config and SQL scripts from the test output into a temporary folder. It then rewrites
 * the config's appSettings for its IP, socket port 1103 and a free web port, starts the program
 * under mono and waits until the port answers. Call and At point SysEnv at the centre only for one
 * call, because SocketClient takes its target from SysEnv. CentreTests shares one Centre through
 * IClassFixture, while ProctorTests plays exam terminals by listening on other loopback addresses
 * and talking through Conn.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;
using Xunit;

namespace NetExam.Tests
{
    /// <summary>
    /// The exam centre: ExamService.exe from the test output, copied to its own folder (own database),
    /// configured for 127.0.0.2:1103 and run in its own process.
    /// </summary>
    public sealed class Centre : IDisposable
    {
        public const string IP = "127.0.0.2";
        /// <summary>
        /// A new GUID per instance gives every centre its own folder, and with it its own database.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "centre_" + Guid.NewGuid().ToString("N"));
        readonly string host;
        Process proc;

        /// <summary>
        /// xUnit needs this parameterless constructor to build the class fixture on the default
        /// address.
        /// </summary>
        public Centre() : this(IP) { }

        /// <summary>A service on <paramref name="ip"/>:1103 with extra appSettings given as key, value, key, value...</summary>
        internal Centre(string ip, params string[] settings)
        {
            Service.Start();
            host = ip;
            Directory.CreateDirectory(Path.Combine(Dir, "data"));
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string f in Directory.GetFiles(bin).Where(f => f.EndsWith(".exe") || f.EndsWith(".dll") || f.EndsWith(".exe.config")))
                File.Copy(f, Path.Combine(Dir, Path.GetFileName(f)));
            foreach (string f in Directory.GetFiles(Path.Combine(bin, "data"), "*.sql"))
                File.Copy(f, Path.Combine(Dir, "data", Path.GetFileName(f)));

            string config = Path.Combine(Dir, "ExamService.exe.config");
            XmlDocument doc = new XmlDocument();
            doc.Load(config);
            // Binding port 0 lets the system pick a free port. The listener is stopped at once and
            // only its number is kept, for WebHostPort.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string webPort = ((IPEndPoint)free.LocalEndpoint).Port.ToString();
            free.Stop();
            // The extra settings follow the defaults and are applied afterwards, so they can
            // override them. Every key must already exist as an add element in the config,
            // otherwise the cast gives null and SetAttribute throws.
            string[] kv = new[] { "ServerIP", ip, "SocketPort", "1103", "WebHostPort", webPort }.Concat(settings).ToArray();
            for (int i = 0; i < kv.Length; i += 2)
                ((XmlElement)doc.SelectSingleNode("//appSettings/add[@key='" + kv[i] + "']")).SetAttribute("value", kv[i + 1]);
            doc.Save(config);

            Launch(ip);
        }

        /// <summary>Starts ExamService.exe in <see cref="Dir"/>, with extra environment variables given as name, value, name, value...</summary>
        void Launch(string ip, params string[] env)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "ExamService.exe") { WorkingDirectory = Dir, UseShellExecute = false };
            // MONO_IOMAP=all makes Mono ignore case and backslashes in file paths.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["HOME"] = Dir;   // its desktop shortcut lands here
            // Extra variables are set after the defaults and can replace them.
            for (int i = 0; i < env.Length; i += 2) psi.EnvironmentVariables[env[i]] = env[i + 1];
            proc = Process.Start(psi);
            // The loop polls every 250 ms, at most 240 times, for about a minute. It does not fail
            // by itself when the port never opens; the CentreTests constructor asserts the
            // connection.
            for (int i = 0; i < 240 && !SocketClient.TestConnect(ip, 1103); i++) Thread.Sleep(250);
        }

        /// <summary>Stops the centre's process and starts it again on the same folder.</summary>
        internal void Restart(params string[] env)
        {
            Stop();
            // The address comes from the constructor, so a restart listens where the first launch
            // did.
            Launch(host, env);
        }

        /// <summary>Sends a command to the centre through SocketClient (its default target is SysEnv).</summary>
        public static string Call(string command, MessageBody body = null)
        {
            // A null body picks the overload without a MessageBody.
            return At(IP, () => body == null ? SocketClient.CallRemoteService(command) : SocketClient.CallRemoteService(command, body));
        }

        /// <summary>Runs a client call (SocketClient, DbHandler, the management program's logic) against the service on <paramref name="ip"/>:1103.</summary>
        internal static T At<T>(string ip, Func<T> call)
        {
            // Both values are restored in finally, so SysEnv points back at the local service even
            // when the call throws.
            string oldIp = SysEnv.ServerIP, port = SysEnv.SocketPort;
            SysEnv.ServerIP = ip;
            SysEnv.SocketPort = "1103";
            try { return call(); }
            finally { SysEnv.ServerIP = oldIp; SysEnv.SocketPort = port; }
        }

        public static void Exec(string storeId, params string[] sqls)
        {
            // A null StoreId runs the statements on the centre's main database, while a store id
            // runs them in that store, as the tests use it.
            Call("EXECOMM", new MessageBody { StoreId = storeId, SqlStringCollection = sqls });
        }

        public void Dispose()
        {
            Stop();
            // A failure to delete the folder is ignored.
            try { Directory.Delete(Dir, true); } catch { }
        }

        void Stop()
        {
            // the centre starts WelrovoWebServer as its child: end it too
            foreach (string d in Directory.GetDirectories("/proc"))
            {
                try
                {
                    string stat = File.ReadAllText(d + "/stat");
                    if (stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1] == proc.Id.ToString())
                        Process.GetProcessById(int.Parse(Path.GetFileName(d))).Kill();
                }
                catch { }
            }
            proc.Kill();
            proc.WaitForExit();
        }
    }

    public class CentreTests : IClassFixture<Centre>
    {
        readonly Centre centre;

        public CentreTests(Centre c)
        {
            // The constructor reconnects each test to the shared centre after resetting the local
            // service, and fails early when the centre is not listening.
            centre = c;
            Service.Start();
            Service.Reset();
            Assert.True(SocketClient.TestConnect(Centre.IP, 1103));
        }

        [Fact]
        public void DownExam_BringsTheCentresExamModeAndStore()
        {
            // CREATSTORE answers with the new store's id, which the modes, exams, questions and
            // material below all use.
            string storeId = Centre.Call("CREATSTORE:admin:P1:中心题库");
            Centre.Exec(null, "replace into Mode_List(ModeId,ModeName,StoreId) values('M1','模式一','" + storeId + "')",
                "replace into Mode_Param(ModeId,QuesType,Amount,Score) values('M1','1',1,100)",
                "replace into Exam_List(ExamId,ExamName,StoreId,ModeId) values('E1','中心考试','" + storeId + "','M1')");
            Centre.Exec(storeId, "insert into Store_Questions(QuesId,Descript,QuesType) values(7,'题目七','1')",
                "insert into Paper_List(PaperId,ModeId) values('P1','M1')");
            // 9000 patterned bytes are placed in the centre's material folder, so DOWNEXAM must
            // copy material files byte for byte as well as the tables.
            byte[] pic = Enumerable.Range(0, 9000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(centre.Dir, "Material", "store_" + storeId, "pic.png"), pic);

            Assert.Equal("OK", Service.Send("DOWNEXAM:" + Centre.IP + ":E1"));

            Assert.Equal("中心考试", DbHandler.ExecuteScalar("select ExamName from Exam_List where ExamId='E1'"));
            Assert.Equal(storeId, DbHandler.ExecuteScalar("select StoreId from Mode_List where ModeId='M1'"));
            Assert.Equal("100", DbHandler.ExecuteScalar("select cast(Score as integer) from Mode_Param where ModeId='M1'"));
            Assert.Equal("中心题库", DbHandler.ExecuteScalar("select StoreName from Store_List where StoreId='" + storeId + "'"));
            DataSet store = new QuestionStoreDacRemote(storeId).ExecuteQuery("127.0.0.1", Service.Port,
                new[] { "select Descript from Store_Questions", "select PaperId from Paper_List" }, new[] { "Store_Questions", "Paper_List" });
            Assert.Equal("题目七", store.Tables["Store_Questions"].Rows.Cast<DataRow>().Single()[0]);
            Assert.Equal("P1", store.Tables["Paper_List"].Rows.Cast<DataRow>().Single()[0]);
            Assert.Equal(pic, File.ReadAllBytes(Path.Combine(SysEnv.AppPath, "Material", "store_" + storeId, "pic.png")));

            // an exam id with a quote
            Centre.Exec(null, "replace into Exam_List(ExamId,ExamName,StoreId,ModeId) values('E''2','二考','" + storeId + "','M1')");
            Assert.Equal("OK", Service.Send("DOWNEXAM:" + Centre.IP + ":E'2"));
            Assert.Equal("二考", DbHandler.ExecuteScalar("select ExamName from Exam_List where ExamId='E''2'"));
        }

        [Fact]
        public void UpResult_SendsTheExamsResultsToTheCentre()
        {
            // Without result rows for the exam, the command returns this message instead of OK.
            Assert.Equal("所选择的考试没有成绩数据哦~~", Service.Send("UPRESULT:" + Centre.IP + ":E9"));
            DbHandler.ExecCommand("insert into Rslt_List(SchoolId,StudentId,Name,ExamId,TotalScore) values('S1','s1','张三','E9',88)");
            Assert.Equal("OK", Service.Send("UPRESULT:" + Centre.IP + ":E9"));
            Assert.Equal("张三:88", DbHandler.ExecuteScalar(Centre.IP, 1103, "select Name||':'||cast(TotalScore as integer) from Rslt_List where ExamId='E9'"));
        }

        [Fact]
        public void Upload_SendsATableToTheCentre()
        {
            // An empty local table is refused with a message rather than sent.
            Assert.Equal("无数据用于上报。", Service.Send("UPLOAD:" + Centre.IP + ":Stdnt_BaseInfo"));
            DbHandler.ExecCommand("insert into Stdnt_BaseInfo(StudentId,Name,SchoolId) values('u1','李四','S1')");
            Assert.Equal("OK", Service.Send("UPLOAD:" + Centre.IP + ":Stdnt_BaseInfo"));
            Assert.Equal("李四", DbHandler.ExecuteScalar(Centre.IP, 1103, "select Name from Stdnt_BaseInfo where StudentId='u1'"));
        }

        [Fact]
        public void Uploads_ReplaceOnlyTheSitesOwnRows()
        {
            SiteUploads(Centre.IP, ']');
        }

        /// <summary>
        /// Two sites whose school rows have the centre's own row id upload them (one twice), then one exam's
        /// results twice; an IMPORT table name holding the closing quote <paramref name="close"/> stays one name.
        /// </summary>
        internal static void SiteUploads(string ip, char close)
        {
            // Reads one value from the centre at ip:1103.
            Func<string, string> centre = sql => DbHandler.ExecuteScalar(ip, 1103, sql);
            DataTable own = new DataTable("Schl_BaseInfo");
            own.Columns.Add("SchoolId");
            own.Columns.Add("SchoolName");
            own.Rows.Add("C0", "考试中心");
            Assert.Equal(1, DbHandler.ImportInto(ip, 1103, own));
            string id = centre("select Id from Schl_BaseInfo where SchoolId='C0'");
            foreach (string site in new[] { "P1", "P2" })
            {
                Service.Reset();
                // Reset between sites gives each site a fresh database, and both insert the
                // centre's own row id for their school. The centre ends with C0 untouched, P1 as
                // 考点 and P2 renamed to 二中考点, three rows in all, so uploads match by SchoolId and
                // not by Id.
                DbHandler.ExecCommand("insert into Schl_BaseInfo(Id,SchoolId,SchoolName) values(" + id + ",'" + site + "','考点')");
                Assert.Equal("OK", Service.Send("UPLOAD:" + ip + ":Schl_BaseInfo"));
            }
            DbHandler.ExecCommand("update Schl_BaseInfo set SchoolName='二中考点'");
            Assert.Equal("OK", Service.Send("UPLOAD:" + ip + ":Schl_BaseInfo"));
            Assert.Equal(new[] { "考试中心", "考点", "二中考点", "3" }, new[] { "SchoolName where Id=" + id, "SchoolName where SchoolId='P1'",
                "SchoolName where SchoolId='P2'", "count(*) where SchoolId in ('C0','P1','P2')" }.Select(s => centre("select " + s.Replace(" where", " from Schl_BaseInfo where"))));

            DbHandler.ExecCommand(new[] { "insert into Rslt_List(StudentId,Name,ExamId,TotalScore) values('s1','张三','EU',88)",
                "insert into Rslt_List(StudentId,Name,ExamId,TotalScore) values('s2','李四','EU',70)" });
            Assert.Equal("OK", Service.Send("UPRESULT:" + ip + ":EU"));
            // Sending the same two results twice leaves two rows at the centre, not four.
            Assert.Equal("OK", Service.Send("UPRESULT:" + ip + ":EU"));
            Assert.Equal("2", centre("select count(*) from Rslt_List where ExamId='EU'"));

            // The table name holds the closing quote character followed by a second statement. The
            // import must throw, and Sys_Role must still count 3, so the delete never ran.
            DataTable evil = new DataTable("Stdnt_Group" + close + " where 1=0; delete from Sys_Role; -- ");
            evil.Columns.Add("GroupId");
            evil.Rows.Add("g1");
            Assert.ThrowsAny<Exception>(() => DbHandler.ImportInto(ip, 1103, evil));
            Assert.Equal("3", centre("select count(*) from Sys_Role"));
        }

        [Fact]
        public void GetAudit_AsksTheCentre_AndFailsWhenNoCentreAnswers()
        {
            Centre.Exec(null, "insert into Schl_BaseInfo(SchoolId,SchoolName,AuditFlag) values('S7','七中',1)");
            // GETAUDIT returns the school's AuditFlag. An unknown school gives an empty string, a
            // quoted id works, and an address with no centre gives BAD:.
            Assert.Equal("1", Service.Send("GETAUDIT:" + Centre.IP + ":S7"));
            Assert.Equal("", Service.Send("GETAUDIT:" + Centre.IP + ":S8"));
            Centre.Exec(null, "insert into Schl_BaseInfo(SchoolId,SchoolName,AuditFlag) values('S''9','九中',2)");
            Assert.Equal("2", Service.Send("GETAUDIT:" + Centre.IP + ":S'9"));
            Assert.StartsWith("BAD:", Service.Send("GETAUDIT:127.0.0.9:S7"));
        }
    }

    public class ProctorTests
    {
        public ProctorTests()
        {
            Service.Start();
            Service.Reset();
        }

        static Task<T> Terminal<T>(string ip, int port, Func<Conn, T> talk)
        {
            // The listener is started before the task is returned, so it already accepts when the
            // service connects. It takes one connection, runs talk and stops.
            TcpListener l = new TcpListener(IPAddress.Parse(ip), port);
            l.Start();
            return Task.Run(() =>
            {
                try { using (Conn c = new Conn(l.AcceptTcpClient())) return talk(c); }
                finally { l.Stop(); }
            });
        }

        [Fact]
        public async Task Warning_ReachesTheTerminal_AndReportsAnUnreachableOne()
        {
            Task<string> got = Terminal("127.0.0.3", 2001, c => c.Line());
            // The service connects to the terminal's port 2001 and sends the line WARNING. An
            // address with no listener makes it answer BAD:.
            Assert.Equal("OK", SocketClient.CallRemoteService("WARNING", new MessageBody { SqlStringCollection = new[] { "127.0.0.3" } }));
            Assert.Equal("WARNING", await got);
            Assert.StartsWith("BAD:", SocketClient.CallRemoteService("WARNING", new MessageBody { SqlStringCollection = new[] { "127.0.0.5" } }));
        }

        [Fact]
        public void ClsExam_ClosesTheListedRows()
        {
            DbHandler.ExecCommand(new[] {
                "insert into Stdnt_ExamInfo(Id,StudentId,ExamId,OnlineState,ComputeName) values(1,'a','E1','1','pc1')",
                "insert into Stdnt_ExamInfo(Id,StudentId,ExamId,OnlineState,ComputeName) values(2,'b','E1','1','pc2')",
                "insert into Stdnt_ExamInfo(Id,StudentId,ExamId,OnlineState,ComputeName) values(3,'c','E1','1','pc3')" });
            // StoreId carries the exam id and the list carries row Ids. Rows 1 and 2 get state 3
            // with no computer, and row 3 is untouched.
            Assert.Equal("OK", SocketClient.CallRemoteService("CLSEXAM", new MessageBody { StoreId = "E1", SqlStringCollection = new[] { "1", "2" } }));
            DataTable t = DbHandler.ExecuteQuery("select OnlineState||':'||ComputeName from Stdnt_ExamInfo order by Id", "s").Tables[0];
            Assert.Equal(new[] { "3:", "3:", "1:pc3" }, t.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }

        [Fact]
        public async Task Monitor_RelaysTheTerminalsImageToTheProctor()
        {
            byte[] img = Enumerable.Range(0, 30000).Select(i => (byte)(i % 251)).ToArray();
            Task<string> terminal = Terminal("127.0.0.4", 8686, c =>
            {
                string start = c.Line();
                c.Write("IMGINFO|" + img.Length);
                string go = c.Line();
                c.Write(img);
                return start + go + c.Line();
            });
            using (Conn proctor = new Conn("MONITOR:127.0.0.4"))
            {
                // The proctor gets the size line, acknowledges it, reads exactly that many bytes
                // and acknowledges again. After that the service closes with nothing more to read.
                Assert.Equal("IMGINFO|" + img.Length, proctor.Line());
                proctor.Write("OK");
                Assert.Equal(img, proctor.Bytes(img.Length));
                proctor.Write("OK");
                Assert.Equal("012", await terminal);
                Assert.Equal("", proctor.Rest());
            }
        }

        [Fact]
        public void SendVideo_StoresTheCaptureInTheStudentsExamFolder()
        {
            string dir = Path.Combine(SysEnv.AppPath, "ExamPage", "E1", "s1");
            Directory.CreateDirectory(dir);
            byte[] cap = Enumerable.Range(0, 12000).Select(i => (byte)(i % 13)).ToArray();
            // The command carries exam, student and byte count, separated by backslashes. The
            // service acknowledges with SENDVIDEO and then reads the bytes, which end up as s1.bmp
            // and one further s1_*.bmp copy.
            using (Conn c = new Conn("SENDVIDEO:E1\\s1\\" + cap.Length))
            {
                Assert.Equal("SENDVIDEO", c.Line());
                c.Write(cap);
                c.Rest();
            }
            Assert.Equal(cap, File.ReadAllBytes(Path.Combine(dir, "s1.bmp")));
            Assert.Equal(cap, File.ReadAllBytes(Directory.GetFiles(dir, "s1_*.bmp").Single()));
        }

        [Fact]
        public void Regist_CountsStudentsThroughTheService()
        {
            int capacity = SysEnv.PersonCapacity;
            // With capacity 2 and r0 already stored, r1 is accepted ("1") and r2 is refused ("0"),
            // leaving two students. The capacity is restored in finally.
            SysEnv.PersonCapacity = 2;
            try
            {
                DbHandler.ExecCommand("insert into Stdnt_BaseInfo(StudentId,Name) values('r0','甲')");
                Assert.Equal("1", Service.Send("REGIST:r1:乙:男:G1:pw"));
                Assert.Equal("0", Service.Send("REGIST:r2:丙:女:G1:pw"));
                Assert.Equal("2", DbHandler.ExecuteScalar("select count(*) from Stdnt_BaseInfo"));
            }
            finally
            {
                SysEnv.PersonCapacity = capacity;
            }
        }
    }
}
