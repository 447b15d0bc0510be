/*
 * Tests the start-up dialogs of the management program and the pages of FmSystemManage against the
 * in-process service: licence defaults, first password and login, site info, users, terminal
 * controls and backup span, backups and restore, data clearing, schema upgrade and the cover
 * image. Each test sets the service address and site id S001 in the static SysEnv, opens the form,
 * calls its handlers by name and checks the stored rows with Scalar. Release undoes the SysEnv
 * changes after every test. A second class runs the exam-centre page against the Centre fixture's
 * service as well.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lorririx.API.Common;
using Lorririx.API.Security;
using Lorririx.NetExam;
using Lorririx.NetExam.BLL;
using Lorririx.NetExam.UI;
using Xunit;

namespace NetExam.Tests
{
    using static Service;
    using static UI;

    /// <summary>
    /// The management program's start (licence state, login) and the jobs of FmSystemManage, each
    /// driven through the form's own handlers against the in-process service. The handlers show
    /// MessageBoxes and file dialogs; Answer() accepts them from a timer on the test thread.
    /// </summary>
    public class SystemManageTests : IDisposable
    {
        /// <summary>
        /// Set by Open or by the centre test; Release disposes it.
        /// </summary>
        FmSystemManage fm;

        public SystemManageTests()
        {
            Service.Start();
            Service.Reset();
            SysEnv.ServerIP = "127.0.0.1";
            SysEnv.SocketPort = Service.Port.ToString();
            // The site id. setPassword makes the super user under this id, as the user test shows.
            SysEnv.ProdID = "S001";
        }

        //also called by SystemManageCentreTests
        internal static void Release(Form fm)
        {
            if (fm != null) fm.Dispose();
            // SysEnv is static and shared by every test in the run, so each global a test may set
            // is cleared here.
            SysEnv.ProdID = SysEnv.UserId = SysEnv.UserRole = SysEnv.UserGroup = SysEnv.RegCode = "";
            SysEnv.IsReg = false;
        }

        public void Dispose()
        {
            Release(fm);
        }

        #region helpers
        void Open()
        {
            if (fm != null) fm.Dispose();
            // A fresh form each time, so a second Open shows what was stored rather than what was
            // typed.
            fm = new FmSystemManage(VersoinType.Full);
            fm.Show();
        }

        static int Count(string table)
        {
            // Scalar returns text, so the count is parsed into an int.
            return int.Parse(Scalar("select count(*) from " + table));
        }

        //Mono keeps no selection in a list on a tab page not yet shown
        internal static void ShowTab(Control c)
        {
            // Walks up the parent chain and selects every enclosing tab page, so pages nested in
            // other tabs are shown as well.
            for (; c != null; c = c.Parent)
                if (c is TabPage) ((TabControl)c.Parent).SelectedTab = (TabPage)c;
        }

        static string[] Items(ListView lv)
        {
            return lv.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }
        #endregion

        [Fact]
        public void Start_LicenceStateThenFirstPasswordThenLogin()
        {
            SysEnv.IsReg = true;
            SysEnv.PersonCapacity = 0;
            // Opening the registration dialog without a valid code resets the licence to the
            // unregistered defaults: IsReg false, five students and the default product name.
            using (DlgRegistry reg = new DlgRegistry())
                Assert.Contains("未注册", Field<Label>(reg, "lblInfo").Text);
            Assert.False(SysEnv.IsReg);
            Assert.Equal(5, SysEnv.PersonCapacity);
            Assert.Equal("考试系统", SysEnv.ProdName);

            // no user yet: no login; the first password makes the super user
            Assert.False(UserDal.getUser());
            SetPassword("pw1");
            Assert.True(UserDal.getUser());

            using (DlgLogin dlg = new DlgLogin())
            {
                dlg.Show();
                // The only user is the super user made just above.
                Field<ComboBox>(dlg, "cmbUser").SelectedIndex = 0;
                Field<TextBox>(dlg, "txtPwd").Text = "bad";
                Call(dlg, "btnOK_Click");
                // A wrong password leaves the dialog without OK and logs no one in.
                Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
                Assert.Equal("", SysEnv.UserId);
                Field<TextBox>(dlg, "txtPwd").Text = "pw1";
                Call(dlg, "btnOK_Click");
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }
            Assert.NotEqual("", SysEnv.UserId);
            // The login fills in the user id and role; the super user has role 1.
            Assert.Equal("1", SysEnv.UserRole);

            // once logged in, the password dialog changes one's own password
            SetPassword("pw2");
            // There is still one user: the change updated the logged-in user instead of adding
            // one.
            Assert.Equal(1, Count("Sys_User"));
            Assert.True(UserDal.Login(SysEnv.UserId, "pw2"));
        }

        static void SetPassword(string pwd)
        {
            using (DlgSetSitePwd dlg = new DlgSetSitePwd())
            {
                dlg.Show();
                // Both boxes get the same text, and the dialog then closes with OK.
                Field<TextBox>(dlg, "txtPwd").Text = pwd;
                Field<TextBox>(dlg, "txtPwd2").Text = pwd;
                Call(dlg, "btnOK_Click");
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }
        }

        [Fact]
        public void SaveSiteInfo_InsertsThenUpdatesTheOneRow()
        {
            Open();
            Field<TextBox>(fm, "txtSchoolName").Text = "第一考点";
            Field<TextBox>(fm, "txtAddress").Text = "北街1号";
            Assert.Equal(new[] { "保存成功" }, Answer(() => Call(fm, "btnSavePointInfo_Click")));
            // The save also sets SysEnv.Customer to the site name.
            Assert.Equal("第一考点", SysEnv.Customer);
            Assert.Equal("北街1号", Scalar("select Address from Schl_BaseInfo where SchoolId = 'S001'"));

            // On reopening the stored name is shown; the second save updates that row, so the
            // count stays 1.
            Open();
            Assert.Equal("第一考点", Field<TextBox>(fm, "txtSchoolName").Text);
            Field<TextBox>(fm, "txtSchoolName").Text = "第二考点";
            Assert.Equal(new[] { "保存成功" }, Answer(() => Call(fm, "btnSavePointInfo_Click")));
            Assert.Equal(1, Count("Schl_BaseInfo"));
            Assert.Equal("第二考点", Scalar("select SchoolName from Schl_BaseInfo"));
        }

        [Fact]
        public void Users_AddEditDelete_SuperUserAndSelfKept()
        {
            // The super user gets id S001, the ProdID, and the delete below must keep it.
            UserDal.setPassword(SysEnv.ProdID, "su");
            UserDal.AddUser("me", "本人", "2", "p", "");
            // me is the logged-in user, so deleting it must be refused as well.
            SysEnv.UserId = "me";
            // The add dialog offers this group by its name.
            Exec("insert into Stdnt_Group(GroupId,GroupName) values('g1','一组')");
            Open();
            ListView lv = Field<ListView>(fm, "lvUser");

            Answer(() => Call(fm, "btnAdd_Click"), f =>
            {
                Field<TextBox>(f, "txtUserId").Text = "u2";
                Field<TextBox>(f, "txtUserName").Text = "李四";
                Field<TextBox>(f, "txtPwd").Text = "p2";
                Field<ComboBox>(f, "cmbRole").SelectedItem = "管理员";
                Field<ComboBox>(f, "cmbGroup").SelectedItem = "一组";
                Call(f, "btnOK_Click");
            });
            Assert.Contains("u2", Items(lv));
            Assert.True(UserDal.Login("u2", "p2"));
            // The role 管理员 is stored as 2, and the group name as its id g1.
            Assert.Equal("2|g1", Scalar("select Role || '|' || GroupId from Sys_User where UserId = 'u2'"));

            // edit: the dialog gets role and group by name and must keep the group it was given
            lv.Items.Cast<ListViewItem>().First(i => i.Text == "u2").Selected = true;
            Answer(() => Call(fm, "btnEdit_Click"), f =>
            {
                Field<TextBox>(f, "txtUserName").Text = "王五";
                Field<ComboBox>(f, "cmbRole").SelectedItem = "组管理员";
                Call(f, "btnOK_Click");
            });
            // 组管理员 is stored as 5, and the group stays g1 although the dialog was only given its
            // name. The login shows the password is unchanged.
            Assert.Equal("王五|5|g1", Scalar("select UserName || '|' || Role || '|' || GroupId from Sys_User where UserId = 'u2'"));
            Assert.True(UserDal.Login("u2", "p2"));

            foreach (ListViewItem item in lv.Items) item.Selected = true;
            // All three users are selected. The super user and the current user are each refused
            // with a message, and u2 is deleted.
            List<string> texts = Answer(() => Call(fm, "btnDel_Click"));
            Assert.Contains("超级用户不允许删除！", texts);
            Assert.Contains("您不能删除自己！", texts);
            // The ordinal sort puts S001 before me.
            Assert.Equal(new[] { "S001", "me" }, Items(lv).OrderBy(s => s, StringComparer.Ordinal));
            Assert.False(UserDal.IsUserIdExist("u2"));
            Assert.Equal(2, Count("Sys_User"));
        }

        [Fact]
        public void ClientControlsRefusedUnregistered_BackupSpanSavedAndReloaded()
        {
            Open();
            Assert.Equal(new[] { "抱歉,该功能需要注册才能使用。" }, Answer(() => Call(fm, "btnSaveClientControl_Click")));
            // The refused save wrote nothing, and Sys_Param keeps the one row it started with.
            Assert.Equal(1, Count("Sys_Param"));
            Field<CheckBox>(fm, "chkShowPaper").Checked = true;
            // Checking the show-paper option enables the download-paper option.
            Assert.True(Field<CheckBox>(fm, "chkDownPaper").Enabled);

            Field<ComboBox>(fm, "cmbAutoBakSpan").SelectedIndex = 2;
            Assert.Equal(new[] { "设置成功。" }, Answer(() => Call(fm, "btnSaveBakParam_Click")));
            Open();
            // The stored span is shown after reopening.
            Assert.Equal(2, Field<ComboBox>(fm, "cmbAutoBakSpan").SelectedIndex);
            Field<ComboBox>(fm, "cmbAutoBakSpan").SelectedIndex = 3;
            Assert.Equal(new[] { "设置成功。" }, Answer(() => Call(fm, "btnSaveBakParam_Click")));
            Assert.Equal("3", Scalar("select ParaValue from Sys_Param where ParaName = 'AutoBakSpan'"));
            // The second save updated the span row in place, so there are two rows, not three.
            Assert.Equal(2, Count("Sys_Param"));

            //a stored terminal control is shown (password change closed is stored as "0")
            Exec("insert into Sys_Param(ParaName,ParaValue) values('UpdatePwdFlag','0')");
            Open();
            // A stored UpdatePwdFlag of '0' shows as checked.
            Assert.True(Field<CheckBox>(fm, "chkUpdatePwd").Checked);
        }

        [Fact]
        public void Backups_MakeListDownloadRestoreDelete_AndRestoreFromLocalFile()
        {
            // keep exists before the backup and later only after it, so a correct restore keeps
            // one user and drops the other.
            UserDal.AddUser("keep", "保留", "2", "p", "");
            Open();
            ListView lv = Field<ListView>(fm, "lvBakList");
            ShowTab(lv);
            Assert.Empty(lv.Items);
            // The link makes a backup on the service and lists it by its .bak file name.
            Assert.Equal(new[] { "备份成功!" }, Answer(() => Call(fm, "lnkBakeup_LinkClicked")));
            Assert.Single(lv.Items);
            Assert.EndsWith(".bak", lv.Items[0].Text);

            string local = Path.Combine(Path.GetTempPath(), "sysmanage_test.bak");
            // The file is deleted first, so the size check proves the download wrote it.
            File.Delete(local);
            lv.Items[0].Selected = true;
            Assert.Equal(new[] { "下载完成!" }, Answer(() => Call(fm, "btnDwonBak_Click"),
                f => AcceptFile(Field<SaveFileDialog>(fm, "saveFileDialog1"), local)));
            Assert.True(new FileInfo(local).Length > 0);

            UserDal.AddUser("later", "之后", "2", "p", "");
            // Only the last message, the one with the result, is checked.
            Assert.Equal("还原成功!", Answer(() => Call(fm, "btnRestore_Click")).Last());
            Assert.False(UserDal.IsUserIdExist("later"));
            Assert.True(UserDal.IsUserIdExist("keep"));

            UserDal.AddUser("later", "之后", "2", "p", "");
            Answer(() => Call(fm, "lnkBrowserLoacalBak_LinkClicked"),
                f => AcceptFile(Field<OpenFileDialog>(fm, "openFileDialog1"), local));
            Assert.Equal(local, Field<Label>(fm, "lblLocalBakFile").Text);
            // Restoring from the downloaded local file gives the same result as restoring the
            // backup on the service.
            Assert.Equal("还原成功!", Answer(() => Call(fm, "btnRevert_Click")).Last());
            Assert.False(UserDal.IsUserIdExist("later"));
            Assert.True(UserDal.IsUserIdExist("keep"));

            //a download that fails says so and leaves the form usable
            File.Delete(local);
            // Port 1 makes the connection fail; there is one message, and afterwards the form is
            // enabled again.
            SysEnv.SocketPort = "1";
            Assert.Single(Answer(() => Call(fm, "btnDwonBak_Click"), f => AcceptFile(Field<SaveFileDialog>(fm, "saveFileDialog1"), local)));
            Assert.True(fm.Enabled);
            SysEnv.SocketPort = Service.Port.ToString();
            // Once the backup files are gone from the service's folder, the download fails and
            // reports it.
            foreach (string f in Directory.GetFiles(Path.Combine(SysEnv.AppPath, "data_bak"))) File.Delete(f);
            Assert.Equal(new[] { "抱歉，下载失败!" }, Answer(() => Call(fm, "btnDwonBak_Click"),
                f => AcceptFile(Field<SaveFileDialog>(fm, "saveFileDialog1"), local)));

            lv.Items[0].Selected = true;
            // The context-menu delete removes the selected backup from both the list and the
            // folder.
            Answer(() => Call(fm, "miDelete_Click"));
            Assert.Empty(lv.Items);
            Assert.Empty(Directory.GetFiles(Path.Combine(SysEnv.AppPath, "data_bak")));
        }

        /// <summary>
        /// Every table that clearing and initialising act on; Sys_User and Sys_Param are not among
        /// them.
        /// </summary>
        static readonly string[] DataTables = { "Schl_BaseInfo", "Schl_Msg", "Stdnt_BaseInfo", "Stdnt_ExamInfo", "Exam_List", "Mode_List",
            "Mode_Param", "Paper_List", "Paper_Questions", "Rslt_List", "Stdnt_Group", "Schl_Place", "Exam_Time" };

        static void Seed()
        {
            // One row per table. The "or ignore" inserts skip rows left over from the previous
            // case, and the other tables simply gain a row.
            Exec(new[] {
                "insert or ignore into Schl_BaseInfo(Id,SchoolId) values(1,'S001')", "insert or ignore into Schl_Msg(Id) values(1)",
                "insert or ignore into Stdnt_BaseInfo(StudentId) values('s1')", "insert or ignore into Stdnt_ExamInfo(Id,StudentId,ExamId,IsJudge) values(1,'s1','e1','1')",
                "insert or ignore into Exam_List(ExamId) values('e1')", "insert or ignore into Mode_List(ModeId) values('m1')",
                "insert into Mode_Param(ModeId) values('m1')", "insert or ignore into Paper_List(PaperId) values('p1')",
                "insert into Paper_Questions(PaperId) values('p1')", "insert into Rslt_List(StudentId,ExamId) values('s1','e1')",
                "insert or ignore into Stdnt_Group(GroupId) values('g1')", "insert or ignore into Schl_Place(RoomId) values(1)",
                "insert into Exam_Time(ExamId) values('e1')" });
        }

        [Fact]
        public void ClearData_EachCheckboxItsTables_InitialiseClearsAll()
        {
            // Each checkbox with the tables it must empty; every other table must keep its row.
            var cases = new Dictionary<string, string[]> {
                { "chkStudent", new[] { "Stdnt_BaseInfo", "Stdnt_ExamInfo" } },
                { "chkResult", new[] { "Rslt_List" } },
                { "chkPaperMode", new[] { "Paper_Questions", "Paper_List", "Mode_List" } },
                { "chkExamInfo", new[] { "Exam_Time", "Exam_List" } },
                { "chkExamTime", new[] { "Exam_Time" } } };
            Open();
            foreach (var c in cases)
            {
                Seed();
                // Exactly one checkbox is checked in each case.
                foreach (string chk in cases.Keys) Field<CheckBox>(fm, chk).Checked = chk == c.Key;
                Assert.True(Field<Button>(fm, "btnDataDelete").Enabled);
                Assert.Equal("数据已清空！", Answer(() => Call(fm, "btnDataDelete_Click")).Last());
                foreach (string table in DataTables)
                    Assert.True(c.Value.Contains(table) == (Count(table) == 0), c.Key + ": " + table);
                if (c.Key == "chkResult")
                    Assert.Equal("0", Scalar("select IsJudge from Stdnt_ExamInfo"));
            }

            Seed();
            UserDal.AddUser("u1", "张三", "2", "p", "");
            //a mouse click on the link
            Assert.Equal(new[] { "初始化成功!" }, Answer(() => UI.Click(Field<LinkLabel>(fm, "linkDataInitialize"), 5, 5)).Skip(2));
            foreach (string table in DataTables)
                Assert.True(Count(table) == 0, table);
            // Initialising keeps users: u1 is still the only one.
            Assert.Equal(1, Count("Sys_User"));
        }

        [Fact]
        public void DatabaseUpgrade_AddsMissingColumnsPastExistingOnes()
        {
            // Removes GroupId, so the upgrade has a column to add back.
            Exec("alter table Sys_User drop column GroupId");
            Open();
            Assert.Equal(new[] { "数据升级完成!" }, Answer(() => Call(fm, "btnUpgrade_Click")));
            Assert.Equal("1", Scalar("select count(*) from pragma_table_info('Sys_User') where name = 'GroupId'"));
            // After the upgrade, a GOIN request for s1 gets a reply without BAD.
            Assert.DoesNotContain("BAD", Send("GOIN:s1"));
        }

        [Fact]
        public void CoverImage_ReplacesTheImagesFolderContent()
        {
            // The form's images folder under the start-up path, seeded with a file that the new
            // cover must replace.
            string images = Path.Combine(Application.StartupPath, "images");
            Directory.CreateDirectory(images);
            File.WriteAllText(Path.Combine(images, "old.jpg"), "old");
            string pic = Path.Combine(Path.GetTempPath(), "cover_test.png");
            // Four bytes under a .png name; only the file name is checked.
            File.WriteAllBytes(pic, new byte[] { 137, 80, 78, 71 });
            try
            {
                Open();
                Answer(() => Call(fm, "btnSetImage_Click"), f => AcceptFile(Field<OpenFileDialog>(fm, "openFileDialog1"), pic));
                Assert.Equal(new[] { "cover_test.png" }, Directory.GetFiles(images).Select(Path.GetFileName));
            }
            finally
            {
                // The folder is removed even when an assertion fails.
                Directory.Delete(images, true);
            }
        }
    }

    /// <summary>The exam-centre page of FmSystemManage against a second service (the Centre fixture).</summary>
    public class SystemManageCentreTests : IClassFixture<Centre>, IDisposable
    {
        FmSystemManage fm;

        /// <summary>
        /// The Centre fixture's service runs alongside; this site's own service is started and
        /// reset per test, as in SystemManageTests.
        /// </summary>
        public SystemManageCentreTests(Centre c)
        {
            Service.Start();
            Service.Reset();
            SysEnv.ServerIP = "127.0.0.1";
            SysEnv.SocketPort = Service.Port.ToString();
            SysEnv.ProdID = "S001";
        }

        public void Dispose()
        {
            SystemManageTests.Release(fm);
        }

        //a mouse click on the link of the first row's cell in the column
        List<string> Click(string column)
        {
            DataGridView dgv = Field<DataGridView>(fm, "dgvCenterExamList");
            SystemManageTests.ShowTab(dgv);
            Rectangle cell = dgv.GetCellDisplayRectangle(Field<DataGridViewColumn>(fm, column).Index, 0, false);
            // The click lands 10 pixels in and halfway down the first row's cell in that column,
            // and the messages it raises are returned.
            return Answer(() => UI.Click(dgv, cell.X + 10, cell.Y + cell.Height / 2));
        }

        [Fact]
        public void Centre_ConnectListDownloadUploadResults_UploadSiteAndStudents()
        {
            // Creates a store on the centre, and then a mode and an exam there that use it.
            string storeId = Centre.Call("CREATSTORE:admin:P1:中心题库");
            Centre.Exec(null, "replace into Mode_List(ModeId,ModeName,StoreId) values('M1','模式一','" + storeId + "')",
                "replace into Exam_List(ExamId,ExamName,StoreId,ModeId) values('E1','中心考试','" + storeId + "','M1')");
            // The site row, one student and that student's score, all to be uploaded.
            Exec(new[] { "insert into Schl_BaseInfo(SchoolId,SchoolName) values('S001','一中')",
                "insert into Stdnt_BaseInfo(StudentId,Name,SchoolId) values('s1','张三','S001')",
                "insert into Rslt_List(SchoolId,StudentId,Name,ExamId,TotalScore) values('S001','s1','张三','E1',90)" });
            // A stored centre address, which the form must show on opening.
            ConfigHelper.setCenterServerIP("127.0.0.9");
            fm = new FmSystemManage(VersoinType.Full);
            fm.Show();
            ToolStripTextBox txt = Field<ToolStripTextBox>(fm, "txtCenterServer");
            Assert.Equal("127.0.0.9", txt.Text);
            Assert.Equal(txt.Size, txt.Control.Size);   //as wide as designed, so a mouse click reaches it
            txt.Text = Centre.IP;
            // Connecting with the fixture's address lists the centre's exam and stores that
            // address.
            Assert.Empty(Answer(() => Call(fm, "btnConnectCenter_Click")));
            DataGridView dgv = Field<DataGridView>(fm, "dgvCenterExamList");
            Assert.Equal("中心考试", dgv.Rows.Cast<DataGridViewRow>().Single().Cells["ColExamName"].Value);
            Assert.Equal(Centre.IP, ConfigHelper.getCenterServerIP());

            Assert.Equal(new[] { "考点信息上传成功，待考试中心审核通过后即可进行其他操作！" },
                Answer(() => Call(fm, "btnUpSchlInfo_Click")));
            // The exam cannot be downloaded until the centre approves the site.
            Assert.Equal(new[] { "您的考点信息尚未通过审核！" }, Click("ColDown"));
            Centre.Exec(null, "update Schl_BaseInfo set AuditFlag = 1 where SchoolId = 'S001'");

            Assert.Equal(new[] { "下载考试操作成功！" }, Click("ColDown"));
            Assert.Equal("中心考试", Scalar("select ExamName from Exam_List where ExamId = 'E1'"));
            Assert.Equal(new[] { "上传成绩操作成功！" }, Click("ColUpload"));
            // The score reached the centre's store through port 1103.
            Assert.Equal("90", DbHandler.ExecuteScalar(Centre.IP, 1103, "select cast(TotalScore as integer) from Rslt_List where StudentId = 's1'"));

            Exec("insert into Stdnt_BaseInfo(StudentId,Name,SchoolId) values('s2','李四','S001')");
            // The students button uploads the new local student.
            Assert.Equal(new[] { "考生信息上传成功！" }, Answer(() => Call(fm, "btnUpStdntInfo_Click")));
            Assert.Equal("李四", DbHandler.ExecuteScalar(Centre.IP, 1103, "select Name from Stdnt_BaseInfo where StudentId = 's2'"));
        }
    }
}
