/*
 * Tests exam definition and arrangement in process: the FmExamDefine form and its DlgExamInfo
 * dialog, the static ExamTimeLogic and CertPrinter calls, and the ucSeat control, each checked
 * against the service's database. The constructor starts and resets the service and sets the
 * session user to admin with an empty role and group. It then seeds two groups, two modes and two
 * exams (exam 1 open and ownerless, exam 2 closed and owned by "other"), one slot for each exam,
 * and five students. Helpers write SQL through DbMapper, and Arrange seats a student in an exam
 * slot with a chosen OnlineState. Form tests run handlers by name with Call and answer the windows
 * those handlers open with Drive, whose returned list names each window as type and title.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;
using Lorririx.NetExam.UI;
using Xunit;

namespace NetExam.Tests
{
    using static UI;

    /// <summary>
    /// Exam definition (FmExamDefine, DlgExamInfo, ExamLogic) and the exam arrangement calls
    /// (ExamTimeLogic, CertPrinter, ucSeat), against the in-process exam service.
    /// </summary>
    public class ExamTests
    {
        public ExamTests()
        {
            Service.Start();
            Service.Reset();
            SysEnv.UserId = "admin";
            SysEnv.UserRole = "";
            SysEnv.UserGroup = "";
            Sql("insert into Stdnt_Group(GroupId,GroupName) values('g1','一组')",
                "insert into Stdnt_Group(GroupId,GroupName) values('g2','二组')",
                "insert into Mode_List(ModeId,ModeName,StoreId) values(1,'模式一','st1')",
                "insert into Mode_List(ModeId,ModeName,StoreId) values(2,'模式二','st2')",
                "insert into Mode_Param(ModeId,QuesType,Amount,Score) values(1,'1',2,10)",
                "insert into Mode_Param(ModeId,QuesType,Amount,Score) values(2,'1',1,5)",
                "insert into Exam_List(ExamId,ExamName,StartDate,EndDate,TimeSpan,TotalScore,PassScore,ModeId,StoreId,State,Master) "
                    + "values(1,'期中考试','2024-01-01 08:00:00','2024-01-01 10:00:00',90,100,60,1,'st1','1','')",
                "insert into Exam_List(ExamId,ExamName,StartDate,EndDate,TimeSpan,TotalScore,PassScore,ModeId,StoreId,State,Master) "
                    + "values(2,'期末考试','2024-06-01 08:00:00','2024-06-01 10:00:00',120,100,60,2,'st2','0','other')",
                "insert into Exam_Time(ExamId,RoomId,ExamTimeId,StartTime,EndTime) values('1',1,1,'2024-01-01 08:00','2024-01-01 09:00')",
                "insert into Exam_Time(ExamId,RoomId,ExamTimeId,StartTime,EndTime) values('2',1,1,'2024-06-01 08:00','2024-06-01 09:00')");
            // s1 to s3 go to g1 and s4 to s5 to g2; each student's ExamneeId is p plus the number,
            // as the CertPrinter checks expect.
            for (int i = 1; i <= 5; i++)
                Sql(string.Format("insert into Stdnt_BaseInfo(StudentId,Name,Sex,GroupId,ExamneeId,SchoolId) values('s{0}','学生{0}','男','{1}','p{0}','sch')", i, i <= 3 ? "g1" : "g2"));
        }

        #region helpers
        static void Sql(params string[] sqls)
        {
            // A negative row count fails the test with the SQL as the message; zero affected rows
            // still passes.
            foreach (string s in sqls) Assert.True(DbMapper.ExecCommand(s) >= 0, s);
        }

        static DataTable Rows(string sql)
        {
            // Returns the first table of the query result.
            return DbMapper.ExecuteQuery(sql, "t").Tables[0];
        }

        static string Col(DataTable t, string col, string sort = "")
        {
            // Joins one column of the rows chosen by DataTable.Select, in the optional sort order;
            // for example two State values give "0,1".
            return string.Join(",", t.Select("", sort).Select(r => r[col].ToString()));
        }

        static void Arrange(string sid, string examId, int timeId, string state, string extraCols = "", string extraVals = "")
        {
            // Seats the student in room 1, seat 1, not judged, with no retries; extraCols must
            // begin with a comma and match extraVals, for example ",Name" with ",'x'".
            Sql(string.Format("insert into Stdnt_ExamInfo(StudentId,ExamId,RoomId,ExamTimeId,SeatNo,IsJudge,ExamType,UsedTime,RetryTimes,OnlineState{4}) "
                + "values('{0}','{1}',1,{2},1,'0','0',0,0,'{3}'{5})", sid, examId, timeId, state, extraCols, extraVals));
        }

        static FmExamDefine ShowExamDefine(params int[] select)
        {
            FmExamDefine fm = new FmExamDefine();
            fm.Show();
            // Selects list rows by index after the form is shown; the toolbar handlers act on the
            // selected exams.
            foreach (int i in select) Field<ListView>(fm, "lvExamInfo").Items[i].Selected = true;
            return fm;
        }
        #endregion

        #region FmExamDefine / DlgExamInfo / ExamLogic
        [Fact]
        public void ExamDefine_ListsExamsWithTheirState()
        {
            using (FmExamDefine fm = ShowExamDefine())
            {
                ListView lv = Field<ListView>(fm, "lvExamInfo");
                Assert.Equal(new[] { "期中考试", "期末考试" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text));
                // Exam 1 shows time span 90, total 100 and the open text in columns 3 to 5; the
                // closed exam 2 is drawn red and keeps its id in the item's Tag.
                Assert.Equal(new[] { "90", "100", "开启" }, new[] { 3, 4, 5 }.Select(c => lv.Items[0].SubItems[c].Text));
                Assert.Equal("关闭", lv.Items[1].SubItems[5].Text);
                Assert.Equal(Color.Red, lv.Items[1].ForeColor);
                Assert.Equal("2", lv.Items[1].Tag);
            }
        }

        [Fact]
        public void NewExam_SavesTheDialogValuesOwnedByTheUser()
        {
            SysEnv.UserId = "u1";
            using (FmExamDefine fm = ShowExamDefine())
            {
                // The new-exam handler opens the dialog once, and the callback fills it and
                // presses OK; the saved row takes the chosen mode's store, keeps TotalScore 100
                // and records the current user as Master.
                List<string> seen = Drive(() => Call(fm, "tBtnNewExam_Click"), f =>
                {
                    Field<TextBox>(f, "txtName").Text = "补考";
                    Field<DateTimePicker>(f, "dtpStart").Value = new DateTime(2024, 9, 1, 8, 30, 0);
                    Field<NumericUpDown>(f, "numTimeSpan").Value = 45;
                    Field<NumericUpDown>(f, "numPass").Value = 72;
                    ComboBox cmb = Field<ComboBox>(f, "cmbMode");
                    cmb.SelectedIndex = 1;
                    Field<CheckBox>(f, "chkState").Checked = false;
                    Call(f, "btnOK_Click");
                });
                Assert.Equal(new[] { "DlgExamInfo:新建考试" }, seen);
                DataRow r = Rows("select * from Exam_List where ExamName='补考'").Rows[0];
                Assert.Equal(new[] { "2024-09-01 08:30:00", "45", "100", "72", "2", "st2", "0", "u1" },
                    new[] { "StartDate", "TimeSpan", "TotalScore", "PassScore", "ModeId", "StoreId", "State", "Master" }.Select(c => r[c].ToString()));
                Assert.Contains("补考", Field<ListView>(fm, "lvExamInfo").Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void EditExam_RefusedForAnotherUsersExam_AllowedForAnOwnerlessOne()
        {
            SysEnv.UserId = "u1";
            using (FmExamDefine fm = ShowExamDefine(1))
            {
                // Exam 2 belongs to "other", so u1 gets only a message box and no dialog.
                List<string> seen = Drive(() => Call(fm, "tBtnEdit_Click"), f => f.DialogResult = DialogResult.OK);
                Assert.Equal(new[] { "MessageBoxForm:提示" }, seen);
            }
            using (FmExamDefine fm = ShowExamDefine(0))
            {
                string loaded = null;
                // Exam 1 has an empty Master, so the dialog opens loaded with its values; saving
                // with the second mode switches StoreId to st2 and leaves Master empty.
                List<string> seen = Drive(() => Call(fm, "tBtnEdit_Click"), f =>
                {
                    loaded = Field<TextBox>(f, "txtName").Text + "|" + Field<NumericUpDown>(f, "numTimeSpan").Value
                        + "|" + ((DataRowView)Field<ComboBox>(f, "cmbMode").SelectedItem)["ModeName"] + "|" + Field<CheckBox>(f, "chkState").Checked;
                    Field<TextBox>(f, "txtName").Text = "期中考试(改)";
                    Field<ComboBox>(f, "cmbMode").SelectedIndex = 1;
                    Call(f, "btnOK_Click");
                });
                Assert.Equal(new[] { "DlgExamInfo:编辑考试" }, seen);
                Assert.Equal("期中考试|90|模式一|True", loaded);
                DataRow r = Rows("select * from Exam_List where ExamId=1").Rows[0];
                Assert.Equal("期中考试(改)|2|st2|", r["ExamName"] + "|" + r["ModeId"] + "|" + r["StoreId"] + "|" + r["Master"]);
                // The refused exam 2 keeps its owner.
                Assert.Equal("other", Service.Scalar("select Master from Exam_List where ExamId=2"));
            }
        }

        [Fact]
        public void ResultsOption_ShowsAGradedStudentsResultOnlyWhenTicked()
        {
            // Counts the Rslt_List rows that VIEWRESULT returns for s1, read as XML together with
            // its schema.
            Func<int> shown = () =>
            {
                DataSet ds = new DataSet();
                ds.ReadXml(new StringReader(Service.Send("VIEWRESULT:s1")), XmlReadMode.ReadSchema);
                return ds.Tables["Rslt_List"].Rows.Count;
            };
            using (FmExamDefine fm = ShowExamDefine())
            {
                Drive(() => Call(fm, "tBtnNewExam_Click"), f =>
                {
                    Field<TextBox>(f, "txtName").Text = "补考";
                    Field<ComboBox>(f, "cmbMode").SelectedIndex = 0;
                    // With the option ticked, a graded result for the new exam is visible to s1.
                    Field<CheckBox>(f, "chkOption").Checked = true;
                    Call(f, "btnOK_Click");
                });
                string id = Service.Scalar("select ExamId from Exam_List where ExamName='补考'");
                Sql("insert into Rslt_List(StudentId,Name,ExamId,ExamName,JudgeDate,TotalScore) values('s1','学生1','" + id + "','补考','2024-09-01-09-00-00',88)");
                Assert.Equal(1, shown());

                // Option holds |-separated flags; unticking the box in the dialog rewrites only
                // the first flag, so 1|0|1 becomes 0|0|1, and the result is hidden.
                Sql("update Exam_List set [Option]='1|0|1' where ExamId='" + id + "'");
                Field<ListView>(fm, "lvExamInfo").Items.Cast<ListViewItem>().Single(i => i.Text == "补考").Selected = true;
                bool loaded = false;
                Drive(() => Call(fm, "tBtnEdit_Click"), f =>
                {
                    loaded = Field<CheckBox>(f, "chkOption").Checked;
                    Field<CheckBox>(f, "chkOption").Checked = false;
                    Call(f, "btnOK_Click");
                });
                Assert.True(loaded);
                Assert.Equal("0|0|1", Service.Scalar("select [Option] from Exam_List where ExamId='" + id + "'"));
                Assert.Equal(0, shown());
            }
        }

        [Fact]
        public void OpenClose_TogglesEachSelectedExam()
        {
            using (FmExamDefine fm = ShowExamDefine(0, 1))
            {
                // Both exams are selected, so each one flips: exam 1 from open to closed and exam
                // 2 from closed to open.
                Call(fm, "tBtnOpen_Click");
                Assert.Equal("0,1", Col(Rows("select State from Exam_List order by ExamId"), "State"));
                Assert.Equal(new[] { "关闭", "开启" }, Field<ListView>(fm, "lvExamInfo").Items.Cast<ListViewItem>().Select(i => i.SubItems[5].Text));
            }
        }

        [Fact]
        public void DeleteExam_AfterConfirm_RemovesItsSlotsAndStudents()
        {
            Arrange("s1", "1", 1, "0");
            Arrange("s1", "2", 1, "0");
            using (FmExamDefine fm = ShowExamDefine(0))
            {
                // Answering No to the confirmation deletes nothing.
                Drive(() => Call(fm, "tBtnDel_Click"), f => f.DialogResult = DialogResult.No);
                Assert.Equal("1,2", Col(Rows("select ExamId from Exam_List order by ExamId"), "ExamId"));
                Field<ListView>(fm, "lvExamInfo").Items[0].Selected = true;
                List<string> seen = Drive(() => Call(fm, "tBtnDel_Click"), f => f.DialogResult = DialogResult.Yes);
                Assert.Equal(new[] { "MessageBoxForm:删除确认" }, seen);
            }
            // Exam 1's slots and arranged students are removed with it, while exam 2's remain.
            Assert.Equal("2", Col(Rows("select ExamId from Exam_List"), "ExamId"));
            Assert.Equal("2", Col(Rows("select ExamId from Exam_Time"), "ExamId"));
            Assert.Equal("2", Col(Rows("select ExamId from Stdnt_ExamInfo"), "ExamId"));
        }

        [Fact]
        public void ExportExam_WritesTheExamsRowsToADataSetFile()
        {
            // The export folder is chosen by setting the folder dialog's path; the file is named
            // after the exam and holds its exam, mode, mode parameter and slot rows.
            string dir = Path.Combine(SysEnv.AppPath, "TEMP", "export");
            Directory.CreateDirectory(dir);
            using (FmExamDefine fm = ShowExamDefine(0))
            {
                Field<FolderBrowserDialog>(fm, "folderBrowserDialog1").SelectedPath = dir;
                List<string> seen = Drive(() => Call(fm, "btnExport_Click"), f => f.DialogResult = DialogResult.OK);
                // The last window is a message box with an empty title.
                Assert.Equal("MessageBoxForm:", seen.Last());
            }
            DataSet ds = new DataSet();
            ds.ReadXml(Path.Combine(dir, "期中考试"));
            Assert.Equal("1", Col(ds.Tables["Exam_List"], "ExamId"));
            Assert.Equal("1", Col(ds.Tables["Mode_List"], "ModeId"));
            Assert.Equal("1", Col(ds.Tables["Mode_Param"], "ModeId"));
            Assert.Equal("1", Col(ds.Tables["Exam_Time"], "ExamId"));
        }
        #endregion

        #region ExamTimeLogic
        [Fact]
        public void ReadExamInfo_AllForManagers_OwnExamsAndGroupsOtherwise()
        {
            // Gives user "other" the group g2 for the restricted case below.
            Sql("insert into Sys_User(UserId,GroupId) values('other','g2')");
            DataSet ds = ExamTimeLogic.ReadExamTimeInfo();
            Assert.Equal("模式一,模式二", Col(ds.Tables["Exam_List"], "ModeName"));
            Assert.Equal(2, ds.Tables["Exam_Time"].Rows.Count);
            ds = ExamTimeLogic.ReadExamBaseInfo();
            // The group list starts with an _ALL_ entry ahead of g1 and g2.
            Assert.Equal("_ALL_,g1,g2", Col(ds.Tables["Stdnt_Group"], "GroupId"));

            // Role 3 with user "other" limits the exams to the one it owns (exam 2) and the groups
            // to its own g2.
            SysEnv.UserRole = "3";
            SysEnv.UserId = "other";
            ds = ExamTimeLogic.ReadExamTimeInfo();
            Assert.Equal("2", Col(ds.Tables["Exam_List"], "ExamId"));
            Assert.Equal("2", Col(ds.Tables["Exam_Time"], "ExamId"));
            ds = ExamTimeLogic.ReadExamBaseInfo();
            Assert.Equal("2", Col(ds.Tables["Exam_List"], "ExamId"));
            Assert.Equal("g2", Col(ds.Tables["Stdnt_Group"], "GroupId"));
        }

        [Fact]
        public void GenExamTime_SeatsUnarrangedStudentsInSlotsOfRoomCapacity()
        {
            Arrange("s1", "1", 1, "0");
            // s1 is already seated for exam 1, so g1 has two unarranged students and all groups
            // together have four.
            Assert.Equal(2, ExamTimeLogic.GetNonArrageStudentCount("g1", "1"));
            Assert.Equal(4, ExamTimeLogic.GetNonArrageStudentCount("_ALL_", "1"));
            // Four students at two per slot fill two new slots, ids 2 and 3 after the existing 1,
            // on seats 1 and 2 in each; RetryTimes takes the last argument, 3.
            ExamTimeLogic.GenExamTime("_ALL_", "1", 2, "2024-01-02 08:00", "2024-01-02 10:00", 3);
            Assert.Equal("1,2,3", Col(Rows("select ExamTimeId from Exam_Time where ExamId='1' order by ExamTimeId"), "ExamTimeId"));
            DataTable t = Rows("select * from Stdnt_ExamInfo where ExamId='1' and StudentId<>'s1' order by StudentId");
            Assert.Equal("2,2,3,3", Col(t, "ExamTimeId"));
            Assert.Equal("1,2,1,2", Col(t, "SeatNo"));
            Assert.Equal("3,3,3,3", Col(t, "RetryTimes"));
            Assert.Equal(0, ExamTimeLogic.GetNonArrageStudentCount("_ALL_", "1"));

            // Only slot 2 gets the new times; slot 3 keeps its generated start.
            ExamTimeLogic.UpdateExamTime("1", 2, "2024-01-03 08:00", "2024-01-03 09:00");
            Assert.Equal("2024-01-03 08:00|2024-01-02 08:00", Service.Scalar("select StartTime from Exam_Time where ExamId='1' and ExamTimeId=2")
                + "|" + Service.Scalar("select StartTime from Exam_Time where ExamId='1' and ExamTimeId=3"));
        }

        [Fact]
        public void DeleteExamTime_RefusedWhileStudentsSit()
        {
            // s1 sits in slot 1 with state 2, and s2 sits in slot 2 with state 9.
            Arrange("s1", "1", 1, "2");
            Arrange("s2", "1", 2, "9");
            Sql("insert into Exam_Time(ExamId,RoomId,ExamTimeId,StartTime,EndTime) values('1',1,2,'a','b')");
            // Deleting slot 1 throws the in-exam message, and the call without a slot id throws as
            // well.
            Assert.Equal("该考次正在考试中，不允许删除！", Assert.Throws<Exception>(() => ExamTimeLogic.DeleteExamTime("1", "1")).Message);
            Assert.Throws<Exception>(() => ExamTimeLogic.DeleteExamTime("1"));
            // Slot 2 is removed together with its student s2.
            ExamTimeLogic.DeleteExamTime("1", "2");
            Assert.Equal("1", Col(Rows("select ExamTimeId from Exam_Time where ExamId='1'"), "ExamTimeId"));
            Assert.Equal("s1", Col(Rows("select StudentId from Stdnt_ExamInfo"), "StudentId"));
        }

        [Fact]
        public void StudentStates_ContinueResetOpenDeleteOffline()
        {
            // Seeded states: s1 is 3, s2 and s3 are 1 with logins 30 and 2 minutes ago, and s4 is
            // 9 with two retries.
            Arrange("s1", "1", 1, "3");
            Arrange("s2", "1", 1, "1", ",LoginTime,UsedTime,Photo", ",datetime('now','localtime','-30 minutes'),10,x'0102'");
            Arrange("s3", "1", 1, "1", ",LoginTime,ComputeName", ",datetime('now','localtime','-2 minutes'),'pc3'");
            Arrange("s4", "1", 1, "9", ",LoginTime", ",'2024-01-01 08:00'");
            Sql("update Stdnt_ExamInfo set RetryTimes=2 where StudentId='s4'");
            Func<string, string> id = sid => Service.Scalar("select Id from Stdnt_ExamInfo where StudentId='" + sid + "'");
            Func<string, string> row = sid => string.Join("|", Rows("select OnlineState,ExamType,RetryTimes,LoginTime from Stdnt_ExamInfo where StudentId='" + sid + "'").Rows[0].ItemArray);

            // The monitor lists only the state-1 students, with their photos.
            DataTable mon = ExamTimeLogic.getMonitorStudentInfo("1").Tables[0];
            Assert.Equal("s2,s3", Col(mon, "StudentId"));
            Assert.Equal(new byte[] { 1, 2 }, (byte[])mon.Rows[0]["Photo"]);
            // Only s2, whose login is 30 minutes old, is set offline with state 4; s3 stays at 1.
            Assert.Equal(1, ExamTimeLogic.setOffLineStudents());
            Assert.Equal("4,1", Service.Scalar("select OnlineState from Stdnt_ExamInfo where StudentId='s2'") + "," + Service.Scalar("select OnlineState from Stdnt_ExamInfo where StudentId='s3'"));

            // Returns 1 although two ids are given; s1 goes to state 0 with ExamType 0, no retries
            // and an empty LoginTime.
            Assert.Equal(1, ExamTimeLogic.OpenExam(new List<string> { "s1", "s3" }, "1"));
            Assert.Equal("0|0|0|", row("s1"));
            // Continue puts s1 in state 2 with ExamType 1 and counts one retry.
            Assert.Equal(1, ExamTimeLogic.ContinueExam(new List<string> { "s1" }, "1"));
            Assert.Equal("2|1|1|", row("s1"));
            // The overloads without an exam id take Stdnt_ExamInfo Id values; continuing s4 this
            // way keeps its LoginTime.
            ExamTimeLogic.ContinueExam(new List<string> { id("s4") });
            Assert.Equal("2|1|2|2024-01-01 08:00", row("s4"));
            // Each reset sets state 0 and ExamType 2, clears LoginTime and adds a retry: 2 becomes
            // 3 and then 4.
            Assert.Equal(1, ExamTimeLogic.ResetExam(new List<string> { "s4" }, "1"));
            Assert.Equal("0|2|3|", row("s4"));
            ExamTimeLogic.ResetExam(new List<string> { id("s4") });
            Assert.Equal("0|2|4|", row("s4"));
            // OpenExam by Id clears the state and the login but keeps ExamType 2 and RetryTimes 4.
            Sql("update Stdnt_ExamInfo set OnlineState='3',LoginTime='x' where StudentId='s4'");
            ExamTimeLogic.OpenExam(new List<string> { id("s4") });
            Assert.Equal("0|2|4|", row("s4"));

            Assert.Equal(1, ExamTimeLogic.DeleteStudentFromExam(new List<string> { "s3" }, "1"));
            ExamTimeLogic.DeleteStudentFromExam(new List<string> { id("s2") });
            Assert.Equal("s1,s4", Col(Rows("select StudentId from Stdnt_ExamInfo order by StudentId"), "StudentId"));
        }

        [Fact]
        public void CommitExam_JudgesThePapersAndMarksThemSubmitted()
        {
            string storeId = "t1";
            // A real store file t1 is created and listed in Store_List, holding keys A and C for
            // questions 1 and 2.
            new SQLiteStore(Path.Combine(SysEnv.AppPath, "data", "store_t1.db")).CreateNewStore();
            Sql("insert into Store_List(StoreId,StoreName,FileName) values('t1','题库','store_t1.db')");
            new QuestionStoreDac(storeId).ExecCommand(new[] {
                "insert into Store_Questions(QuesId,QuesType,QuesKey) values(1,'1','A')",
                "insert into Store_Questions(QuesId,QuesType,QuesKey) values(2,'1','C')" });
            Sql("update Mode_List set StoreId='" + storeId + "' where ModeId=1");
            Arrange("s1", "1", 1, "1", ",LoginTime", ",'2024-01-01 08:00'");
            XmlDocument paper = new XmlDocument();
            // The paper answers A, which is right for 10 points, and B, which is wrong for 5
            // points, so the judged total is 10.
            paper.LoadXml("<Paper ExamId='1' ExamneeId='s1' StoreId='" + storeId + "'>"
                + "<Subject QuesId='1' QuesType='1' Score='10' Answer='A' Result='0' Key=''/>"
                + "<Subject QuesId='2' QuesType='1' Score='5' Answer='B' Result='0' Key=''/></Paper>");
            // Written with CryptoFile to the paper path under exam 1 and student s1, where the
            // commit reads it.
            new CryptoFile().Write(ref paper, SysEnv.PaperPath + "1\\s1\\Paper_s1.epp");

            // Committing sets state 9, writes a result row carrying the exam name, and leaves one
            // Paper_s1(...).epp copy in the ExamPage folder.
            Assert.Equal(1, ExamTimeLogic.CommitExam(new List<string> { "s1" }, "1"));
            Assert.Equal("9", Service.Scalar("select OnlineState from Stdnt_ExamInfo where StudentId='s1'"));
            DataRow r = Rows("select * from Rslt_List where ExamId='1' and StudentId='s1'").Rows[0];
            Assert.Equal(10, Convert.ToDouble(r["TotalScore"]));
            Assert.Equal("期中考试", r["ExamName"].ToString());
            Assert.Single(Directory.GetFiles(Path.Combine(SysEnv.AppPath, "ExamPage", "1", "s1"), "Paper_s1(*).epp"));
        }

        [Fact]
        public void SendWarning_ReachesTheTerminal_CloseExam_ClosesTheRows()
        {
            TcpListener terminal = new TcpListener(IPAddress.Parse("127.0.0.2"), 2001);
            terminal.Start();
            string got = null;
            Thread t = new Thread(() => { using (TcpClient c = terminal.AcceptTcpClient()) got = new StreamReader(c.GetStream(), Service.GB).ReadLine(); });
            t.Start();
            try
            {
                // SendWarning sends the line WARNING to each listed address and replies OK.
                Assert.Equal("OK", ExamTimeLogic.SendWarning(new List<string> { "127.0.0.2" }));
                // Waits up to five seconds for the line to arrive.
                Assert.True(t.Join(5000));
                Assert.Equal("WARNING", got);
            }
            finally { terminal.Stop(); }
            // Once the listener has stopped, the same call replies BAD:.
            Assert.StartsWith("BAD:", ExamTimeLogic.SendWarning(new List<string> { "127.0.0.2" }));

            Arrange("s1", "1", 1, "1", ",ComputeName", ",'pc1'");
            Arrange("s2", "1", 1, "1", ",ComputeName", ",'pc2'");
            Arrange("s3", "1", 1, "1");
            string id1 = Service.Scalar("select Id from Stdnt_ExamInfo where StudentId='s1'");
            string id2 = Service.Scalar("select Id from Stdnt_ExamInfo where StudentId='s2'");
            // Both overloads close rows by Id: s1 and s2 go to state 3 and lose their ComputeName,
            // while s3, which is not listed, stays at 1.
            Assert.Equal("OK", ExamTimeLogic.CloseEaxam("1", new List<string> { id1 }));
            Assert.Equal("OK", ExamTimeLogic.CloseEaxam(new List<string> { id2 }));
            Assert.Equal("3|,3|,1|", string.Join(",", Rows("select OnlineState,ComputeName from Stdnt_ExamInfo order by StudentId").Rows
                .Cast<DataRow>().Select(r => r[0] + "|" + r[1])));
        }
        #endregion

        [Fact]
        public void CertPrinter_FourQueries()
        {
            // Adds a second slot for exam 1; s1 sits in slot 1 and s2 in slot 2, s1 also sits exam
            // 2, and s9 has no Stdnt_BaseInfo row.
            Sql("insert into Exam_Time(ExamId,RoomId,ExamTimeId,StartTime,EndTime) values('1',1,2,'2024-01-01 09:30','2024-01-01 10:30')");
            Arrange("s1", "1", 1, "0");
            Arrange("s2", "1", 2, "0");
            Arrange("s1", "2", 1, "0");
            Arrange("s9", "1", 2, "0", ",Name", ",'外校生'");

            // With an empty slot argument, s1 and s2 of exam 1 come back in a table named Examnees
            // and s9 is left out; slot 1 gives only s1 with its ExamneeId and start time.
            DataSet ds = CertPrinter.getStudents("1", "");
            Assert.Equal("Examnees", ds.Tables[0].TableName);
            Assert.Equal("s1,s2", Col(ds.Tables[0], "StudentId"));
            DataTable t = CertPrinter.getStudents("1", "1").Tables[0];
            Assert.Equal("s1|p1|2024-01-01 08:00", string.Join("|", t.Rows[0]["StudentId"], t.Rows[0]["ExamneeId"], t.Rows[0]["StartTime"]));
            Assert.Equal(1, t.Rows.Count);
            // A list of student ids selects s2 together with its slot's start time.
            Assert.Equal("s2|2024-01-01 09:30", string.Join("|", CertPrinter.getStudents("1", new List<string> { "s2" }).Tables[0].Rows.Cast<DataRow>().Select(r => r["StudentId"] + "|" + r["StartTime"])));
            // getAllStudents also includes s9, which has no base row.
            Assert.Equal("s1,s2,s9", Col(CertPrinter.getAllStudents("1").Tables[0], "StudentId", "StudentId"));
            // getSingleStudent gives s1's start times across both exams.
            Assert.Equal("2024-01-01 08:00,2024-06-01 08:00", Col(CertPrinter.getSingleStudent("s1").Tables[0], "StartTime", "StartTime"));
        }

        [Fact]
        public void UcSeat_ShowsNameIpStatePhotoAndRaisesOnClicked()
        {
            using (Form host = new Form())
            {
                ucSeat seat = new ucSeat();
                host.Controls.Add(seat);
                host.Show();
                seat.IP = "127.0.0.5";
                seat.StudentId = "s1";
                seat.StudentName = "张三";
                // StudentName reads back as the name followed by the IP in brackets.
                Assert.Equal("张三 [127.0.0.5]", seat.StudentName);
                PictureBox pic = Field<PictureBox>(seat, "picPhoto");
                // State 1 enables the photo box and state 4 disables it.
                seat.OnlienState = "1";
                Assert.True(pic.Enabled);
                seat.OnlienState = "4";
                Assert.False(pic.Enabled);

                Bitmap bmp = new Bitmap(4, 4);
                // Photo is set from another thread; the loop pumps messages up to 100 times, 10 ms
                // apart, until the image appears.
                Thread t = new Thread(() => seat.Photo = bmp);
                t.Start();
                t.Join();
                for (int i = 0; i < 100 && pic.Image == null; i++) { Application.DoEvents(); Thread.Sleep(10); }
                Assert.Same(bmp, pic.Image);

                string clicked = null;
                seat.onClicked += (id, name) => clicked = id + "/" + name;
                // OnDoubleClick is protected, so it is called through reflection; onClicked
                // receives the student id and the bare name.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pic, new object[] { EventArgs.Empty });
                Assert.Equal("s1/张三", clicked);

                // the name label covers the rest: a mouse double-click on it, as the window system delivers it
                clicked = null;
                Label lbl = Field<Label>(seat, "lblName");
                // Each message goes straight to the label's WndProc; lParam packs the point with y
                // in the high word and x in the low word, both 5, and wParam is 0 on the 0x202
                // messages.
                foreach (int msg in new[] { 0x201, 0x202, 0x203, 0x202 })
                    Call(lbl, "WndProc", Message.Create(lbl.Handle, msg, (IntPtr)(msg == 0x202 ? 0 : 1), (IntPtr)(5 << 16 | 5)));
                Assert.Equal("s1/张三", clicked);
            }
        }
    }
}
