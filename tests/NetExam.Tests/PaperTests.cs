/*
 * Drives an exam terminal's side of the service protocol against the in-process service, and
 * checks the grading rules one question at a time. The constructor starts and resets the shared
 * service before every test. The nested Term class holds one TCP connection and plays the
 * step-by-step exchanges: prompt, length line, OK, raw bytes. The static helpers run SQL, poll the
 * database, and parse the DataSet and XML replies. SitAnExam must run its protocol steps in the
 * order written, because each step relies on the state, files and rows left by the one before.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;
using Xunit;

namespace NetExam.Tests
{
    /// <summary>
    /// An exam terminal sitting an exam against the in-process service (paper issue, saving,
    /// hand-in, grading, results), and the grading rules of PaperJudger.
    /// </summary>
    public class PaperTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. Each test
        /// therefore begins from a reset service with a capacity of 5 and an empty Authorize value.
        /// </summary>
        public PaperTests()
        {
            Service.Start();
            Service.Reset();
            SysEnv.PersonCapacity = 5;
            SysEnv.Authorize = "";
        }

        #region helpers
        /// <summary>One terminal connection speaking the step-by-step side of the protocol.</summary>
        class Term : IDisposable
        {
            /// <summary>
            /// The connection opens while the object is built, so the service has already accepted
            /// it when the constructor sends the first command line.
            /// </summary>
            readonly TcpClient c = new TcpClient("127.0.0.1", Service.Port);
            readonly NetworkStream ns;
            public Term(string line) { ns = c.GetStream(); Line(line); }
            /// <summary>
            /// Every command is one line ending in CRLF, encoded with the service's own GB
            /// encoding, so non-ASCII arguments reach the service as it reads them.
            /// </summary>
            public void Line(string s) { Bytes(Service.GB.GetBytes(s + "\r\n")); }
            public void Bytes(byte[] b) { ns.Write(b, 0, b.Length); }
            public void EndSend() { c.Client.Shutdown(SocketShutdown.Send); }

            /// <summary>Reads what the service writes before it waits for the terminal again.</summary>
            public string Read()
            {
                // The service sends no length for its prompts, so a reply is taken to be complete
                // once the stream stays silent.
                MemoryStream ms = new MemoryStream();
                byte[] b = new byte[8192];
                int n = ns.Read(b, 0, b.Length);
                ms.Write(b, 0, n);
                // After the first blocking read, this polls every 20 ms and resets the count
                // whenever more data arrives. A reply therefore ends after about 300 ms of
                // silence. If the first read returns 0 (the connection is closed), nothing more is
                // read.
                for (int idle = 0; idle < 15 && n > 0; idle++)
                {
                    Thread.Sleep(20);
                    if (ns.DataAvailable) { n = ns.Read(b, 0, b.Length); ms.Write(b, 0, n); idle = 0; }
                }
                return Service.GB.GetString(ms.ToArray()).Trim();
            }

            public byte[] ReadBytes(int len)
            {
                byte[] b = new byte[len];
                // Reads until exactly len bytes have arrived, because one Read may return only
                // part of them. The assert makes a connection that closes early fail the test
                // instead of looping forever.
                for (int got = 0, n; got < len; got += n)
                    Assert.True((n = ns.Read(b, got, len - got)) > 0);
                return b;
            }

            /// <summary>
            /// Reads until the service closes the connection. It is used for the last message of an
            /// exchange, such as SAVEOK or TRANSOVER.
            /// </summary>
            public string Rest() { return new StreamReader(ns, Service.GB).ReadToEnd(); }

            /// <summary>Sends a length line, then the Unicode text (SAVEPAPER, SAVEWHOLEPAPER, COMMITPAPER).</summary>
            public void SendPaper(string xml)
            {
                // The length line counts UTF-16 bytes, not characters. For example, "<Paper/>" has
                // 8 characters, so the line sent is "16". The service must answer OK before the
                // raw bytes go out.
                Assert.StartsWith("SENDPAPER", Read());
                byte[] b = Encoding.Unicode.GetBytes(xml);
                Line(b.Length.ToString());
                Assert.Equal("OK", Read());
                Bytes(b);
            }

            /// <summary>The terminal side of ReciveExamFiles: one folder with one file, then the end.</summary>
            public void SendFolder(string folder, string file, byte[] content)
            {
                // Each step waits for OK before the next one is sent. END gets no reply here, so
                // the caller reads the closing message itself.
                Line("MKDIR:" + folder); Assert.Equal("OK", Read());
                Line("SENDFILE:" + folder + "\\" + file + ":" + content.Length); Assert.Equal("OK", Read());
                Bytes(content); Assert.Equal("OK", Read());
                Line("END");
            }

            public void Dispose() { c.Close(); }
        }

        static void Sql(params string[] sqls)
        {
            // A negative result fails the test, with the SQL text as the failure message.
            foreach (string s in sqls) Assert.True(DbMapper.ExecCommand(s) >= 0, s);
        }

        static object Scalar(string sql)
        {
            return DbMapper.ExecuteScalar(sql);
        }

        /// <summary>The service may close the connection before its last update: waits for it.</summary>
        static void Until(string sql, string expected)
        {
            // Polls up to 50 times at 40 ms intervals, about two seconds in all. The final assert
            // then reports the value actually found.
            for (int i = 0; i < 50 && Convert.ToString(Scalar(sql)) != expected; i++) Thread.Sleep(40);
            Assert.Equal(expected, Convert.ToString(Scalar(sql)));
        }

        static DataSet Data(string xml)
        {
            DataSet ds = new DataSet();
            // ReadSchema is needed because the replies carry their schema inline, which keeps the
            // column types and table names such as Exam_List.
            ds.ReadXml(new StringReader(xml), XmlReadMode.ReadSchema);
            return ds;
        }

        static XmlDocument Xml(string s)
        {
            XmlDocument d = new XmlDocument();
            d.LoadXml(s);
            return d;
        }

        static string P(params string[] parts)
        {
            // Every file path in the tests is rooted at SysEnv.AppPath.
            return Path.Combine(new[] { SysEnv.AppPath }.Concat(parts).ToArray());
        }

        static XmlElement Subject(XmlDocument paper, string type)
        {
            // Returns the first Subject of that question type, or null when the paper has none.
            return (XmlElement)paper.SelectSingleNode("//Subject[@QuesType='" + type + "']");
        }
        #endregion

        /// <summary>
        /// Store, mode, exam, time slot and student, then a whole sitting: login, paper issue,
        /// saving, operation files, hand-in, grading by the queue, results, error log and papers.
        /// </summary>
        [Fact]
        public void SitAnExam()
        {
            // Builds a question store database and its material folder, then registers it under
            // the id st1.
            string store = "st1";
            new SQLiteStore(P("data", "store_st1.db")).CreateNewStore();
            Directory.CreateDirectory(P("Material", "store_st1"));
            Sql("insert into Store_List(StoreId,StoreName,FileName) values('st1','数学','store_st1.db')");
            // Questions 1 and 8 are both type 1, so either one may be drawn as the single choice.
            // The assertions below branch on which one the paper holds. Question 5's three
            // operation steps score 3+2+4 = 9.
            new QuestionStoreDac(store).ExecCommand(new[] {
                "insert into Store_Questions(QuesId,Descript,Option1,Option2,Option3,Option4,QuesType,QuesKey,Analytic) values(1,'1+1=?','1','2','3','4','1','B','基本加法')",
                "insert into Store_Questions(QuesId,Descript,Option1,Option2,Option3,Option4,QuesType,QuesKey) values(2,'偶数','2','3','4','5','2','AC')",
                "insert into Store_Questions(QuesId,Descript,QuesType,QuesKey) values(3,'地球是圆的','3','对')",
                "insert into Store_Questions(QuesId,Descript,Option1,QuesType,QuesKey) values(4,'两个城市','1','4','北京|上海')",
                "insert into Store_Questions(QuesId,Descript,Option1,QuesType,ImagePath,QuesKey) values(5,'输入文字[br]保存','2','5','doc.txt','')",
                "insert into Store_Questions(QuesId,Descript,QuesType,QuesKey) values(6,'谁提出了运动定律','6','牛顿,力')",
                "insert into Store_Questions(QuesId,Descript,QuesType,QuesKey) values(7,'abcd','7','')",
                "insert into Store_Questions(QuesId,Descript,Option1,Option2,QuesType,QuesKey) values(8,'2+2=?','4','5','1','A')",
                "insert into Store_OprateStep(QuesId,OprateCode,HasScore,Param1) values(5,'c1',3,'Hello')",
                "insert into Store_OprateStep(QuesId,OprateCode,HasScore,Param1,Param2) values(5,'c2',2,'','World')",
                "insert into Store_OprateStep(QuesId,OprateCode,HasScore,Param1) values(5,'c3',4,'Missing')" });
            // This 8-byte file is the material that question 5's ImagePath names. It is sent to
            // the terminal after the paper.
            File.WriteAllText(P("Material", "store_" + store, "doc.txt"), "template");
            string day = "yyyy-MM-dd HH:mm:ss";
            // One question per type, worth 2+4+2+4+9+6+10 = 37, which matches TotalScore. The exam
            // window runs from yesterday to tomorrow. UsedTime 58 of a 60-minute TimeSpan leaves 2
            // minutes.
            Sql("insert into Mode_List(ModeId,ModeName,StoreId) values('M1','模式','" + store + "')",
                "insert into Mode_Param(ModeId,QuesType,Amount,Score) values('M1','1',1,2),('M1','2',1,4),('M1','3',1,2),('M1','4',1,4),('M1','5',1,9),('M1','6',1,6),('M1','7',1,10)",
                string.Format("insert into Exam_List(ExamId,ExamName,StartDate,EndDate,TimeSpan,StoreId,ModeId,TotalScore,PassScore,[Option]) values('E1','期末','{0}','{1}',60,'{2}','M1',37,20,'1|1')",
                    DateTime.Now.AddDays(-1).ToString(day), DateTime.Now.AddDays(1).ToString(day), store),
                "insert into Exam_Time(ExamId,RoomId,ExamTimeId,StartTime,EndTime) values('E1',1,1,'08:00','10:00')",
                "insert into Stdnt_BaseInfo(StudentId,Name,Sex,ExamneeId,SchoolId) values('S1','张三','男','pw','sch')",
                "insert into Stdnt_ExamInfo(StudentId,ExamId,ExamTimeId,OnlineState,RetryTimes,UsedTime) values('S1','E1',1,'0',3,58)");

            // LOGIN, GETMODE, GOIN
            Assert.Equal("E1", Data(Service.Send("LOGIN:S1:pw")).Tables["Exam_List"].Rows[0]["ExamId"]);
            // A wrong password and an unknown student get distinct refusals.
            Assert.Equal("BAD:PWDERROR", Service.Send("LOGIN:S1:x"));
            Assert.Equal("BAD:-1", Service.Send("LOGIN:S9:pw"));
            // GETMODE returns one Mode_Param row for each of the seven question types.
            DataTable mode = Data(Service.Send("GETMODE:S1:E1")).Tables["Mode_Param"];
            Assert.Equal(7, mode.Rows.Count);
            Assert.Equal("张三", Data(Service.Send("GOIN:S1")).Tables["Stdnt_ExamInfo"].Rows[0]["Name"]);

            // BEGIN: refused with 2 minutes left, then the paper and its media
            Assert.Equal("BAD:4", Service.Send("BEGIN:S1:E1"));
            // With no time used, BEGIN now issues the paper.
            Sql("update Stdnt_ExamInfo set UsedTime=0");
            XmlDocument paper;
            using (Term t = new Term("BEGIN:S1:E1"))
            {
                // The header has the form RECPAPER:byte length:minutes. The minutes field must
                // equal the exam's TimeSpan of 60.
                string[] head = t.Read().Split(':');
                Assert.Equal(new[] { "RECPAPER", "60" }, new[] { head[0], head[2] });
                t.Line("OK");
                // The paper arrives as GB-encoded bytes of exactly the announced length, then the
                // terminal confirms with OK.
                paper = Xml(Service.GB.GetString(t.ReadBytes(int.Parse(head[1]))));
                t.Line("OK");
                // Each media file is offered as RECFILE:name:length before its bytes; here that is
                // the 8-byte template.
                Assert.Equal("RECFILE:doc.txt:8", t.Read());
                t.Line("OK");
                Assert.Equal("template", Encoding.ASCII.GetString(t.ReadBytes(8)));
                t.Line("OK");
                // PAPERSENDOVER ends the exchange, and the service then closes the connection.
                Assert.Equal("PAPERSENDOVER", t.Rest());
            }
            XmlElement root = paper.DocumentElement;
            Assert.Equal(new[] { "E1", "S1", store }, new[] { root.GetAttribute("ExamId"), root.GetAttribute("ExamneeId"), root.GetAttribute("StoreId") });
            Assert.Equal(7, paper.SelectNodes("//Subject").Count);
            XmlElement single = Subject(paper, "1");
            string singleId = single.GetAttribute("QuesId");
            string singleKey = single.GetAttribute("Key");
            // The key depends on which single-choice question was drawn: B for question 1, A for
            // question 8.
            Assert.Equal(singleId == "1" ? "B" : "A", singleKey);
            Assert.Equal(new[] { "2", "9", "10" }, new[] { single.GetAttribute("Score"), Subject(paper, "5").GetAttribute("Score"), Subject(paper, "7").GetAttribute("Score") });
            // Items lists the options that were filled in: four for question 1, two for question
            // 8.
            Assert.Equal(singleId == "1" ? 4 : 2, single.SelectNodes("Items/*").Count);
            // The fill-in question's Param comes from Option1 in the store. Here 1 means the
            // blanks must be answered in order.
            Assert.Equal("1", Subject(paper, "4").GetAttribute("Param"));
            Assert.Equal(new[] { "2", "doc.txt" }, new[] { Subject(paper, "5").GetAttribute("KnowRange"), Subject(paper, "5").GetAttribute("Image") });
            Assert.Equal("abcd", Subject(paper, "7").InnerText);
            string paperFile = P("ExamPage", "E1", "S1", "Paper_S1.epp");
            // The saved copy is not plain XML, yet CryptoFile reads it back identical to the
            // issued paper.
            Assert.Throws<XmlException>(() => new XmlDocument().Load(paperFile));
            Assert.Equal(root.OuterXml, new CryptoFile().Read(paperFile).DocumentElement.OuterXml);

            // GETPAPER continuing (state 2) gives the issued paper back; GETPAPER2 of a judging is further below
            Assert.Equal(root.OuterXml, Xml(Service.Send("GETPAPER:S1:E1:2")).DocumentElement.OuterXml);
            // The service may still be writing the online state after it replies, so this waits
            // for state 1.
            Until("select OnlineState from Stdnt_ExamInfo", "1");

            // SETSTATUS, HEARTBEAT
            Assert.Equal("", Service.Send("SETSTATUS:E1\\S1\\4"));
            Assert.Equal("4", Scalar("select OnlineState from Stdnt_ExamInfo"));
            Assert.Equal("OK", Service.Send("HEARTBEAT:E1\\S1").Trim());
            Assert.Equal("1", Scalar("select OnlineState from Stdnt_ExamInfo"));

            // The terminal answers and grades as it goes (same rules as PaperJudger.JudgeSubject)
            string[] answers = { "", singleKey, "A", "√", "北京|广州", "", "牛顿第一定律", "abxd" };
            PaperJudger judger = new PaperJudger();
            foreach (XmlElement s in paper.SelectNodes("//Subject"))
            {
                s.SetAttribute("Answer", answers[int.Parse(s.GetAttribute("QuesType"))]);
                judger.JudgeSubject(s);
            }
            // The stub keeps the paper's attributes and only the listed attributes of each
            // Subject. Key, Items and Descript are left out.
            XmlDocument stub = Xml("<Paper/>");
            foreach (XmlAttribute a in root.Attributes) stub.DocumentElement.SetAttribute(a.Name, a.Value);
            foreach (XmlElement s in paper.SelectNodes("//Subject"))
            {
                XmlElement e = (XmlElement)stub.DocumentElement.AppendChild(stub.CreateElement("Subject"));
                foreach (string n in new[] { "QuesId", "QuesType", "OrderNo", "Score", "Answer", "Result", "KnowRange", "Image" })
                    e.SetAttribute(n, s.GetAttribute(n));
            }

            // SAVEPAPER (stub), SAVEWHOLEPAPER (encrypted), SAVEPAPER2 (plain, read to the end)
            using (Term t = new Term("SAVEPAPER:E1\\S1\\50%"))
            {
                t.SendPaper(stub.OuterXml);
                Assert.Equal("SAVEOK", t.Rest());
            }
            // The stub is stored as plain XML, unlike the whole paper.
            Assert.Equal(stub.OuterXml, Xml(File.ReadAllText(P("ExamPage", "E1", "S1", "Stub_S1.epp"))).OuterXml);
            // The progress text after the second backslash is written to RoomName.
            Until("select RoomName from Stdnt_ExamInfo", "50%");
            using (Term t = new Term("SAVEWHOLEPAPER:E1\\S1"))
            {
                t.SendPaper(paper.OuterXml);
                Assert.Equal("SAVEOK", t.Rest());
            }
            // SAVEWHOLEPAPER overwrites the encrypted paper, so the saved answer is the key given
            // above.
            Assert.Equal(singleKey, new CryptoFile().Read(paperFile).SelectSingleNode("//Subject[@QuesType='1']/@Answer").Value);
            Subject(paper, "1").SetAttribute("Answer", "C");
            // SAVEPAPER2 sends no length line. Shutting down the send side marks the end of the
            // GB-encoded paper, and "C" must then replace the saved answer.
            using (Term t = new Term("SAVEPAPER2:E1\\S1:Paper_S1.epp"))
            {
                Assert.Equal("SENDPAPER", t.Read());
                t.Bytes(Service.GB.GetBytes(paper.OuterXml));
                t.EndSend();
                Assert.Equal("OK", t.Rest().Trim());
            }
            Assert.Equal("C", new CryptoFile().Read(paperFile).SelectSingleNode("//Subject[@QuesType='1']/@Answer").Value);

            // TRANSFILE: the operation question's result file
            byte[] doc = Encoding.UTF8.GetBytes("Hello World");
            // The file lands in a folder named after the question inside the student's paper
            // folder.
            using (Term t = new Term("TRANSFILE:E1\\S1"))
            {
                Assert.Equal("TRANSBEGIN", t.Read());
                t.SendFolder("5", "doc.txt", doc);
                Assert.Equal("TRANSOVER", t.Rest());
            }
            Assert.Equal("Hello World", File.ReadAllText(P("ExamPage", "E1", "S1", "5", "doc.txt")));

            // COMMITPAPER: stub and files, then the grading thread's work
            while (MessageQueue.Recive() != null) { }
            using (Term t = new Term("COMMITPAPER:E1\\S1"))
            {
                t.SendPaper(stub.OuterXml);
                Assert.Equal("TRANSBEGIN", t.Read());
                t.SendFolder("5", "doc.txt", doc);
                Assert.Equal("TRANSOVER", t.Rest().Trim());
            }
            // A handed-in paper leaves the student in state 9, and the queue's event is signalled.
            Assert.Equal("9", Scalar("select OnlineState from Stdnt_ExamInfo"));
            Assert.True(MessageQueue.ResetEvent.WaitOne(0));
            Assert.Equal(1, MessageQueue.Count);
            // No grading thread runs in this test, so the queued content is graded here, exactly
            // as that thread would grade it.
            new PaperJudger().JudgeByStub(MessageQueue.Recive().Content);
            Func<string> result = () => string.Join(" ", new[] { "Single", "Multi", "Judge", "Calking", "Oprate", "Apply", "TotalScore" }
                .Select(c => Func.ConvertToDouble(Scalar("select " + c + " from Rslt_List where StudentId='S1'").ToString()).ToString()));
            // Trace of the columns. Multi gets 2 of 4 for half the key. Calking gets 2 of 4 for
            // one blank of two. Apply gets 3 of 6 for one keyword of two. Oprate's 12.5 is the
            // operation question's 5 plus 7.5 of 10 for typing abxd against abcd. The total is
            // 2+2+2+2+12.5+3 = 23.5.
            Assert.Equal("2 2 2 2 12.5 3 23.5", result());
            string ts = Scalar("select JudgeDate from Rslt_List").ToString();
            // Every judging writes its own copy of the paper, named with the JudgeDate in
            // parentheses. Only steps c1 and c2 match the uploaded file, so the operation result
            // is 3+2 = 5.
            string judged = P("ExamPage", "E1", "S1", "Paper_S1(" + ts + ").epp");
            Assert.Equal("5", new CryptoFile().Read(judged).SelectSingleNode("//Subject[@QuesType='5']/@Result").Value);
            // The per-question results go into the store database: one row for each of the seven
            // questions.
            Assert.Equal(7L, Convert.ToInt64(new QuestionStoreDac(store).ExecuteScalar("select count(*) from Rslt_Questions where ExamId='E1'")));

            // VIEWRESULT, VIEWERR (five questions short of full marks)
            Assert.Equal(23.5, Convert.ToDouble(Data(Service.Send("VIEWRESULT:S1")).Tables["Rslt_List"].Rows[0]["TotalScore"]));
            // Five questions are below full marks: multiple choice, fill-in, operation, apply and
            // typing.
            Assert.Equal("5", Data(Service.Send("VIEWERR:S1:E1")).Tables["RecCount"].Rows[0]["Recs"].ToString());

            // JUDGEPAPER re-grades the judged paper on the server: a partly right multiple choice earns nothing there
            MessageBody body = new MessageBody { StoreId = "E1", SqlStringCollection = new[] { "S1|" + ts } };
            // StoreId carries the exam id, and each entry has the form student|JudgeDate.
            Assert.Equal("OK", SocketClient.CallRemoteService("JUDGEPAPER", body));
            // Only Multi drops from 2 to 0, so the total falls by 2, to 21.5.
            Assert.Equal("2 0 2 2 12.5 3 21.5", result());

            // VIEWPAPER: the judged paper as HTML with keys and scores
            using (Term t = new Term("VIEWPAPER:S1:E1|" + ts))
            {
                // VIEWPAPER uses the same RECPAPER header, length and OK handshake as BEGIN, but
                // carries HTML.
                string[] head = t.Read().Split(':');
                Assert.Equal("RECPAPER", head[0]);
                t.Line("OK");
                string html = Service.GB.GetString(t.ReadBytes(int.Parse(head[1])));
                Assert.Contains("正确答案：北京|上海", html);
                Assert.Contains("您的答案：abxd", html);
            }

            // JUDGEPAPER of the handed-in stub adds a judging with the total the stub's answers earn
            Sql("delete from Rslt_List");
            // An empty date after the bar grades the handed-in stub instead. With Rslt_List
            // cleared, the new row alone decides the result.
            body.SqlStringCollection = new[] { "S1|" };
            Assert.Equal("OK", SocketClient.CallRemoteService("JUDGEPAPER", body));
            Assert.Equal("2 2 2 2 12.5 3 23.5", result());

            // GETPAPER2: the latest judged paper (the stub's), else rebuilt from the stub, else from the store's history
            Func<string, XmlDocument> get2 = cmd => Xml(Service.Send(cmd));
            // With no date, GETPAPER2 returns the latest judged paper, whose multiple-choice
            // Result is the unformatted 2.
            Assert.Equal("2", get2("GETPAPER2:E1\\S1").SelectSingleNode("//Subject[@QuesType='2']/@Result").Value);
            File.Delete(judged);
            // With the judged file gone, the paper is rebuilt from the stub. The Result comes out
            // formatted as 2.00, and Descript is filled back in from the store.
            XmlDocument fromStub = get2("GETPAPER2:E1\\S1:" + ts);
            Assert.Equal("2.00", fromStub.SelectSingleNode("//Subject[@QuesType='2']/@Result").Value);
            Assert.Equal("abcd", Subject(fromStub, "7").InnerText);
            // The judged file is deleted once more, so that neither it nor the stub remains for
            // the next request.
            File.Delete(judged);
            File.Delete(P("ExamPage", "E1", "S1", "Stub_S1.epp"));
            // With neither file left, the paper comes from the stored per-question results. The
            // typing question still shows its answer, its 7.5 and its store text.
            XmlDocument fromHistory = get2("GETPAPER2:E1\\S1:" + ts);
            Assert.Equal(7, fromHistory.SelectNodes("//Subject").Count);
            Assert.Equal(new[] { "abxd", "7.5" }, new[] { Subject(fromHistory, "7").GetAttribute("Answer"), Subject(fromHistory, "7").GetAttribute("Result") });
            Assert.Equal("abcd", Subject(fromHistory, "7").InnerText);
            // without a date: the latest judging's paper, else rebuilt from that judging's history
            File.Delete(P("ExamPage", "E1", "S1", "Paper_S1(" + Scalar("select max(JudgeDate) from Rslt_List") + ").epp"));
            // With the latest judging's file deleted, GETPAPER2 without a date still rebuilds all
            // seven questions.
            Assert.Equal(7, get2("GETPAPER2:E1\\S1").SelectNodes("//Subject").Count);

            // UPPHOTO
            byte[] photo = { 66, 77, 1, 2, 3 };
            // The byte count goes in the command line. The raw bytes follow TRANSBEGIN, and the
            // service confirms with TRANSEND.
            using (Term t = new Term("UPPHOTO:S1:" + photo.Length))
            {
                Assert.Equal("TRANSBEGIN", t.Read());
                t.Bytes(photo);
                Assert.Equal("TRANSEND", t.Rest());
            }
            // The photo is stored unchanged as a byte array in Stdnt_ExamInfo.
            Assert.Equal(photo, (byte[])Scalar("select Photo from Stdnt_ExamInfo"));
        }

        /// <summary>
        /// Grading rules through PaperJudger.JudgeSubject: type, key, answer, order option (Param),
        /// full score, expected result (Result starts at the full score).
        /// </summary>
        [Theory]
        [InlineData("1", "B", "b", "", "2", "2")]
        [InlineData("1", "B", "C", "", "2", "0")]
        [InlineData("1", "AB", "ＡＢ", "", "2", "2")]
        [InlineData("2", "AC", "CA", "", "4", "4.00")]
        [InlineData("2", "AC", "A", "", "4", "2.00")]
        [InlineData("2", "AC", "AB", "", "4", "0")]
        [InlineData("2", "AC", "", "", "4", "0")]
        [InlineData("3", "对", "√", "", "2", "2")]
        [InlineData("3", "错", "F", "", "2", "2")]
        [InlineData("3", "对", "错", "", "2", "0")]
        [InlineData("4", "北京|上海", "上海|北京", "0", "4", "4.00")]
        [InlineData("4", "北京|上海", "上海|北京", "1", "4", "0.00")]
        [InlineData("4", "北京#京|上海", "京|广州", "1", "4", "2.00")]
        [InlineData("4", "北京|上海", "上海|上海", "0", "4", "2.00")]
        [InlineData("4", "北京|上海", "北京|上海|广州", "1", "4", "4.00")]
        [InlineData("6", "牛顿,力", "牛顿第一定律", "", "6", "3.00")]
        [InlineData("7", "", "abxd", "", "10", "7.50")]
        public void GradingRules(string type, string key, string answer, string param, string score, string expected)
        {
            // Result starts at the full score, and JudgeSubject overwrites it. Examples from the
            // data: a lower-case b and full-width letters both match for a single choice. For a
            // multiple choice, AC answered as CA earns 4.00, A alone earns 2.00, and a wrong
            // letter or an empty answer earns 0. The check mark and F count as right and wrong.
            // For fill-in with Param 1, order matters; a '#' separates accepted alternatives; a
            // repeated answer fills only one blank; an extra answer is ignored. The typing case
            // scores 3 of 4 characters, giving 7.50.
            XmlDocument d = Xml(string.Format("<Subject QuesId='1' QuesType='{0}' Key='{1}' Answer='{2}' Param='{3}' Score='{4}' Result='{4}'><Descript>abcd</Descript></Subject>",
                type, key, answer, param, score));
            new PaperJudger().JudgeSubject(d.DocumentElement);
            Assert.Equal(expected, d.DocumentElement.GetAttribute("Result"));
        }
    }
}
