/*
 * Runs the exam service against MariaDB instead of its built-in database. MariaDb is an xUnit
 * class fixture: it creates a uniquely named database and starts the service on it through Centre.
 * On disposal it disposes Centre and drops that database plus every store database listed in
 * Store_List. The facts seed rows directly with Exec, talk to the service over TCP with Send or
 * call library code through Centre.At, and check results with Query. Because one fixture serves
 * the whole class, rows written by one fact stay visible to the others.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Lorririx.API.Common;
using Lorririx.NetExam;
using Lorririx.NetExam.BLL;
using MySqlConnector;
using Xunit;

namespace NetExam.Tests
{
    /// <summary>
    /// A fresh database on the MariaDB at 127.0.0.1 (user netexam, lower_case_table_names=1, as .ci/run sets it up) and ExamService
    /// with DataSourse=MYSQL on it, in its own process on 127.0.0.6:1103. Dropped again at the end.
    /// </summary>
    public sealed class MariaDb : IDisposable
    {
        public const string IP = "127.0.0.6";
        const string Server = "Server=127.0.0.1;User ID=netexam;Password=netexam;";
        /// <summary>
        /// The first 12 hex digits of a new Guid make the name unique per fixture and usable
        /// without quoting.
        /// </summary>
        public readonly string Name = "netexam_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        public readonly Centre Centre;
        readonly string ip;

        public MariaDb() : this(IP) { }

        /// <summary>
        /// Creates the database before Centre starts the service with DataSourse=MYSQL and a
        /// connection string for it. The internal constructor lets a fact start a second service on
        /// another address.
        /// </summary>
        internal MariaDb(string ip)
        {
            this.ip = ip;
            Exec(null, "create database " + Name + " character set utf8mb4");
            Centre = new Centre(ip, "DataSourse", "MYSQL", "ConnString", Server + "Database=" + Name);
        }

        /// <summary>
        /// Fill opens and closes the connection itself. A null db connects without selecting a
        /// database, as show databases needs.
        /// </summary>
        public static DataTable Query(string db, string sql)
        {
            using (MySqlConnection c = new MySqlConnection(Server + (db == null ? "" : "Database=" + db)))
            {
                DataTable t = new DataTable();
                new MySqlDataAdapter(sql, c).Fill(t);
                return t;
            }
        }

        /// <summary>
        /// Runs the statements in order on one connection; the first failure throws and skips the
        /// rest.
        /// </summary>
        public static void Exec(string db, params string[] sqls)
        {
            using (MySqlConnection c = new MySqlConnection(Server + (db == null ? "" : "Database=" + db)))
            {
                c.Open();
                foreach (string sql in sqls) new MySqlCommand(sql, c).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Sends one command to this fixture's service on port 1103 and reads until the service
        /// closes the connection, so every reply is the whole stream.
        /// </summary>
        public string Send(string line)
        {
            using (TcpClient c = new TcpClient(ip, 1103))
            {
                NetworkStream ns = c.GetStream();
                byte[] b = Service.GB.GetBytes(line + "\r\n");
                ns.Write(b, 0, b.Length);
                return new StreamReader(ns, Service.GB).ReadToEnd();
            }
        }

        /// <summary>
        /// Centre is disposed first. Store databases named in Store_List are dropped before the
        /// fixture's own, because the list is read from it.
        /// </summary>
        public void Dispose()
        {
            Centre.Dispose();
            foreach (DataRow r in Query(Name, "select FileName from Store_List where FileName is not null").Rows)
                Exec(null, "drop database if exists `" + r[0] + "`");
            Exec(null, "drop database " + Name);
        }
    }

    public class MySqlTests : IClassFixture<MariaDb>
    {
        readonly MariaDb db;

        /// <summary>
        /// xUnit passes the same MariaDb instance to every fact in this class.
        /// </summary>
        public MySqlTests(MariaDb db)
        {
            this.db = db;
        }

        /// <summary>
        /// Returns the first cell of the first row, or null when the query returns no rows.
        /// </summary>
        object Scalar(string sql)
        {
            DataTable t = MariaDb.Query(db.Name, sql);
            return t.Rows.Count == 0 ? null : t.Rows[0][0];
        }

        [Fact]
        public void Start_CreatesTheSystemTablesInTheConnStringsDatabase()
        {
            // Table names come from the create table lines of the SQLite script. Substring(13)
            // skips "create table " and stops at '(', so "create table Exam_List(" becomes
            // exam_list after lowering, matching MariaDB's names.
            string[] sqlite = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "NetExam.sql"))
                .Where(l => l.StartsWith("create table")).Select(l => l.Substring(13, l.IndexOf('(') - 13).ToLower()).OrderBy(n => n).ToArray();
            string[] tables = MariaDb.Query(db.Name, "show tables").Rows.Cast<DataRow>().Select(r => (string)r[0]).OrderBy(n => n).ToArray();
            Assert.Equal(sqlite, tables);
            // Seed rows must have been copied as well as the tables.
            Assert.Equal("已交卷", Scalar("select Name from Code_OnlineState where ID = '9'"));
            Assert.Equal("超级用户", Scalar("select RoleName from Sys_Role where RoleId = '1'"));
        }

        [Fact]
        public void LoginAndGoin_AnswerFromMariaDb()
        {
            MariaDb.Exec(db.Name, "insert into Stdnt_BaseInfo(StudentId,Name,ExamneeId,CardId) values('m1','王五','pw','110')",
                "insert into Exam_List(ExamId,ExamName,StartDate,EndDate,TimeSpan,StoreId,`Option`) values('ME1','数据库考试','2000-01-01 00:00:00','2999-12-31 00:00:00',60,'S1','x')",
                "insert into Exam_Time(ExamId,ExamTimeId,StartTime) values('ME1',1,'08:00')",
                "insert into Stdnt_ExamInfo(StudentId,ExamId,ExamTimeId,RetryTimes,UsedTime) values('m1','ME1',1,2,15)",
                "insert into Store_List(StoreId,StoreName) values('S1','题库一')");

            // An unknown login yields BAD:-1 and a wrong password BAD:PWDERROR; login by CardId
            // and GOIN by StudentId both return the same DataSet XML.
            Assert.Equal("BAD:-1", db.Send("LOGIN:nobody:pw"));
            Assert.Equal("BAD:PWDERROR", db.Send("LOGIN:m1:wrong"));
            foreach (string line in new[] { "LOGIN:110:pw", "GOIN:m1" })
            {
                DataSet ds = new DataSet();
                ds.ReadXml(new StringReader(db.Send(line)));
                Assert.Equal("王五", ds.Tables["Stdnt_ExamInfo"].Rows[0]["Name"]);
                DataRow exam = ds.Tables["Exam_List"].Rows.Cast<DataRow>().Single();
                Assert.Equal("数据库考试", exam["ExamName"]);
                // The expected 45 is the exam's TimeSpan of 60 less the student's UsedTime of 15.
                Assert.Equal("45", exam["TimeSpan"].ToString());
                Assert.Equal("题库一", ds.Tables["Store_List"].Rows[0]["StoreName"]);
            }
        }

        [Fact]
        public void CreatStore_CreatesAStoreDatabase_AndDelStoreDropsIt()
        {
            // The reply is the new store id, or text containing BAD on failure.
            string id = db.Send("CREATSTORE:admin:P1:题库二");
            Assert.DoesNotContain("BAD", id);
            string name = "Store_" + id;
            Assert.Equal(name, Scalar("select FileName from Store_List where StoreId = '" + id + "'"));
            // The store database gets the six store tables, listed in lower case under the server
            // setting, and a Material folder is created under the service's directory.
            Assert.Equal(new[] { "paper_list", "paper_questions", "rslt_questions", "store_kownpoint", "store_opratestep", "store_questions" },
                MariaDb.Query(name, "show tables").Rows.Cast<DataRow>().Select(r => (string)r[0]).OrderBy(n => n));
            Assert.True(Directory.Exists(Path.Combine(db.Centre.Dir, "Material", "store_" + id)));

            // DELSTORE takes the id and the database name; both the database and the Store_List
            // row must be gone afterwards.
            Assert.Equal("OK", db.Send("DELSTORE:" + id + ":" + name));
            Assert.Empty(MariaDb.Query(null, "show databases like '" + name + "'").Rows);
            Assert.Null(Scalar("select 1 from Store_List where StoreId = '" + id + "'"));
        }

        [Fact]
        public void Uploads_ReplaceOnlyTheSitesOwnRows()
        {
            // Runs the shared site-upload scenario against this service, passing the backtick,
            // MariaDB's identifier quote.
            CentreTests.SiteUploads(MariaDb.IP, '`');
        }

        [Fact]
        public void DownExam_BetweenTwoMariaDbServices_ReplacesTheExam()
        {
            string store = db.Send("CREATSTORE:admin:P1:中心题库");
            // The central service gets a store, a mode with one parameter row, and an exam using
            // both.
            MariaDb.Exec(db.Name, "insert into Mode_List(ModeId,ModeName,StoreId) values('DM1','模式一','" + store + "')",
                "insert into Mode_Param(ModeId,QuesType,Amount,Score) values('DM1','1',1,100)",
                "insert into Exam_List(ExamId,ExamName,StoreId,ModeId) values('DE1','中心考试','" + store + "','DM1')");
            using (MariaDb site = new MariaDb("127.0.0.7"))
            {
                // The second DOWNEXAM repeats the first; counts of 1 show that the exam, mode and
                // store are replaced, not duplicated.
                Assert.Equal("OK", site.Send("DOWNEXAM:" + MariaDb.IP + ":DE1"));
                Assert.Equal("OK", site.Send("DOWNEXAM:" + MariaDb.IP + ":DE1"));
                Assert.Equal("1|1|100|1", MariaDb.Query(site.Name, "select concat_ws('|',(select count(*) from Exam_List where ExamName='中心考试'),"
                    + "(select count(*) from Mode_List where ModeId='DM1'),(select max(Score) from Mode_Param where ModeId='DM1'),"
                    + "(select count(*) from Store_List where StoreName='中心题库'))").Rows[0][0]);
            }
        }

        [Fact]
        public void BracketedNames_RunAsBacktickedNames_LiteralsStay()
        {
            // The bracketed column name must reach MariaDB as a quoted identifier, while '[x]'
            // inside a literal is stored unchanged.
            Assert.Equal(1, Centre.At(MariaDb.IP, () => DbHandler.ExecCommand("insert into Exam_List(ExamId,ExamName,[Option]) values('BE1','[x]','1|0')")));
            Assert.Equal("[x]|1|0", Scalar("select concat_ws('|',ExamName,`Option`) from Exam_List where ExamId='BE1'"));
        }

        [Fact]
        public void SetPassword_MakesTheSuperUser_WhoLogsIn()
        {
            // An empty first argument sets a password for the super user, the Sys_User row with
            // Role 1, whose id is then read back for the login checks.
            Assert.True(Centre.At(MariaDb.IP, () => UserDal.setPassword("", "geheim")));
            string uid = (string)Scalar("select UserId from Sys_User where Role = '1'");
            Assert.True(Centre.At(MariaDb.IP, () => UserDal.Login(uid, "geheim")));
            Assert.False(Centre.At(MariaDb.IP, () => UserDal.Login(uid, "falsch")));
        }

        [Fact]
        public void DatabaseUpgrade_AddsDroppedColumns_AndStudentsStillLogIn()
        {
            MariaDb.Exec(db.Name, "alter table Exam_List drop column RetryTimes");
            // The lambda returns 0 only so that Centre.At has a value to return; the upgrade must
            // add RetryTimes back.
            Centre.At(MariaDb.IP, () => { SchoolLogic.DatabaseUpgrade(); return 0; });
            Assert.Equal(1L, Scalar("select count(*) from information_schema.columns where table_schema = database() and table_name = 'Exam_List' and column_name = 'RetryTimes'"));
            Assert.DoesNotContain("BAD", db.Send("GOIN:m1"));
        }

        [Fact]
        public void SetStatusAndHeartbeat_UpdateTheStudentsStateAndTime()
        {
            MariaDb.Exec(db.Name, "insert into Stdnt_ExamInfo(StudentId,ExamId,OnlineState,RetryTimes,LeaveTime) values('h1','HE1','0',2,'x')");
            string row = "from Stdnt_ExamInfo where StudentId = 'h1'";

            // SETSTATUS replies with an empty stream. State 1 takes RetryTimes from 2 to 1, clears
            // LeaveTime and stores the caller's address as ComputeName.
            Assert.Equal("", db.Send(@"SETSTATUS:HE1\h1\1"));
            Assert.Equal("1|1||127.0.0.1", Scalar("select concat_ws('|',OnlineState,RetryTimes,LeaveTime,ComputeName) " + row));
            // LoginTime must be now, allowing a minute of slack.
            Assert.InRange(Convert.ToInt32(Scalar("select timestampdiff(second,LoginTime,now()) " + row)), 0, 60);

            // LoginTime is pushed 30 minutes back with state 4, so the heartbeat should report a
            // used time of 30 and return the state to 1.
            MariaDb.Exec(db.Name, "update Stdnt_ExamInfo set LoginTime = date_format(now() - interval 30 minute,'%Y-%m-%d %T'), OnlineState = '4' where StudentId = 'h1'");
            Assert.Equal("OK", db.Send(@"HEARTBEAT:HE1\h1").TrimEnd());
            Assert.Equal("1|30", Scalar("select concat_ws('|',OnlineState,UsedTime) " + row));

            // State 9 resets UsedTime to 0 and sets LeaveTime to now; state 3 afterwards is stored
            // as given.
            db.Send(@"SETSTATUS:HE1\h1\9");
            Assert.Equal("9|0", Scalar("select concat_ws('|',OnlineState,UsedTime) " + row));
            Assert.InRange(Convert.ToInt32(Scalar("select timestampdiff(second,LeaveTime,now()) " + row)), 0, 60);
            db.Send(@"SETSTATUS:HE1\h1\3");
            Assert.Equal("3", Scalar("select OnlineState " + row));
        }
    }
}
