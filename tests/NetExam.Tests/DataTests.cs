/*
 * Drives the exam service's data commands over raw TCP and checks their replies and their effects
 * in the database. The areas covered are system-database commands, bulk import, question-store
 * create, attach, copy and delete, store import and random picks, registration, and concurrent
 * writes. Every command that carries a body goes through Call: it sends a header line holding the
 * payload length, waits for SENDSQL, writes the serialized payload, and reads until the server
 * closes. Text and Data then decode that reply as plain text or as a RECDATA-framed DataSet. Exec,
 * Batch, Scalar and Query wrap Call for EXECOMM, EXESCAL and EXEQUERY, where a null StoreId means
 * the system database, while one-line commands use Service.Send.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Lorririx.API.Common;
using Xunit;

namespace NetExam.Tests
{
    /// <summary>
    /// The service's data commands (system database, question stores, self-registration), each
    /// spoken over the raw protocol; bodies are written with the library's Serializer.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Start and then Reset run before every
        /// test; the exact counts asserted below, such as 3 or 40, count only rows that the test
        /// itself inserts.
        /// </summary>
        public DataTests()
        {
            Service.Start();
            Service.Reset();
        }

        #region helpers
        /// <summary>
        /// Reads one byte at a time up to '\n' or the end of the stream, so no byte past the line
        /// is taken from the socket; a trailing '\r' is dropped, and a stream closed at once yields
        /// an empty string.
        /// </summary>
        static string ReadLine(NetworkStream ns)
        {
            List<byte> b = new List<byte>();
            int c;
            while ((c = ns.ReadByte()) >= 0 && c != '\n') b.Add((byte)c);
            return Service.GB.GetString(b.ToArray()).TrimEnd('\r');
        }

        /// <summary>Sends "head" ({0} = payload length), waits for SENDSQL, writes the payload and returns the raw reply.</summary>
        static byte[] Call(string head, object payload)
        {
            // Serialized first because its byte length goes into the header: for a 120-byte body,
            // "EXECOMM:{0}" becomes "EXECOMM:120".
            byte[] data = Serializer.ToBytes(payload);
            using (TcpClient c = new TcpClient("127.0.0.1", Service.Port))
            {
                NetworkStream ns = c.GetStream();
                byte[] h = Service.GB.GetBytes(string.Format(head, data.Length) + "\r\n");
                ns.Write(h, 0, h.Length);
                // The payload is written only after the server answers SENDSQL; any other first
                // line fails the test here.
                Assert.Equal("SENDSQL", ReadLine(ns));
                ns.Write(data, 0, data.Length);
                MemoryStream ms = new MemoryStream();
                // Reads until the server closes the connection, so the reply carries no length of
                // its own apart from the RECDATA header that Data checks.
                ns.CopyTo(ms);
                return ms.ToArray();
            }
        }

        static string Text(byte[] reply)
        {
            return Service.GB.GetString(reply);
        }

        /// <summary>A "RECDATA:&lt;n&gt;" reply: n bytes of a serialized DataSet.</summary>
        static DataSet Data(byte[] reply)
        {
            // The first newline splits the text header from the binary DataSet; with no newline nl
            // is -1 and the ASCII decode throws.
            int nl = Array.IndexOf(reply, (byte)'\n');
            string head = Encoding.ASCII.GetString(reply, 0, nl).Trim();
            Assert.StartsWith("RECDATA:", head);
            byte[] rest = reply.Skip(nl + 1).ToArray();
            // Substring(8) skips the eight characters of "RECDATA:", so "RECDATA:512" must be
            // followed by exactly 512 bytes.
            Assert.Equal(int.Parse(head.Substring(8)), rest.Length);
            return DataFormatter.ByteToDataSet(rest);
        }

        /// <summary>
        /// TableNameCollection names the result tables of EXEQUERY and, for RNDSUBJ, gives the
        /// question types paired with the counts in SqlStringCollection.
        /// </summary>
        static MessageBody Body(string storeId, string[] sqls, string[] tables, SerialParameter[] ps)
        {
            return new MessageBody { StoreId = storeId, SqlStringCollection = sqls, TableNameCollection = tables, ParameterList = ps };
        }

        static string Exec(string storeId, string sql, params SerialParameter[] ps)
        {
            // The reply is the affected-row count as text, or a "BAD:" message when the statement
            // fails.
            return Text(Call("EXECOMM:{0}", Body(storeId, new[] { sql }, null, ps)));
        }

        static string Batch(string storeId, params string[] sqls)
        {
            // Several statements in one EXECOMM; the reply is their summed row count, and a
            // failure in any of them rolls back the whole batch.
            return Text(Call("EXECOMM:{0}", Body(storeId, sqls, null, null)));
        }

        static string Scalar(string storeId, string sql, params SerialParameter[] ps)
        {
            // Returns the first value as text; a query with no rows comes back as an empty string.
            return Text(Call("EXESCAL:{0}", Body(storeId, new[] { sql }, null, ps)));
        }

        static DataTable Query(string storeId, string sql)
        {
            // Names the single result table "T" and takes it out of the returned DataSet.
            return Data(Call("EXEQUERY:{0}", Body(storeId, new[] { sql }, new[] { "T" }, null))).Tables["T"];
        }

        static SerialParameter P(string name, object value)
        {
            return new SerialParameter(name, value);
        }

        static string NewStore(string name)
        {
            // The reply is the new store's id; a reply containing "BAD" fails the test.
            string id = Service.Send("CREATSTORE:u1:P1:" + name);
            Assert.DoesNotContain("BAD", id);
            return id;
        }

        static string StoreFile(string id)
        {
            // Store files live in the data folder as store_<id>.db; tests use this path to check
            // that files are created and deleted on disk.
            return Path.Combine(SysEnv.AppPath, "data", "store_" + id + ".db");
        }

        static DataSet Questions(params object[][] rows)
        {
            // All columns are untyped strings in the order QuesId, Descript, QuesType, KnowRange,
            // QuesKey, so each row array passed in must follow that order.
            DataSet ds = new DataSet();
            DataTable q = ds.Tables.Add("Store_Questions");
            foreach (string c in new[] { "QuesId", "Descript", "QuesType", "KnowRange", "QuesKey" }) q.Columns.Add(c);
            foreach (object[] r in rows) q.Rows.Add(r);
            return ds;
        }
        #endregion

        [Fact]
        public void SystemDb_CommandScalarQuery()
        {
            // one statement with parameters (a byte[] among them), then a batch: summed rows
            Assert.Equal("1", Exec(null, "insert into Stdnt_BaseInfo(StudentId,Name,Photo) values(@sid,@name,@pic)",
                P("@sid", "S1"), P("@name", "张三"), P("@pic", new byte[] { 1, 2, 3 })));
            Assert.Equal("2", Batch(null, "insert into Stdnt_BaseInfo(StudentId,Name) values('S2','李四')",
                "insert into Stdnt_BaseInfo(StudentId,Name) values('S3','王五')"));
            // a failing batch is all or nothing
            Assert.StartsWith("BAD:", Batch(null, "insert into Stdnt_BaseInfo(StudentId,Name) values('S4','x')", "insert into NoSuchTable values(1)"));

            // Three rows: S1 and the two batch rows, since S4 of the failing batch was rolled
            // back.
            Assert.Equal("3", Scalar(null, "select count(*) from Stdnt_BaseInfo"));
            Assert.Equal("李四", Scalar(null, "select Name from Stdnt_BaseInfo where StudentId = @sid", P("@sid", "S2")));
            // A parameter that matches no row gives an empty string, not "BAD:".
            Assert.Equal("", Scalar(null, "select Name from Stdnt_BaseInfo where StudentId = @sid", P("@sid", "none")));

            // several statements come back as tables of the given names; the code tables are seeded
            DataSet ds = Data(Call("EXEQUERY:{0}", Body(null,
                new[] { "select * from Stdnt_BaseInfo where StudentId = 'S1'", "select * from Code_OnlineState", "select * from Sys_Role where RoleId = '1'" },
                new[] { "Stdnt", "States", "Role" }, null)));
            // The byte[] parameter round-trips as a blob through the serialized DataSet.
            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])ds.Tables["Stdnt"].Rows[0]["Photo"]);
            // The IDs are sorted as strings, so the order in which the server returns the seeded
            // code rows does not matter.
            Assert.Equal(new[] { "0", "1", "2", "3", "4", "9" }, ds.Tables["States"].Rows.Cast<DataRow>().Select(r => r["ID"].ToString()).OrderBy(s => s));
            Assert.Equal(1, ds.Tables["Role"].Rows.Count);
        }

        [Fact]
        public void Import_InsertsOrReplacesRows()
        {
            Exec(null, "insert into Stdnt_BaseInfo(StudentId,Name) values('S1','旧名')");
            DataTable t = new DataTable("Stdnt_BaseInfo");
            t.Columns.Add("StudentId");
            t.Columns.Add("Name");
            t.Columns.Add("GroupName");   // not a column of the table: left out
            t.Rows.Add("S1", "新名", "g");
            t.Rows.Add("S2", "李四", "g");
            // IMPORT with a DataTable payload: S1 replaces the earlier row and S2 is added, so the
            // reply is 2 and the table still holds two rows, not three.
            Assert.Equal("2", Text(Call("IMPORT::x:{0}", t)));
            Assert.Equal("2", Scalar(null, "select count(*) from Stdnt_BaseInfo"));
            Assert.Equal("新名", Scalar(null, "select Name from Stdnt_BaseInfo where StudentId = 'S1'"));
        }

        [Fact]
        public void Stores_CreateQueryAttachCopyDelete()
        {
            string id = NewStore("数学");
            Assert.True(File.Exists(StoreFile(id)));
            Assert.True(Directory.Exists(Path.Combine(SysEnv.AppPath, "Material", "store_" + id)));
            // Creating a store also registers it in the system database's Store_List.
            Assert.Equal("数学", Scalar(null, "select StoreName from Store_List where StoreId = @id", P("@id", id)));

            // the store's own tables, through EXECOMM/EXESCAL/EXEQUERY with the StoreId
            Assert.Equal("1", Exec(id, "insert into Store_Questions(Descript,QuesType,QuesKey) values(@d,'1','A')", P("@d", "1+1=?")));
            Assert.Equal("2", Batch(id, "insert into Store_KownPoint(PointId,PointName) values('K1','加法')",
                "insert into Store_OprateStep(QuesId,OprateCode,HasScore,Param1) values(1,'c',2,'x')"));
            Assert.Equal("1+1=?", Query(id, "select * from Store_Questions").Rows[0]["Descript"]);
            foreach (string table in new[] { "Paper_List", "Paper_Questions", "Rslt_Questions" })
                Assert.Equal("0", Scalar(id, "select count(*) from " + table));

            // Attaching the same file gives a second id over the same data, so the question
            // inserted above is counted through it.
            string attached = Service.Send("ATTACHSTORE:附加:store_" + id + ".db:u1:P1");
            Assert.Equal("1", Scalar(attached, "select count(*) from Store_Questions"));
            Assert.Equal("BAD:文件不存在。", Service.Send("ATTACHSTORE:附加:nofile.db:u1:P1"));

            string copy = NewStore("复制");
            // COPYSTORE copies from the first id into the second, which must be an existing store.
            Assert.Equal("OK", Service.Send("COPYSTORE:" + id + ":" + copy));
            Assert.Equal("1+1=?", Scalar(copy, "select Descript from Store_Questions"));
            Assert.Equal("加法", Scalar(copy, "select PointName from Store_KownPoint"));

            // a store that a paper template uses is kept
            Exec(null, "insert into Mode_List(ModeId,ModeName,StoreId) values('M1','模板',@id)", P("@id", copy));
            // The refusal comes back as plain message text with no BAD: prefix, and the file is
            // kept.
            Assert.Equal("题库已被试卷模板引用，不允许删除。", Service.Send("DELSTORE:" + copy + ":store_" + copy + ".db"));
            Assert.True(File.Exists(StoreFile(copy)));
            // Removing the Mode_List row that refers to the store is what lets the second DELSTORE
            // succeed.
            Exec(null, "delete from Mode_List");
            Assert.Equal("OK", Service.Send("DELSTORE:" + copy + ":store_" + copy + ".db"));
            Assert.False(File.Exists(StoreFile(copy)));
            Assert.Equal("0", Scalar(null, "select count(*) from Store_List where StoreId = @id", P("@id", copy)));
        }

        [Fact]
        public void ImportStore_RenumbersAndRandomPicks()
        {
            string id = NewStore("导入");
            DataSet ds = Questions(new object[] { "1", "单选一", "1", "", "A" }, new object[] { "2", "单选二", "1", "", "B" },
                new object[] { "3", "操作", "5", "", "" });
            DataTable steps = ds.Tables.Add("Store_OprateStep");
            steps.Columns.Add("QuesId");
            steps.Columns.Add("OprateCode");
            steps.Rows.Add("3", "step");

            // Each import of the three rows replies 3; the second call has an empty
            // knowledge-point field and appends the rows again.
            Assert.Equal("3", Text(Call("IMPORTSTORE:" + id + ":K1:{0}", ds)));
            Assert.Equal("3", Text(Call("IMPORTSTORE:" + id + "::{0}", ds)));
            // merged behind the store's last id; steps follow their question; target sets the knowledge point
            Assert.Equal("6", Scalar(id, "select count(distinct QuesId) from Store_Questions"));
            // The step of question 3 is copied with each import and follows its question's new id,
            // 3 and then 6.
            Assert.Equal("3,6", string.Join(",", Query(id, "select QuesId from Store_OprateStep order by QuesId").Rows.Cast<DataRow>().Select(r => r[0].ToString())));
            // Only the first import set K1, so three rows carry it.
            Assert.Equal("3", Scalar(id, "select count(*) from Store_Questions where KnowRange = 'K1'"));

            // Asks for 3 questions of type "1"; four such questions exist, two from each import,
            // and three distinct ones come back.
            DataSet rnd = Data(Call("RNDSUBJ:{0}", Body(id, new[] { "3" }, new[] { "1" }, null)));
            DataTable picked = rnd.Tables["Store_Questions"];
            Assert.Equal(3, picked.Rows.Count);
            Assert.All(picked.Rows.Cast<DataRow>(), r => Assert.Equal("1", r["QuesType"].ToString()));
            Assert.Equal(3, picked.Rows.Cast<DataRow>().Select(r => r["QuesId"].ToString()).Distinct().Count());

            Batch(id, "insert into Paper_List(PaperId,ModeId) values('P1','M1')", "insert into Paper_List(PaperId,ModeId) values('P2','M2')");
            // RNDPAPER picks among the store's papers of the given mode: only P1 has M1, and M9
            // matches none, which gives an empty reply.
            Assert.Equal("P1", Service.Send("RNDPAPER:" + id + ":M1"));
            Assert.Equal("", Service.Send("RNDPAPER:" + id + ":M9"));
        }

        [Fact]
        public void CloseAndUpgradeStore()
        {
            string id = NewStore("升级");
            // One Content value starts with the rtf header and the other is already HTML.
            Batch(id, "insert into Store_Questions(Descript,Content) values('a','{\\rtf1\\ansi 你好\\par}')",
                "insert into Store_Questions(Descript,Content) values('b','<p>已是HTML</p>')");
            // UPGRADESTORE replies 1, and afterwards no Content still starts with the rtf header.
            Assert.Equal("1", Service.Send("UPGRADESTORE:" + id));
            Assert.Equal("0", Scalar(id, "select count(*) from Store_Questions where Content like '{\\rtf1%'"));
            Assert.Equal("True", Service.Send("CLOSESTORE:" + id));
            // an unknown store is an error, and leaves no file behind
            Assert.StartsWith("BAD:", Service.Send("CLOSESTORE:nostore"));
            Assert.StartsWith("BAD:", Service.Send("RNDPAPER:nostore:M1"));
            // The failing CLOSESTORE and RNDPAPER calls must not create a store file for the
            // unknown id.
            Assert.False(File.Exists(StoreFile("nostore")));
        }

        [Fact]
        public void UpdateRegInfo_RewritesProductId()
        {
            Batch(null, "insert into Schl_BaseInfo(SchoolId) values('OLD')", "insert into Stdnt_BaseInfo(StudentId,SchoolId) values('S1','OLD')",
                "insert into Store_List(StoreId,MasterId) values('1','OLD')", "insert into Mode_List(ModeId,Master) values('M1','OLD')",
                "insert into Rslt_List(StudentId,SchoolId) values('S1','OLD')");
            // UPDATEREGINFO:OLD:NEW rewrites the id in all five tables checked below.
            Assert.Equal("OK", Service.Send("UPDATEREGINFO:OLD:NEW"));
            // Joins the five single values with | so that one scalar checks all of them.
            Assert.Equal("NEW|NEW|NEW|NEW|NEW", Scalar(null, "select (select SchoolId from Schl_BaseInfo)||'|'||(select SchoolId from Stdnt_BaseInfo)||'|'||"
                + "(select MasterId from Store_List)||'|'||(select Master from Mode_List)||'|'||(select SchoolId from Rslt_List)"));
        }

        [Fact]
        public void Regin_GetCtrlFlag()
        {
            Exec(null, "insert into Stdnt_Group(GroupId,GroupName) values('G1','一班')");
            // While registration is closed REGIN replies 0; once RegistOpenFlag is 1 it replies
            // with XML that carries a schema and the group rows.
            Assert.Equal("0", Service.Send("REGIN:"));
            Exec(null, "update Sys_Param set ParaValue = '1' where ParaName = 'RegistOpenFlag'");
            string xml = Service.Send("REGIN:");
            Assert.Contains("一班", xml);
            Assert.Contains("xs:schema", xml);

            // With no ShowResultFlag row in Sys_Param the reply is 1; once a row sets it to 0, the
            // reply follows that row.
            Assert.Equal("1", Service.Send("GETCTRLFLAG:x:ShowResultFlag"));
            Exec(null, "insert into Sys_Param(ParaName,ParaValue) values('ShowResultFlag','0')");
            Assert.Equal("0", Service.Send("GETCTRLFLAG:x:ShowResultFlag"));
        }

        [Fact]
        public void Regist_CapacityAndSetPwd()
        {
            // CHKLIC replies the (unregistered) RegInfo as JSON and sets the capacity to 5
            RegInfo ri = Serializer.Deserialize<RegInfo>(Service.Send("CHKLIC:"));
            Assert.False(ri.IsReg);
            // Five registrations fill the capacity of 5 and each replies 1; the sixth replies 0
            // and adds no row.
            for (int i = 1; i <= 5; i++)
                Assert.Equal("1", Service.Send("REGIST:S" + i + ":考生" + i + ":男:G1:pw"));
            Assert.Equal("0", Service.Send("REGIST:S6:考生6:男:G1:pw"));
            Assert.Equal("5", Scalar(null, "select count(*) from Stdnt_BaseInfo"));

            // A password containing a single quote is refused with -1; a plain one replies 1 and
            // is stored in ExamneeId.
            Assert.Equal("-1", Service.Send("SETPWD:S1:a'b"));
            Assert.Equal("1", Service.Send("SETPWD:S1:newpw"));
            Assert.Equal("newpw", Scalar(null, "select ExamneeId from Stdnt_BaseInfo where StudentId = 'S1'"));
        }

        [Fact]
        public void ConcurrentClients_AllWritesLand()
        {
            // Eight threads each insert five rows, 40 in all; thread n writes only its own slots
            // replies[n*5] to replies[n*5+4], so the array needs no locking.
            Thread[] ts = new Thread[8];
            string[] replies = new string[ts.Length * 5];
            for (int i = 0; i < ts.Length; i++)
            {
                // Copies i so each lambda keeps its own thread number; a for-loop variable is
                // shared by every closure that captures it.
                int n = i;
                ts[i] = new Thread(() =>
                {
                    for (int k = 0; k < 5; k++)
                        replies[n * 5 + k] = Exec(null, "insert into Stdnt_BaseInfo(StudentId) values(@sid)", P("@sid", "T" + n + "_" + k));
                });
                ts[i].Start();
            }
            // Waits for every thread before the replies and the total are checked.
            foreach (Thread t in ts) t.Join();
            Assert.All(replies, r => Assert.Equal("1", r));
            Assert.Equal("40", Scalar(null, "select count(*) from Stdnt_BaseInfo"));
        }
    }
}
