/*
 * Exercises the student register form and the group dialog end to end. Each test starts the
 * in-process service, seeds two groups and three students, opens the form, calls its handlers by
 * name and reads its fields by name, then checks both the grid and the stored rows with Scalar.
 * Answer wraps each action; its result is compared with the texts of the messages raised, and its
 * callback fills in any dialog that opens. Helpers write Excel files with NPOI into a per-test
 * temp folder. Dispose deletes that folder and resets the licence globals the tests change,
 * because SysEnv is shared by every test.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;
using Lorririx.NetExam.UI;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace NetExam.Tests
{
    using static Service;
    using static UI;

    /// <summary>
    /// The student register (FmStudentRegistry) and DlgGroupSet, driven through their own handlers
    /// against the in-process service; MessageBoxes and dialogs are answered by Answer(). The print
    /// preview needs a printer queue (Mono asks CUPS), as .ci/run sets up.
    /// </summary>
    public class StudentTests : IDisposable
    {
        /// <summary>
        /// The form under test: Open replaces it and Dispose releases it, so at most one register
        /// is live per test.
        /// </summary>
        FmStudentRegistry fm;
        /// <summary>
        /// The folder name is unique per test instance, so import and photo files never collide
        /// between tests; it is created in the constructor and deleted with its contents in
        /// Dispose.
        /// </summary>
        string dir = Path.Combine(Path.GetTempPath(), "stutest_" + Guid.NewGuid().ToString("N"));

        public StudentTests()
        {
            Service.Start();
            // Reset gives each test an empty store before the seed rows below are inserted.
            Service.Reset();
            SysEnv.ServerIP = "127.0.0.1";
            // The form reaches the service through these globals, so they must be set before any
            // form loads data.
            SysEnv.SocketPort = Service.Port.ToString();
            SysEnv.UserRole = SysEnv.UserGroup = SysEnv.ProdID = "";
            Service.Send("CHKLIC:");   // unregistered: IsReg false, RegCode "", 5 students
            Directory.CreateDirectory(dir);
            // Seed: 1001 and 1002 are in G1 and approved (OnlineState '1'), and 1003 is in G2 and
            // not approved; 张 matches 1001 and 1003, and the filter, delete, approve and group
            // tests rely on exactly these values.
            Exec("insert into Stdnt_Group(GroupId,GroupName) values('G1','一班')",
                "insert into Stdnt_Group(GroupId,GroupName) values('G2','二班')",
                "insert into Stdnt_BaseInfo(StudentId,Name,GroupId,OnlineState) values('1001','张三','G1','1')",
                "insert into Stdnt_BaseInfo(StudentId,Name,GroupId,OnlineState) values('1002','李四','G1','1')",
                "insert into Stdnt_BaseInfo(StudentId,Name,GroupId,OnlineState) values('1003','张五','G2','0')");
        }

        public void Dispose()
        {
            if (fm != null) fm.Dispose();
            // SysEnv is static, so the licence state a test sets would otherwise leak into the
            // next test.
            SysEnv.IsReg = false;
            SysEnv.RegCode = "";
            Directory.Delete(dir, true);
        }

        #region helpers
        FmStudentRegistry Open()
        {
            // The previous form is disposed first, so only one register is bound to the service.
            if (fm != null) fm.Dispose();
            fm = new FmStudentRegistry();
            fm.Show();
            // Pumps pending window messages so the work queued by Show finishes before the test
            // reads the grid.
            Application.DoEvents();
            return fm;
        }

        T F<T>(string name)
        {
            return Field<T>(fm, name);
        }

        static void Click(Form f, string text)
        {
            // First throws when no button has exactly this text, so a renamed button fails the
            // test instead of silently doing nothing.
            f.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
        }

        // grid column 0 (考号) of the shown rows
        string[] Ids()
        {
            // The new row is skipped because its cell has no value, and ToString on it would
            // throw.
            return F<DataGridView>("dgvStudent").Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value.ToString()).ToArray();
        }

        void Select(params string[] ids)
        {
            DataGridView dgv = F<DataGridView>("dgvStudent");
            DataGridViewRow[] rows = dgv.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && ids.Contains(r.Cells[0].Value.ToString())).ToArray();
            // The current cell is moved first because moving it changes the selection;
            // ClearSelection then drops that implicit selection, so only the listed rows end up
            // selected. rows[0] throws if none of the ids is shown.
            dgv.CurrentCell = rows[0].Cells[0];
            dgv.ClearSelection();
            foreach (DataGridViewRow r in rows) r.Selected = true;
        }

        string Msg()
        {
            // The first child of the message control holds the text the form last reported.
            return F<Lorririx.API.UI.ucMsg>("ucMsg1").Controls[0].Text;
        }

        void Save()
        {
            Call(fm, "tBtnSave_Click");
        }

        static DataRow AddRow(DataTable t, string id, string name)
        {
            // Only the id and name are set and the other columns keep the table's defaults; the
            // row is Added to the form's own DataSet, so the next save picks it up.
            DataRow r = t.NewRow();
            r["StudentId"] = id;
            r["Name"] = name;
            t.Rows.Add(r);
            return r;
        }

        string Xls(string name, params string[][] rows)
        {
            // Writes an .xls workbook (HSSF) whose first row is the header; every cell is set as a
            // string, so ids stay text exactly as given.
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            for (int i = 0; i < rows.Length; i++)
            {
                IRow row = sheet.CreateRow(i);
                for (int c = 0; c < rows[i].Length; c++) row.CreateCell(c).SetCellValue(rows[i][c]);
            }
            string path = Path.Combine(dir, name);
            // The stream is closed before the path is returned, so the form can open the file.
            using (FileStream fs = File.Create(path)) book.Write(fs);
            return path;
        }

        //a mouse click on the grid's new row
        static void ClickNewRow(DataGridView dgv)
        {
            // The point is 5 pixels inside the first cell of the new row, so the grid starts a new
            // row the way a user's click would and makes it the current row.
            Rectangle cell = dgv.GetCellDisplayRectangle(0, dgv.NewRowIndex, false);
            UI.Click(dgv, cell.X + 5, cell.Y + 5);
        }

        static DragEventArgs Drop(string file)
        {
            // A drop of a single file path in the FileDrop format, offering Copy.
            return new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
        }

        static string Photo(string id)
        {
            // The first two bytes of the stored photo as hex, or an empty result when the student
            // has no photo.
            return Scalar("select hex(substr(Photo,1,2)) from Stdnt_BaseInfo where StudentId='" + id + "'");
        }
        #endregion

        [Fact]
        public void Register_LoadsAndFiltersByGroupAndSearchText()
        {
            Open();
            Assert.Equal(new[] { "1001", "1002", "1003" }, Ids());
            // Row 2 is 1003, the only unapproved student, and the grid paints it red.
            Assert.Equal(Color.Red, F<DataGridView>("dgvStudent").Rows[2].DefaultCellStyle.ForeColor);

            ToolStripComboBox group = F<ToolStripComboBox>("cmbGroup");
            group.ComboBox.SelectedValue = "G1";
            // Picking a group filters by its id.
            Assert.Equal(new[] { "1001", "1002" }, Ids());
            F<ToolStripComboBox>("cmbSearchKey").Text = "张";
            Assert.Equal(new[] { "1001" }, Ids());
            // The group and search filters combine: G1 with 张 leaves only 1001. Clearing the group
            // keeps the text filter, so 1001 and 1003 match.
            group.ComboBox.SelectedValue = "";
            Assert.Equal(new[] { "1001", "1003" }, Ids());
        }

        [Fact]
        public void Save_AddsAndEditsRows_RefusesEmptyIdNameDuplicateAndPastTheLimit()
        {
            Open();
            DataTable t = F<DataSet>("ds").Tables["Stdnt_BaseInfo"];
            DataRow r = AddRow(t, "", "王六");
            // Checks run in this order and each refusal stops the save: empty id, then empty name,
            // then an id that is already stored.
            Assert.Equal(new[] { "考号不允许为空。" }, Answer(Save));
            r["StudentId"] = "1004";
            r["Name"] = "";
            Assert.Equal(new[] { "姓名不允许为空。" }, Answer(Save));
            r["Name"] = "王六";
            r["StudentId"] = "1001";
            Assert.Equal(new[] { "1001 考号重复。" }, Answer(Save));
            // None of the refused saves wrote a row.
            Assert.Equal("3", Scalar("select count(*) from Stdnt_BaseInfo"));

            r["StudentId"] = "1004";
            t.Rows[0]["StudentId"] = "0999";    // an edited row is found by its old id
            t.Rows[0]["Name"] = "张三丰";
            // Two changes are saved together: the new 1004, and the edited row, which replaces
            // 1001 with 0999.
            Assert.Empty(Answer(Save));
            Assert.Equal("保存成功,共保存 2 条记录。", Msg());
            Assert.Equal("王六", Scalar("select Name from Stdnt_BaseInfo where StudentId='1004'"));
            Assert.Equal("张三丰", Scalar("select Name from Stdnt_BaseInfo where StudentId='0999'"));
            Assert.Equal("0", Scalar("select count(*) from Stdnt_BaseInfo where StudentId='1001'"));

            // unregistered: at most 5 students
            AddRow(t, "1005", "赵七");
            // 0999, 1002, 1003, 1004 and 1005 make five, which is the unregistered limit set by
            // CHKLIC in the constructor. The sixth student is refused and nothing is written.
            Assert.Empty(Answer(Save));
            AddRow(t, "1006", "钱八");
            Assert.Equal(new[] { "抱歉,当前授权最多只能录入 5 个考生。" }, Answer(Save));
            Assert.Equal("5", Scalar("select count(*) from Stdnt_BaseInfo"));

            // the store refuses the row (its id was taken meanwhile): the user is told
            Exec("insert into Stdnt_BaseInfo(StudentId,Name) values('1006','孙九')");
            SysEnv.IsReg = true;
            Assert.Empty(Answer(Save));
            Assert.Equal("抱歉，操作失败了，请重新试一下吧。", Msg());
        }

        [Fact]
        public void NewRow_TypedIntoTheGrid_IsSavedWithTheGroupPicked()
        {
            Open();
            DataGridView dgv = F<DataGridView>("dgvStudent");
            // The index is read from the column field, so the test does not depend on column
            // order.
            int group = F<DataGridViewColumn>("ColGroup").Index;
            foreach (string id in new[] { "1004", "1005" })
            {
                ClickNewRow(dgv);
                dgv.CurrentCell.Value = id;
                // Column 1 is the name.
                dgv[1, dgv.CurrentRow.Index].Value = "新生";
                dgv[group, dgv.CurrentRow.Index].Value = "二班";   // the drop-down's text, as Mono's combo cell gives it
            }
            // Row 4 is the second new student, since rows 0 to 2 are the seed and row 3 is 1004.
            // The combo cell shows the group name.
            Assert.Equal("二班", dgv[group, 4].FormattedValue);
            ClickNewRow(dgv);   // left empty: not saved
            Assert.Empty(Answer(Save));
            Assert.Equal(new[] { "1001", "1002", "1003", "1004", "1005" }, Ids());
            // The name 二班 typed into the combo was stored as its id G2 for both new students.
            Assert.Equal("G2,G2", Scalar("select group_concat(GroupId) from Stdnt_BaseInfo where Name='新生'"));
        }

        [Fact]
        public void Delete_RemovesTheSelectedStudentsAndTheirExamEntries()
        {
            // An exam entry for 1002 lets the test check that deleting a student also removes its
            // exam rows.
            Exec("insert into Stdnt_ExamInfo(StudentId,ExamId) values('1002','E1')");
            Open();
            F<DataSet>("ds").Tables["Stdnt_BaseInfo"].Rows[0]["Name"] = "张三丰";   // an edit not yet saved
            Select("1002", "1003");
            // One confirmation covers all the selected rows, and the delete is written at once,
            // without a save.
            Assert.Equal(new[] { "您确定要删除选定的考生信息吗？" }, Answer(() => Call(fm, "tBtnDel_Click")));
            Assert.Equal(new[] { "1001" }, Ids());
            Assert.Equal("1", Scalar("select count(*) from Stdnt_BaseInfo"));
            Assert.Equal("0", Scalar("select count(*) from Stdnt_ExamInfo"));
            // The unsaved edit to 1001 is still pending after the delete, and this save writes it.
            Assert.Empty(Answer(Save));
            Assert.Equal("张三丰", Scalar("select Name from Stdnt_BaseInfo where StudentId='1001'"));
        }

        [Fact]
        public void ApproveAndRefuse_MarkTheSelectedRows_StoredOnSave()
        {
            Open();
            F<DataGridView>("dgvStudent").ClearSelection();
            // With no row selected the accept handler only shows this hint.
            Assert.Equal(new[] { "请选择要审核的记录（点击或拖动记录行的头部）。" }, Answer(() => Call(fm, "btnAccept_Click")));
            Select("1003");
            // 1003 is approved ('1') and 1001 and 1002 are refused ('0'), reversing their seeded
            // states, so the stored values can only come from this save.
            Call(fm, "btnAccept_Click");
            Select("1001", "1002");
            Call(fm, "btnRefuse_Click");
            Assert.Empty(Answer(Save));
            Assert.Equal("1", Scalar("select OnlineState from Stdnt_BaseInfo where StudentId='1003'"));
            // StudentId<'1003' is a string comparison and picks 1001 and 1002.
            Assert.Equal("0,0", Scalar("select group_concat(OnlineState) from Stdnt_BaseInfo where StudentId<'1003'"));
        }

        [Fact]
        public void Import_RefusedUnregistered_ThenDialogAndDropInsertNewStudents()
        {
            // A header row, one new student, one whose id 1001 already exists and a blank row;
            // only 2001 should be added.
            string xls = Xls("a.xls", new[] { "考号", "姓名", "性别", "组别", "备注" }, new[] { "2001", "周一", "男", "二班", "x" },
                new[] { "1001", "重名", "", "", "" }, new[] { "", "", "", "", "" });
            Open();
            // Unregistered, the import button only reports in the message area. The drag-and-drop
            // path is tried next.
            Call(fm, "tBtnImport_Click");
            Assert.Equal("抱歉，此功能需要注册后才能使用!", Msg());
            DragEventArgs drop = Drop(xls);
            Call(fm, "dgvStudent_DragEnter", null, drop);
            Assert.Equal(DragDropEffects.Copy, drop.Effect);
            Call(fm, "dgvStudent_DragDrop", null, drop);
            // The drop is accepted as Copy, but the unregistered import still adds nothing, so the
            // seed's three rows remain.
            Assert.Equal("3", Scalar("select count(*) from Stdnt_BaseInfo"));

            SysEnv.IsReg = true;
            SysEnv.RegCode = "TEST";
            // The import dialog gets the file path and its 导入 button is clicked.
            Answer(() => Call(fm, "tBtnImport_Click"), f => { f.Controls.OfType<TextBox>().First().Text = xls; Click(f, "导入"); });
            Assert.Equal(new[] { "1001", "1002", "1003", "2001" }, Ids());
            // Sex and group come from the file, and 二班 is stored as its id G2. This import stores
            // OnlineState '0', while the drop import below stores '1'.
            Assert.Equal("周一|男|G2|0", Scalar("select Name||'|'||Sex||'|'||GroupId||'|'||OnlineState from Stdnt_BaseInfo where StudentId='2001'"));
            // The existing 1001 keeps its name: a duplicate id is skipped, not overwritten.
            Assert.Equal("张三", Scalar("select Name from Stdnt_BaseInfo where StudentId='1001'"));
            // nothing new: the dialog says so and stays open
            Assert.Equal(new[] { "没有导入任何记录：考号为空或已经存在。" }, Answer(() => Call(fm, "tBtnImport_Click"), f => { f.Controls.OfType<TextBox>().First().Text = xls; Click(f, "导入"); f.Close(); }));

            // The group column is third here but fifth in a.xls, and G1 is still stored, so
            // columns are matched by header text rather than by position.
            Call(fm, "dgvStudent_DragDrop", null, Drop(Xls("b.xls", new[] { "考号", "姓名", "组别" }, new[] { "3001", "吴二", "一班" }, new[] { "", "", "" })));
            Assert.Contains("3001", Ids());
            Assert.Equal("G1|1", Scalar("select GroupId||'|'||OnlineState from Stdnt_BaseInfo where StudentId='3001'"));
        }

        [Fact]
        public void Export_WritesTheShownRowsToAnXlsThatReadsBack()
        {
            Open();
            // Export writes only the rows the grid shows, so the G1 filter limits the file to 1001
            // and 1002.
            F<ToolStripComboBox>("cmbGroup").ComboBox.SelectedValue = "G1";
            string xls = Path.Combine(dir, "out.xls");
            Answer(() => Call(fm, "tBtnOutport_Click"), f => { f.Controls.OfType<TextBox>().First().Text = xls; Click(f, "导出"); });
            // The file is read back with the form's own importer; its headers are the grid's
            // column captions.
            DataTable t = new DataImport().ImportFromExcel(xls);
            Assert.Equal(new[] { "考号", "姓名", "性别", "身份证号", "组别", "部门", "登录密码", "审核状态" }, t.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The group is exported as its name, and the status as the stored 0 or 1.
            Assert.Equal(new[] { "1001|张三|一班|1", "1002|李四|一班|1" }, t.Rows.Cast<DataRow>().Select(r => r["考号"] + "|" + r["姓名"] + "|" + r["组别"] + "|" + r["审核状态"]));
            // The importer returns null for a missing file instead of throwing.
            Assert.Null(new DataImport().ImportFromExcel(Path.Combine(dir, "none.xls")));
        }

        [Fact]
        public void Print_PreviewShowsTheGridRows()
        {
            Open();
            int three = PrintedHeight(), one;
            // A search for 1001 leaves a single row.
            F<ToolStripComboBox>("cmbSearchKey").Text = "1001";
            one = PrintedHeight();
            // header + 3 rows against header + 1 row
            Assert.InRange(three / (double)one, 1.9, 2.1);
        }

        // height of the ink on the one preview page
        int PrintedHeight()
        {
            PreviewPageInfo[] pages = null;
            // The preview dialog's document is printed through a PreviewPrintController, which
            // renders pages to images instead of sending a job; closing the dialog then ends the
            // handler.
            Assert.Empty(Answer(() => Call(fm, "tBtnPrint_Click"), f =>
            {
                PrintDocument doc = ((PrintPreviewDialog)f).Document;
                PreviewPrintController pc = new PreviewPrintController();
                doc.PrintController = pc;
                doc.Print();
                pages = pc.GetPreviewPageInfo();
                f.Close();
            }));
            // All rows fit on one page, so the measurement uses only that page.
            Assert.Single(pages);
            // The preview image is copied into a Bitmap so GetPixel can read it.
            using (Bitmap b = new Bitmap(pages[0].Image))
            {
                // Scans from the top, sampling every second column of each pixel row, and records
                // the first and last rows with a pixel darker than 0.5 brightness. For example,
                // ink from y=100 to y=220 gives 120.
                int top = -1, bottom = -1;
                for (int y = 0; y < b.Height; y++)
                    for (int x = 0; x < b.Width; x += 2)
                        if (b.GetPixel(x, y).GetBrightness() < 0.5) { if (top < 0) top = y; bottom = y; break; }
                // A blank page gives 0.
                return bottom - top;
            }
        }

        [Fact]
        public void Photo_FromFileCameraAndFolderIsStoredAndShown_ClearRemovesIt()
        {
            // A plain 300×400 JPEG named after student 1003 serves both the file import and the
            // folder import. In the folder, 9999.jpg has no student and 1002.txt is not a picture.
            string jpg = Path.Combine(dir, "1003.jpg");
            using (Bitmap b = new Bitmap(300, 400)) b.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);
            File.Copy(jpg, Path.Combine(dir, "9999.jpg"));
            File.WriteAllText(Path.Combine(dir, "1002.txt"), "");
            Open();
            PictureBox pic = F<PictureBox>("picPhoto");

            // camera: the current student gets the PNG, then the next row becomes current
            Select("1001");
            // The capture dialog's 拍照 button takes the picture, and the dialog is then closed.
            Answer(() => Call(fm, "btnVideoCatch_Click"), f => { Click(f, "拍照"); f.Close(); });
            Assert.Equal("8950", Photo("1001"));
            // The current row moved from 0 to 1.
            Assert.Equal(1, F<DataGridView>("dgvStudent").CurrentRow.Index);

            DataTable t = F<DataSet>("ds").Tables["Stdnt_BaseInfo"];
            t.Rows[2]["Name"] = "张六";   // edits not yet saved stay to be saved
            // 1002 is now the current row, so the file accepted in the open dialog becomes its
            // photo.
            Answer(() => Call(fm, "btnImportPic_Click"), f => AcceptFile(F<OpenFileDialog>("openFileDialog1"), jpg));
            Assert.Equal("424D", Photo("1002"));
            // The shown image is 126×148, not the 300×400 of the source file.
            Assert.Equal(new Size(126, 148), pic.Image.Size);
            Assert.Empty(Answer(Save));
            Assert.Equal("张六", Scalar("select Name from Stdnt_BaseInfo where StudentId='1003'"));

            // The folder dialog gets the temp folder; the only file there that matches a student's
            // id is 1003.jpg.
            Answer(() => Call(fm, "bbtnImportPhoto_Click"), f => { f.Controls.OfType<TextBox>().First().Text = dir; Click(f, "导入"); });
            Assert.Equal("424D", Photo("1003"));
            Select("1003");
            // Selecting 1003 loads its stored photo into the picture box.
            Assert.Equal(new Size(126, 148), pic.Image.Size);

            F<DataSet>("ds").Tables["Stdnt_BaseInfo"].Rows[0]["Name"] = "张三丰";
            // After a confirmation, the photo of the current row (1003) is cleared in the store at
            // once.
            Assert.Equal(new[] { "您确定要清除该考生的照片吗？" }, Answer(() => Call(fm, "btnDelPic_Click")));
            Assert.Equal("", Photo("1003"));
            Assert.Null(pic.Image);
            Select("1001");
            // 1001 still has its photo from the camera.
            Assert.NotNull(pic.Image);

            // on the last student the current row stays there
            Select("1003");
            Answer(() => Call(fm, "btnVideoCatch_Click"), f => { Click(f, "拍照"); f.Close(); });
            Assert.Equal(2, F<DataGridView>("dgvStudent").CurrentRow.Index);
            Assert.Empty(Answer(Save));
            // The edit made before the photo was cleared is still saved.
            Assert.Equal("张三丰", Scalar("select Name from Stdnt_BaseInfo where StudentId='1001'"));
        }

        [Fact]
        public void BatchEdit_SetsOneColumnOnTheSelectedRows()
        {
            Open();
            // Used twice. The dialog offers the group names after a blank entry, and 二班 is chosen
            // for the group column.
            Action<Form> fill = f =>
            {
                ComboBox col = Field<ComboBox>(f, "cmbColumn");
                col.SelectedItem = F<DataGridViewColumn>("ColGroup");
                Assert.Equal(new[] { "", "一班", "二班" }, Field<ComboBox>(f, "cmbValue").Items.Cast<string>());
                Field<ComboBox>(f, "cmbValue").Text = "二班";
                Click(f, "确定");
                f.Close();
            };
            F<DataGridView>("dgvStudent").ClearSelection();
            // With nothing selected the handler returns only this hint.
            Assert.Equal(new[] { "请选择要修改的记录（点击或拖动记录行的头部）。" }, Answer(() => Call(fm, "bbtnBatchEdit_Click"), fill));
            Select("1001", "1002");
            Assert.Empty(Answer(() => Call(fm, "bbtnBatchEdit_Click"), fill));
            Assert.Empty(Answer(Save));
            // 1001 and 1002 now join 1003 in G2, three students in all.
            Assert.Equal("3", Scalar("select count(*) from Stdnt_BaseInfo where GroupId='G2'"));
        }

        [Fact]
        public void GroupSet_AddsRenamesAndDeletes_StudentsOfADeletedGroupLoseIt()
        {
            using (DlgGroupSet dlg = new DlgGroupSet())
            {
                dlg.Show();
                DataTable t = Field<DataSet>(dlg, "ds").Tables["Stdnt_Group"];
                // A new row, which the save inserts as G3.
                t.Rows.Add("G3", "三班");
                Assert.Equal(new[] { "保存成功!" }, Answer(() => Call(dlg, "btnSave_Click")));
                // Changing the code of an existing group also moves its students, as the count
                // below checks.
                t.Rows[0]["GroupId"] = "G1A";
                t.Rows[0]["GroupName"] = "一班甲";
                Assert.Equal(new[] { "保存成功!" }, Answer(() => Call(dlg, "btnSave_Click")));
                Assert.Equal("一班甲", Scalar("select GroupName from Stdnt_Group where GroupId='G1A'"));
                Assert.Equal("2", Scalar("select count(*) from Stdnt_BaseInfo where GroupId='G1A'"));

                // Moves the dialog's current row to position 1, 二班, which the delete button acts
                // on.
                dlg.BindingContext[Field<DataView>(dlg, "dv")].Position = 1;
                Assert.Equal(new[] { "确定要删除小组: 二班 吗？" }, Answer(() => Call(dlg, "btnDel_Click")));
                Assert.Equal("G1A,G3", Scalar("select group_concat(GroupId) from (select GroupId from Stdnt_Group order by GroupId)"));
                // Students of the deleted group stay, with an empty GroupId.
                Assert.Equal("", Scalar("select GroupId from Stdnt_BaseInfo where StudentId='1003'"));

                // typed into the new row; a group without a name is not sent
                DataGridView g = Field<DataGridView>(dlg, "dgvGroup");
                DataTable groups = Field<DataSet>(dlg, "ds").Tables["Stdnt_Group"];
                ClickNewRow(g);
                // Ends the edit that the click began, so the new row exists before its code is
                // typed.
                g.EndEdit();
                g.CurrentCell.Value = "G4";
                foreach (DataRow r in groups.Select("GroupId <> 'G4'")) r.AcceptChanges();   // Mono's grid marks the rows it leaves as modified
                // Saving the nameless G4 fails, and the form reports it with its duplicate-code
                // message.
                Assert.Equal(new[] { "保存失败，请检查小组代码是否重复!" }, Answer(() => Call(dlg, "btnSave_Click")));
                g[1, g.CurrentRow.Index].Value = "四班";
                Assert.Equal(new[] { "保存成功!" }, Answer(() => Call(dlg, "btnSave_Click")));
                Assert.Equal("四班", Scalar("select GroupName from Stdnt_Group where GroupId='G4'"));
                groups.Select("GroupId = 'G3'")[0].Delete();   // as the Delete key in the grid does
                Assert.Equal(new[] { "保存成功!" }, Answer(() => Call(dlg, "btnSave_Click")));
                Assert.Equal("G1A,G4", Scalar("select group_concat(GroupId) from (select GroupId from Stdnt_Group order by GroupId)"));
                Call(dlg, "btnExit_Click");
                // The exit button closes the dialog with OK.
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }
            // a single group keeps its code when the user goes on to its name
            Exec("delete from Stdnt_Group where GroupId='G4'");
            using (DlgGroupSet one = new DlgGroupSet())
            {
                one.Show();
                DataGridView g = Field<DataGridView>(one, "dgvGroup");
                g.CurrentCell = g[1, 0];
                // Moving to the name cell did not clear the code.
                Assert.Equal("G1A", g[0, 0].Value);
                g.CurrentCell.Value = "一班乙";   // saved while still in the row
                Assert.Equal(new[] { "保存成功!" }, Answer(() => Call(one, "btnSave_Click")));
                Assert.Equal("一班乙", Scalar("select GroupName from Stdnt_Group where GroupId='G1A'"));
            }
        }
    }
}
