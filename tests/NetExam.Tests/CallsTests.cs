using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Lorririx.API.Common;
using Lorririx.NetExam;
using Lorririx.NetExam.BLL;
using Lorririx.NetExam.UI;
using Lorririx.WebExam;
using Xunit;

namespace NetExam.Tests
{
    using static Service;

    /// <summary>
    /// Public calls that no screen or command reaches: the server's
    /// MessageHandler, DataBaseHandler and PaperJudger in-process, the management side's
    /// SchoolLogic, StudentLogic and UserDal through DbHandler and the in-process service.
    /// </summary>
    public class CallsTests
    {
        public CallsTests()
        {
            // Start comes before Reset, and SocketPort is taken from Service.Port, so that
            // SysEnv-driven client calls reach the in-process service.
            Service.Start();
            Service.Reset();
            SysEnv.ServerIP = "127.0.0.1";
            SysEnv.SocketPort = Service.Port.ToString();
        }

        #region helpers
        /// <summary>
        /// Roots every path at SysEnv.AppPath: P("data","store_st1.db") gives
        /// AppPath/data/store_st1.db with the platform's separator.
        /// </summary>
        static string P(params string[] parts)
        {
            return Path.Combine(new[] { SysEnv.AppPath }.Concat(parts).ToArray());
        }

        /// <summary>
        /// Returns one column of every row as text, in table order; a DBNull value becomes an empty
        /// string through ToString.
        /// </summary>
        static string[] Col(DataTable t, string c)
        {
            return t.Rows.Cast<DataRow>().Select(r => r[c].ToString()).ToArray();
        }

        /// <summary>Store st1 (questions 1,2,3,4,6), mode M1, exams E1 (results shown) and E2, sittings of E1: S1 online on PC1, S2 online, S3 not started.</summary>
        static void Fixture()
        {
            // CreateNewStore makes the store schema first, because the inserts below need its
            // Store_Questions table.
            new SQLiteStore(P("data", "store_st1.db")).CreateNewStore();
            new QuestionStoreDac(P("data", "store_st1.db")).ExecCommand(new[] {
                "insert into Store_Questions(QuesId,QuesType,QuesKey) values(1,'1','B'),(2,'2','AC'),(3,'3','对'),(6,'6','牛顿,力')",
                "insert into Store_Questions(QuesId,QuesType,QuesKey,Option1) values(4,'4','北京|上海','0')" });
            // st2 is listed with Flag 0 and no file is made for it, so only st1 counts as open.
            // E1's Option '1|1' shows results and E2's '0|1' does not, which getStudentResult
            // relies on.
            Exec("insert into Store_List(StoreId,StoreName,FileName,Flag) values('st1','数学','store_st1.db',1),('st2','语文','store_st2.db',0)",
                "insert into Mode_List(ModeId,ModeName,StoreId) values('M1','模式','st1')",
                "insert into Exam_List(ExamId,ExamName,StoreId,ModeId,TimeSpan,[Option]) values('E1','期末','st1','M1',60,'1|1'),('E2','期中','st1','M1',60,'0|1')",
                "insert into Stdnt_BaseInfo(StudentId,Name,Sex,ExamneeId,Photo) values('S1','张三','男','pw',x'0102'),('S2','李四','女','pw2',null)",
                "insert into Stdnt_ExamInfo(StudentId,ExamId,OnlineState,ComputeName,UsedTime) values('S1','E1','1','PC1',10),('S2','E1','1','PC2',0),('S3','E1','0','',0)");
        }

        /// <summary>A paper of E1: by the store's keys the answers score 2+0+2+4+3 (the single choice's key in the paper is wrong: the store has B).</summary>
        static XmlDocument Paper(string sid)
        {
            // {0} fills both QuesId and OrderNo, then {1} QuesType, {2} Score, {3} Key, {4} Answer
            // and {5} Result. The doubled braces produce the literal RTF braces inside Descript.
            string s = "<Subject QuesId='{0}' QuesType='{1}' OrderNo='{0}' Score='{2}' Key='{3}' Answer='{4}' Result='{5}' Analytic='解析{0}'>"
                + "<Descript>{{\\rtf1\\ansi Q{0}\\par}}</Descript><Items><I>x</I><I>y</I></Items></Subject>";
            XmlDocument d = new XmlDocument();
            // The scores are 2, 4, 2, 4 and 6, so the paper's full mark is 18. The judged total of
            // 11 comes from 2 (answer b against the store's B), 0 (CA against AC), 2, 4, and 3
            // (half of 6 for one of the two keywords).
            d.LoadXml("<Paper ExamId='E1' ExamneeId='" + sid + "' StoreId='st1'>"
                + string.Format(s, 1, 1, 2, "Z", "b", 0) + string.Format(s, 2, 2, 4, "AC", "CA", 0) + string.Format(s, 3, 3, 2, "对", "√", 2)
                + string.Format(s, 4, 4, 4, "北京|上海", "上海|北京", 4) + string.Format(s, 6, 6, 6, "牛顿,力", "牛顿", 3) + "</Paper>");
            return d;
        }

        static string WritePaper(string sid, string name)
        {
            // The student's folder must exist before CryptoFile writes into it. The full path is
            // returned so that tests can pass it straight to the handlers.
            Directory.CreateDirectory(P("ExamPage", "E1", sid));
            XmlDocument d = Paper(sid);
            new CryptoFile().Write(ref d, P("ExamPage", "E1", sid, name));
            return P("ExamPage", "E1", sid, name);
        }
        #endregion

        [Fact]
        public void MessageHandler_StudentsOnlineAndStores()
        {
            Fixture();
            // unregistered licence: capacity 5, product name from the empty customer
            Assert.False(MessageHandler.getRegInfo().IsReg);
            Assert.Equal(new object[] { 5, "", "考试系统" }, new object[] { SysEnv.PersonCapacity, SysEnv.Customer, SysEnv.ProdName });

            // The password is checked against the ExamneeId column from Fixture: S1 holds 'pw', so
            // S2's 'pw2' fails for S1.
            Assert.True(MessageHandler.LoginCheck("S1", "pw"));
            Assert.False(MessageHandler.LoginCheck("S1", "pw2"));
            ExamUser u = MessageHandler.getUser("S1", "pw");
            Assert.Equal(new[] { "S1", "张三", "男", "pw" }, new[] { u.StudentID, u.StudentName, u.StudentSex, u.Pwd });
            Assert.Null(MessageHandler.getUser("S1", "x"));
            // The photo bytes stored in Stdnt_BaseInfo come back in the table named Stdnt_ExamInfo
            // of the returned set.
            DataTable info = MessageHandler.LoadStudentInfo("S1").Tables["Stdnt_ExamInfo"];
            Assert.Equal(new byte[] { 1, 2 }, (byte[])info.Rows[0]["Photo"]);
            using (IDataReader r = MessageHandler.getStudentInfo("S2"))
            {
                Assert.True(r.Read());
                Assert.Equal("李四", r["Name"]);
            }

            // Without arguments every sitting with OnlineState '1' is listed, which here means S1
            // and S2. The result is sorted because the returned row order is not fixed.
            Assert.Equal(new[] { "S1", "S2" }, Col(MessageHandler.getOnlineStudents(), "StudentId").OrderBy(s => s));
            // Only listed students who are online are returned: S3 has state '0', so only S1
            // remains, with its computer PC1. An empty id array gives zero rows rather than an
            // error.
            DataTable online = MessageHandler.getOnlineStudents("E1", new[] { "S1", "S3" });
            Assert.Equal(new[] { "S1|PC1" }, online.Rows.Cast<DataRow>().Select(r => r["StudentId"] + "|" + r["ComputeName"]));
            Assert.Equal(0, MessageHandler.getOnlineStudents("E1", new string[0]).Rows.Count);
            Assert.Equal("PC1", MessageHandler.getStudentOnlineComputer("E1", "S1"));
            // S3's ComputeName is empty in the fixture, so the result is an empty string.
            Assert.Equal("", MessageHandler.getStudentOnlineComputer("E1", "S3"));

            // offline only from online; closing by exam and student ids; IsCanceled reads the closed state
            MessageHandler.setOffLineState("S2");
            MessageHandler.setOffLineState("S3");
            // S2 was online ('1') and becomes '4'. S3 was '0' and stays '0'. Concatenated in
            // StudentId order this gives "4|0".
            Assert.Equal("4|0", Scalar("select group_concat(OnlineState,'|') from (select OnlineState from Stdnt_ExamInfo where StudentId in ('S2','S3') order by StudentId)"));
            Assert.False(MessageHandler.IsCanceled("S1", "E1"));
            // The count is the number of rows changed: S1 has an E1 sitting and S9 has none, which
            // gives 1. S2 has no E2 sitting, which gives 0.
            Assert.Equal(1, MessageHandler.CloseExam("E1", new[] { "S1", "S9" }));
            Assert.Equal(0, MessageHandler.CloseExam("E2", new[] { "S2" }));
            // Closing sets OnlineState to '3' and clears the computer name, and IsCanceled then
            // reports true.
            Assert.Equal("3|", Scalar("select OnlineState||'|'||ComputeName from Stdnt_ExamInfo where StudentId = 'S1'"));
            Assert.True(MessageHandler.IsCanceled("S1", "E1"));

            // getStoreList returns both stores whatever their Flag; the open list keeps only st1,
            // whose Flag is 1.
            Assert.Equal(2, MessageHandler.getStoreList().Tables["Store_List"].Rows.Count);
            Assert.Equal(new[] { "st1" }, Col(MessageHandler.getStoreOpenList().Tables["Store_List"], "StoreId"));
            Assert.Equal("st1", MessageHandler.getStoreIdByExamId("E1"));
            // _all_ is not an exam id, and the result is an empty string rather than null.
            Assert.Equal("", MessageHandler.getStoreIdByExamId("_all_"));

            // the capture photo of one sitting
            Assert.True(MessageHandler.RefreshCapture(new byte[] { 7 }, "E1", "S2"));
            Assert.False(MessageHandler.RefreshCapture(new byte[] { 7 }, "E9", "S2"));
            Assert.Equal(new byte[] { 7 }, (byte[])DbMapper.ExecuteScalar("select Photo from Stdnt_ExamInfo where StudentId = 'S2'"));

            using (IDataReader r = MessageHandler.getExamInfo("E1", "S1"))
            {
                Assert.True(r.Read());
                // TimeSpan comes back as 50 although the fixture stored 60, because S1's UsedTime
                // is 10 and the reader gives 60 - 10.
                Assert.Equal(new[] { "期末", "50", "1|1" }, new[] { r["ExamName"].ToString(), r["TimeSpan"].ToString(), r["Option"].ToString() });
            }

            // A missing parameter reads as an empty string. Setting one returns 1 whether or not
            // the key was already there, and the later value wins.
            Assert.Equal("", MessageHandler.getSysParamValue("CenterFlag"));
            Assert.Equal(1, MessageHandler.setSysParamValue("CenterFlag", "a"));
            Assert.Equal(1, MessageHandler.setSysParamValue("CenterFlag", "b"));
            Assert.Equal("b", MessageHandler.getSysParamValue("CenterFlag"));
        }

        [Fact]
        public void MessageHandler_ResultsAndPapers()
        {
            Fixture();
            Exec("insert into Rslt_List(StudentId,Name,ExamId,ExamName,JudgeDate,TotalScore) values"
                + "('S1','张三','E1','期末','2024-01-01-08-00-00',10),('S1','张三','E1','期末','2024-01-02-08-00-00',20),('S1','张三','E2','期中','2024-01-03-08-00-00',30)");
            // only exams whose option shows results (1|…); one exam newest first, all of them oldest first
            Assert.Equal(new[] { "20", "10" }, Col(MessageHandler.getStudentResult("S1", "E1").Tables["Rslt_List"], "TotalScore"));
            // E2's result row is hidden because its Option starts with 0.
            Assert.Equal(0, MessageHandler.getStudentResult("S1", "E2").Tables["Rslt_List"].Rows.Count);
            // An empty exam id returns the rows of every exam that shows results, oldest first: 10
            // and 20, while E2's 30 stays hidden.
            Assert.Equal(new[] { "10", "20" }, Col(MessageHandler.getStudentResult("S1", "").Tables["Rslt_List"], "TotalScore"));
            // The exam list still names E2, even though E2's results are not shown.
            Assert.Equal(new[] { "E1", "E2" }, Col(MessageHandler.getResultExamList("S1").Tables["Exam_List"], "ExamId").OrderBy(s => s));
            // The argument is the exam and student joined by a backslash, and the newest JudgeDate
            // of that pair is returned. A bare exam id gives an empty string.
            Assert.Equal("2024-01-02-08-00-00", MessageHandler.getRecentDate("E1\\S1"));
            Assert.Equal("", MessageHandler.getRecentDate("E1"));
            // the error log of a student id with a quote, for one exam and for all
            foreach (string examId in new[] { "E1", "_all_" })
                Assert.Equal("0", MessageHandler.getStudentErrLog(new[] { "st1", "O'Neil", examId }).Tables["RecCount"].Rows[0]["Recs"].ToString());

            // ts equals the JudgeDate of the second E1 result. The file name Paper_S1(ts).epp is
            // how getPaperRTF later finds the paper from "E1|" + ts.
            string ts = "2024-01-02-08-00-00";
            string file = WritePaper("S1", "Paper_S1(" + ts + ").epp");
            // The HTML shows the examinee line and the question text (Q4), but never the
            // application question's key. A missing file gives an empty string.
            string html = MessageHandler.getHtmlPaper(file);
            Assert.Contains("考号:S1", html);
            Assert.Contains("Q4", html);
            Assert.DoesNotContain("牛顿,力", html);
            Assert.Equal("", MessageHandler.getHtmlPaper(P("ExamPage", "none.epp")));

            // RTF of a judged paper: headings, wrong answers with key, answer and explanation
            byte[] rtf = MessageHandler.getPaperRTF(new[] { "GETRTF", "S1", "E1|" + ts });
            // No paper carries that timestamp, so null is returned instead of bytes.
            Assert.Null(MessageHandler.getPaperRTF(new[] { "GETRTF", "S1", "E1|1999" }));
            // Mono's RichTextBox writes each character as \'hhhh (its code point)
            string text = Regex.Replace(Service.GB.GetString(rtf), @"\\'([0-9A-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
            Assert.Contains("考号:S1,考试时间：" + ts, text);
            Assert.Contains("一、单选题", text);
            Assert.Contains("五、应用题", text);
            // The key printed is the paper's own Z, not the store's B. Question 3 earned its full
            // score (Result 2 of Score 2), so its explanation is left out.
            Assert.Contains("正确答案：Z", text);
            Assert.Contains("您的答案：b", text);
            Assert.Contains("答案解析：解析1", text);
            Assert.DoesNotContain("答案解析：解析3", text);
            // The overload that takes a student, a timestamp and a document returns the same RTF
            // as text, decoded with GB.
            Assert.Equal(Service.GB.GetString(rtf), MessageHandler.getPaperRTF("S1", ts, Paper("S1")));

            // answers are written in order; progress counts the answered ones
            string process;
            // The answers fill the subjects in order, and Q4 keeps its old answer. Progress counts
            // the non-empty entries of the array against the subject count: 2 of 5, giving 40%.
            Assert.True(MessageHandler.SavePaper(new[] { "A", "", "对" }, file, out process));
            Assert.Equal("40%", process);
            XmlDocument saved = new CryptoFile().Read(file);
            Assert.Equal(new[] { "A", "", "对", "上海|北京" }, saved.SelectNodes("//Subject/@Answer").Cast<XmlNode>().Take(4).Select(n => n.Value));
            // A missing paper file still returns true, with an empty progress string.
            Assert.True(MessageHandler.SavePaper(new[] { "A" }, P("ExamPage", "none.epp"), out process));
            Assert.Equal("", process);
            // An array of six null entries for a five-subject paper returns false.
            Assert.False(MessageHandler.SavePaper(new string[6], file, out process));
        }

        [Fact]
        public void DataBaseHandler_StoresBackupUpgrade()
        {
            Fixture();
            // a store file and its material folder taken in under a new id; a name in use gets a number
            new SQLiteStore(P("TEMP", "inc.db")).CreateNewStore();
            new QuestionStoreDac(P("TEMP", "inc.db")).ExecCommand(new[] { "insert into Store_Questions(QuesId,Descript) values(1,'引入')" });
            Directory.CreateDirectory(P("TEMP", "mat", "sub"));
            File.WriteAllText(P("TEMP", "mat", "sub", "a.txt"), "m");
            // The name 数学 is already used by st1, so the new store is named 数学1. The returned id
            // opens its store file, and the material folder is copied, subfolders included, into
            // Material/store_<id>.
            string id = DataBaseHandler.IncludeStore("数学", P("TEMP", "inc.db"), P("TEMP", "mat"));
            Assert.Equal("数学1", Scalar("select StoreName from Store_List where StoreId = '" + id + "'"));
            Assert.Equal("引入", new QuestionStoreDac(id).ExecuteScalar("select Descript from Store_Questions"));
            Assert.Equal("m", File.ReadAllText(P("Material", "store_" + id, "sub", "a.txt")));
            // When the store file is missing, no id is returned, only an empty string.
            Assert.Equal("", DataBaseHandler.IncludeStore("缺", P("TEMP", "none.db"), P("TEMP", "mat")));

            // a readable backup replaces the store file; anything else leaves it
            File.WriteAllText(P("TEMP", "junk.db"), "junk");
            // A file that is not a database leaves the store alone: question 1 still has key B,
            // and junk.db stays in TEMP.
            DataBaseHandler.Restore("st1", P("TEMP", "junk.db"), P("data", "store_st1.db"));
            Assert.True(File.Exists(P("TEMP", "junk.db")));
            Assert.Equal("B", new QuestionStoreDac("st1").ExecuteScalar("select QuesKey from Store_Questions where QuesId = 1"));
            // A valid database replaces the store file. The source is moved rather than copied, so
            // inc.db is gone afterwards.
            DataBaseHandler.Restore("st1", P("TEMP", "inc.db"), P("data", "store_st1.db"));
            Assert.False(File.Exists(P("TEMP", "inc.db")));
            Assert.Equal("引入", new QuestionStoreDac("st1").ExecuteScalar("select Descript from Store_Questions"));

            // the data folder zipped to TEMP, then unpacked over a later change
            string bak = DataBaseHandler.BackupDatabase("");
            using (ZipArchive z = ZipFile.OpenRead(bak))
                Assert.Contains(z.Entries, e => e.FullName.Equals("data/NetExam.db", StringComparison.OrdinalIgnoreCase));
            Exec("insert into Sys_Param(ParaName,ParaValue) values('Later','1')");
            // The open connection is closed before RestoreDatabase unpacks over the data folder.
            DbMapper.Close();
            Assert.Equal("OK", DataBaseHandler.RestoreDatabase(bak, ""));
            // The parameter row inserted after the backup is gone, so Scalar finds no row and
            // yields an empty string.
            Assert.Equal("", Scalar("select ParaValue from Sys_Param where ParaName = 'Later'"));
            Assert.Equal("BAD:文件上传失败。", DataBaseHandler.RestoreDatabase(P("TEMP", "none.rar"), ""));

            // each change on its own: a missing column comes back, the present ones are no error
            Exec("alter table Exam_List drop column [Range]");
            // UpgradeDB adds the dropped Range column back; the existing row gets null there,
            // which ifnull turns into an empty string.
            DataBaseHandler.UpgradeDB();
            Assert.Equal("", Scalar("select ifnull([Range],'') from Exam_List where ExamId = 'E1'"));

            // a bare store under a given id, not listed; made again on the same id (a second download) it keeps its rows
            SQLiteStore nude = DataBaseHandler.CreateNudeStore("nude");
            DataTable t = new DataTable("Store_Questions");
            t.Columns.Add("QuesId");
            t.Rows.Add("5");
            Assert.Equal(1, nude.ImportInto(t));
            Assert.True(Directory.Exists(P("Material", "store_nude")));
            Assert.Equal("", Scalar("select StoreId from Store_List where StoreId = 'nude'"));
            Assert.Equal(1, DataBaseHandler.CreateNudeStore("nude").ImportInto(t));
            Assert.Equal("1", new QuestionStoreDac(P("data", "store_nude.db")).ExecuteScalar("select count(*) from Store_Questions").ToString());
        }

        [Fact]
        public void PaperJudger_SingleAndBatchOnServerPapers()
        {
            Fixture();
            // keys come from the store; multiple choice is all or nothing here
            string file = WritePaper("S1", "Paper_S1.epp");
            // The total is 2 + 0 + 2 + 4 + 3 = 11 by the store's keys. A missing paper scores 0.0.
            Assert.Equal(11.0, new PaperJudger().ExecuteSingleJudge("E1", "S1", file));
            Assert.Equal(0.0, new PaperJudger().ExecuteSingleJudge("E1", "S1", P("ExamPage", "none.epp")));
            string ts = Scalar("select JudgeDate from Rslt_List where StudentId = 'S1'");
            // The per-type columns hold Single 2, Multi 0, Judge 2, Calking 4 and Apply 3, in that
            // order.
            Assert.Equal("2.0 0.0 2.0 4.0 3.0 11.0", Scalar("select Single||' '||Multi||' '||Judge||' '||Calking||' '||Apply||' '||TotalScore from Rslt_List where StudentId = 'S1'"));
            // The judged copy is saved beside the paper under the judge timestamp, and question 1
            // now carries the store's key B with Result 2.
            XmlDocument judged = new CryptoFile().Read(P("ExamPage", "E1", "S1", "Paper_S1(" + ts + ").epp"));
            Assert.Equal(new[] { "B", "2" }, new[] { judged.SelectSingleNode("//Subject[@QuesId=1]/@Key").Value, judged.SelectSingleNode("//Subject[@QuesId=1]/@Result").Value });
            // One Rslt_Questions row per subject, five in all, goes into the st1 store database.
            Assert.Equal("5", new QuestionStoreDac("st1").ExecuteScalar("select count(*) from Rslt_Questions where StudentId = 'S1'").ToString());

            // batch on the server: entries are paper paths under the exam folder; a missing one is passed over
            WritePaper("S2", "Paper_S2.epp");
            // Entries are resolved under ExamPage/E1. S3's paper does not exist, so no result row
            // is written for S3.
            new PaperJudger().ExecuteBatchJudge("E1", new[] { "S2\\Paper_S2.epp", "S3\\Paper_S3.epp" });
            Assert.Equal("11", Scalar("select TotalScore from Rslt_List where StudentId = 'S2'"));
            Assert.Equal("", Scalar("select TotalScore from Rslt_List where StudentId = 'S3'"));

            // a wrong true/false answer earns nothing, whatever Result the paper held; questions the store
            // lacks are judged by the paper's own key, order option and operation point
            XmlDocument d = Paper("S2");
            d.SelectSingleNode("//Subject[@QuesId=3]/@Answer").Value = "错";
            XmlElement gone = (XmlElement)d.SelectSingleNode("//Subject[@QuesId=4]");
            foreach (string a in new[] { "QuesId=7", "Param=1", "Answer=北京|上海|广州" })
                gone.SetAttribute(a.Split('=')[0], a.Split('=')[1]);
            XmlElement goneOp = (XmlElement)d.DocumentElement.AppendChild(d.CreateElement("Subject"));
            foreach (string a in new[] { "QuesId=8", "QuesType=5", "Score=5", "Key=", "Answer=", "Result=0", "KnowRange=1", "Image=" })
                goneOp.SetAttribute(a.Split('=')[0], a.Split('=')[1]);
            new CryptoFile().Write(ref d, P("ExamPage", "E1", "S2", "Paper_S2.epp"));
            // Questions 1, 2, 3 and 6 now give 2 + 0 + 0 + 3. That leaves 4 of the total of 9 for
            // questions 7 and 8 together.
            Assert.Equal(9.0, new PaperJudger().ExecuteSingleJudge("E1", "S2", P("ExamPage", "E1", "S2", "Paper_S2.epp")));

            // operation questions are not judged one by one
            XmlElement op = Paper("S1").CreateElement("Subject");
            foreach (string a in new[] { "QuesId=5", "QuesType=5", "Score=9", "Key=", "Answer=x", "Result=1" })
                op.SetAttribute(a.Split('=')[0], a.Split('=')[1]);
            new PaperJudger().JudgeSubject(op);
            Assert.Equal("1", op.GetAttribute("Result"));
        }

        [Fact]
        public void SchoolLogic_SchoolsZonesParams()
        {
            // School A1 gets two students and B1 one; stores '1' and 'x' exist only as Store_List
            // rows.
            Exec("insert into Code_Zone(DM) values('110101'),('110102')",
                "insert into Stdnt_BaseInfo(StudentId,Name,SchoolId) values('2','乙','A1'),('1','甲','A1'),('3','丙','B1')",
                "insert into Store_List(StoreId,StoreName) values('1','默认'),('x','其他')");
            // empty id inserts, else updates: by school id (updateSchoolInfo) or by row id (setCenterInfo)
            Assert.True(SchoolLogic.updateSchoolInfo(new SchoolEntity { SchoolId = "A1", SchoolName = "一中", ZoneCode = "110101", Phone = "1" }));
            Assert.True(SchoolLogic.updateSchoolInfo(new SchoolEntity { ID = "x", SchoolId = "A1", SchoolName = "一中'", ZoneCode = "110101", Phone = "2" }));
            // setCenterInfo inserts B0 with an empty ID, then, given B0's row id, renames it to B1
            // with AuditFlag 1.
            Assert.True(SchoolLogic.setCenterInfo(new SchoolEntity { ID = "", SchoolId = "B0", SchoolName = "二中", ZoneCode = "110102" }));
            string idB = Scalar("select Id from Schl_BaseInfo where SchoolId = 'B0'");
            Assert.True(SchoolLogic.setCenterInfo(new SchoolEntity { ID = idB, SchoolId = "B1", SchoolName = "二中", ZoneCode = "110102", AuditFlag = 1 }));
            Assert.Equal("1", Scalar("select AuditFlag from Schl_BaseInfo where SchoolId = 'B1'"));

            SchoolEntity se = SchoolLogic.getSchoolEntity();
            // setPort updates by row ID; getSchoolEntity returns A1's row, as the assertion below
            // shows.
            Assert.True(SchoolLogic.setPort(new SchoolEntity { ID = se.ID, Port = "1103" }));
            se = SchoolLogic.getSchoolEntity();
            Assert.Equal(new[] { "A1", "一中'", "2", "1103" }, new[] { se.SchoolId, se.SchoolName, se.Phone, se.Port });
            Assert.Equal(2, SchoolLogic.ReadSchoolInfo().Tables["Schl_Baseinfo"].Rows.Count);

            // With 110000 both zone rows come back, and each school carries its student count: A1
            // 2, B1 1.
            DataSet tree = SchoolLogic.ReadZoneTreeData("110000");
            Assert.Equal(2, tree.Tables["Code_Zone"].Rows.Count);
            Assert.Equal(new[] { "A1|2", "B1|1" }, tree.Tables["Schl_BaseInfo"].Rows.Cast<DataRow>().Select(r => r["SchoolId"] + "|" + r["StdntCount"]));
            Assert.Equal(new[] { "A1|2" }, SchoolLogic.getUnitInfo("110101").Tables["Schl_BaseInfo"].Rows.Cast<DataRow>().Select(r => r["SchoolId"] + "|" + r["StdntCount"]));
            // Students are returned sorted by id, 1 then 2, although they were inserted as 2 then
            // 1.
            Assert.Equal(new[] { "1", "2" }, Col(SchoolLogic.getStudentInfo("A1").Tables["Schl_BaseInfo"], "StudentId"));
            DataSet ss = SchoolLogic.getSchoolStudentInfo("A1");
            Assert.Equal(new[] { 1, 2 }, new[] { ss.Tables["Schl_BaseInfo"].Rows.Count, ss.Tables["Stdnt_BaseInfo"].Rows.Count });
            Assert.Equal(new[] { "A1|2", "B1|1" }, SchoolLogic.ReadSchoolStudentCount("110100").Tables["Stdnt_BaseInfo"].Rows.Cast<DataRow>().Select(r => r["SchoolId"] + "|" + r["StudentCount"]));

            // Deleting B1 also removes its students, so the group_concat is null and reads as an
            // empty string. A quoted id matches no school and returns false.
            Assert.True(SchoolLogic.DeleteSchool("B1"));
            Assert.False(SchoolLogic.DeleteSchool("'B1'"));
            Assert.Equal("", Scalar("select group_concat(StudentId) from Stdnt_BaseInfo where SchoolId = 'B1'"));

            Directory.CreateDirectory(P("ExamPage", "E1", "S1"));
            // EmptyPaper removes everything under ExamPage but keeps the folder itself.
            SchoolLogic.EmptyPaper(SysEnv.AppPath);
            Assert.Empty(Directory.GetFileSystemEntries(P("ExamPage")));

            // Of stores '1' and 'x' only 'x' is returned as deletable, in a column named storeId.
            Assert.Equal(new[] { "x" }, Col(SchoolLogic.ReadStoreListEnableDel(), "storeId"));
            Assert.Contains("RegistOpenFlag", Col(SchoolLogic.getSysParam(), "ParaName"));
            // Opening and closing each return 1 and set RegistOpenFlag to 1 and then 0. An unknown
            // name containing a quote reads as an empty string.
            Assert.Equal(1, SchoolLogic.OpenRegistFlag());
            Assert.Equal("1", SchoolLogic.getSysParamValue("RegistOpenFlag"));
            Assert.Equal(1, SchoolLogic.CloseRegistFlag());
            Assert.Equal("0", SchoolLogic.getSysParamValue("RegistOpenFlag"));
            Assert.Equal("", SchoolLogic.getSysParamValue("None'"));
        }

        [Fact]
        public void StudentLogic_StudentsGroupsPhotos()
        {
            StudentLogic.Add(new StudentEntity { 考号 = "1001 ", 姓名 = "张三", 组别 = "G1", 密码 = "pw" });
            // The first id was given with a trailing space, yet adding 1001 again throws the
            // duplicate message.
            Assert.Equal("考号重复！", Assert.Throws<Exception>(() => StudentLogic.Add(new StudentEntity { 考号 = "1001", 姓名 = "x" })).Message);
            Assert.Equal(1, StudentLogic.getStudentCount());
            // OldId selects the row, so the student moves from id 1001 to 1009 along with the new
            // name.
            StudentLogic.Update(new StudentEntity { OldId = "1001", 考号 = "1009", 姓名 = "张三丰", 组别 = "G1", 密码 = "pw" });
            Assert.Equal("张三丰|G1", Scalar("select Name||'|'||GroupId from Stdnt_BaseInfo where StudentId = '1009'"));

            // a group id or name in use is refused; renaming moves the students along
            StudentLogic.AddGroup("G1", "一班");
            // G2 with the name 一班 is refused because the name is taken; G2 二班 is then added and
            // 1009 joins it. Renaming G1 to the existing id G2 is refused, while G2 to G3 三班
            // succeeds and carries 1009 along.
            StudentLogic.AddGroup("G2", "一班");
            StudentLogic.AddGroup("G2", "二班");
            StudentLogic.SetToGroup("G2", "1009");
            StudentLogic.UpdateGroup("G1", "G2", "三班");
            StudentLogic.UpdateGroup("G2", "G3", "三班");
            Assert.Equal("G1:一班,G3:三班", Scalar("select group_concat(GroupId||':'||GroupName) from (select * from Stdnt_Group order by GroupId)"));
            Assert.Equal("G3", Scalar("select GroupId from Stdnt_BaseInfo"));

            // Without a sitting row there is no photo, and null is returned.
            Assert.Null(StudentLogic.getCapturePhoto("1009", "E1"));
            MemoryStream png = new MemoryStream();
            new Bitmap(4, 3).Save(png, ImageFormat.Png);
            // A 4x3 PNG is stored as a blob parameter, and getCapturePhoto decodes it back into an
            // image of that size.
            DbMapper.ExecCommand("insert into Stdnt_ExamInfo(StudentId,ExamId,Photo) values('1009','E1',@p)", new[] { new SerialParameter("@p", png.ToArray()) });
            Assert.Equal(new Size(4, 3), StudentLogic.getCapturePhoto("1009", "E1").Size);

            File.WriteAllBytes(P("TEMP", "p.png"), png.ToArray());
            // UpdatePhoto reads the file and stores its bytes unchanged in the student's Photo
            // column.
            StudentLogic.UpdatePhoto(P("TEMP", "p.png"), "1009");
            Assert.Equal(png.ToArray(), (byte[])DbMapper.ExecuteScalar("select Photo from Stdnt_BaseInfo"));
        }

        [Fact]
        public void UserDal_RolesAndUsers()
        {
            RoleEntity role = new RoleEntity { RoleId = "9", RoleName = "阅卷", Descript = "d", Power = "p" };
            // Add, update and delete return true. A second delete or update of the removed role
            // returns false.
            Assert.True(UserDal.AddRole(role));
            role.RoleName = "阅卷员";
            Assert.True(UserDal.UpdateRole(role));
            Assert.Equal("阅卷员", Scalar("select RoleName from Sys_Role where RoleId = '9'"));
            Assert.True(UserDal.DelRole(role));
            Assert.False(UserDal.DelRole(role));
            Assert.False(UserDal.UpdateRole(role));

            // IsAdminExist is false with no users and false for role '2', and becomes true only
            // after a user with role '1' exists. IsUserNameExist matches UserName, not UserId.
            Assert.False(UserDal.IsAdminExist());
            Exec("insert into Sys_User(UserId,UserName,Role) values('u1','王','2')");
            Assert.False(UserDal.IsAdminExist());
            Assert.True(UserDal.IsUserNameExist("王"));
            Assert.False(UserDal.IsUserNameExist("u1"));
            Exec("insert into Sys_User(UserId,UserName,Role) values('u2','李','1')");
            Assert.True(UserDal.IsAdminExist());
        }
    }
}
