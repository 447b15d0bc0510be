/*
 * Keeps the student register in a grid bound to a DataView over the Stdnt_BaseInfo table of a
 * DataSet loaded through StudentLogic, with a side panel that shows the current row's photo and a
 * property grid for its entity. Edits from the grid, the property grid and the audit menu stay as
 * pending row changes until save turns Added and Modified rows into SQL statements and commits
 * them. Delete and photo actions write to the store at once and then accept their local change, so
 * a later save does not send it again. Reloads after import and drag-drop reapply the group and
 * search filter kept in strRowFilter. The selection handler sets the shared student entity that
 * the photo, property-grid and save code read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Data.SqlClient;
using Lorririx.NetExam.BLL;
using Lorririx.API.Common;
using System.Data.OleDb;
using System.IO;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// 录入考生对话框
    /// </summary>
    public partial class FmStudentRegistry : Form
    {
        /// <summary>
        /// View over Stdnt_BaseInfo that the grid is bound to; it is replaced on every load, and
        /// grid row indexes are used as indexes into it.
        /// </summary>
        private System.Data.DataView dv;
        System.Data.DataSet ds = new System.Data.DataSet();
        /// <summary>
        /// Entity for the current row; it is set by the selection handler and by the save loop, and
        /// photo actions take the student id from it.
        /// </summary>
        StudentEntity student = null;
        /// <summary>
        /// Combined group and search filter, kept so that a reload can show the same subset of
        /// rows.
        /// </summary>
        string strRowFilter = "";

        public FmStudentRegistry()
        {
            InitializeComponent();
            // Mono 的表格不能在绑定的新行上录入，组别列也不按 DisplayMember/ValueMember 换算
            dgvStudent.MouseDown += delegate(object sender, MouseEventArgs e) { if (AddRowAtNewRow(dgvStudent, dv, e)) tBtnSave.Enabled = true; };
            dgvStudent.CellFormatting += new DataGridViewCellFormattingEventHandler(dgvStudent_CellFormatting);
            dgvStudent.CellValueChanged += new DataGridViewCellEventHandler(dgvStudent_CellValueChanged);
            // Data is loaded last, so the grid and group columns exist and the handlers above are
            // attached before binding happens.
            InitializeData();
        }

        //点击新行时先在表中加入一个空行，表格随即把这次点击落在该行上(DlgGroupSet 同用)
        internal static bool AddRowAtNewRow(DataGridView grid, System.Data.DataView view, MouseEventArgs e)
        {
            // NewRowIndex is -1 while adding rows is off, and a click on any other row is left to
            // the grid.
            if (grid.NewRowIndex < 0 || grid.HitTest(e.X, e.Y).RowIndex != grid.NewRowIndex) return false;
            // With the placeholder row gone, the added table row takes the index the click hit;
            // switching adding back on puts the placeholder below it.
            grid.AllowUserToAddRows = false;
            view.Table.Rows.Add(view.Table.NewRow());
            grid.AllowUserToAddRows = true;
            return true;
        }

        //组别列显示组名
        private void dgvStudent_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex == ColGroup.Index && e.Value != null && ColGroup.DataSource != null)
            {
                // Finds the group name for the stored id by doubling quotes in the filter, so an
                // id a'b is looked up as GroupId = 'a''b'. An id with no match is shown unchanged.
                DataRow[] rows = ((System.Data.DataTable)ColGroup.DataSource).Select("GroupId = '" + e.Value.ToString().Replace("'", "''") + "'");
                if (rows.Length > 0)
                {
                    e.Value = rows[0]["GroupName"];
                    e.FormattingApplied = true;
                }
            }
        }

        //组别列选中的组名存为组号
        private void dgvStudent_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == ColGroup.Index && e.RowIndex >= 0 && ColGroup.DataSource != null)
            {
                // Turns the chosen group name back into its id; an empty result leaves the cell as
                // it is.
                string id = new DataImport().getGroupIdByName((System.Data.DataTable)ColGroup.DataSource, Convert.ToString(dgvStudent[e.ColumnIndex, e.RowIndex].Value));
                if (id != "")
                    dgvStudent[e.ColumnIndex, e.RowIndex].Value = id;
            }
        }

        private void InitializeData()
        {
            try
            {
                ds = StudentLogic.getInitialData();

                //设置下拉框数据
                BindGroup(ds.Tables["Stdnt_Group"]);

                // An empty filter and sort with CurrentRows shows every row except deleted ones.
                dv = new System.Data.DataView(ds.Tables["Stdnt_BaseInfo"], "", "", System.Data.DataViewRowState.CurrentRows);
                dgvStudent.AutoGenerateColumns = false;
                dgvStudent.DataSource = dv;
                // Save, edit, photo, export, print and delete are only enabled when the view has
                // at least one row.
                tBtnSave.Enabled = bbtnBatchEdit.Enabled = bbtnImportPhoto.Enabled = tBtnOutport.Enabled = tBtnPrint.Enabled = tBtnDel.Enabled = dv.Count > 0;
                // Makes the loaded rows the baseline, so GetChanges in save and RejectChanges in
                // undo only see later edits.
                ds.Tables["Stdnt_BaseInfo"].AcceptChanges();
            }
            catch (Exception)
            {
                ucMsg1.Show("数据加载发生异常!", 1);
            }
        }

        /// <summary>
        /// 绑定组别数据
        /// </summary>
        /// <param name="tblGroup"></param>
        private void BindGroup(System.Data.DataTable tblGroup)
        {
            //绑定表格中
            System.Data.DataTable tbl = tblGroup.Copy();
            ColGroup.DisplayMember = "GroupName";
            ColGroup.ValueMember = "GroupId";
            ColGroup.DataSource = tblGroup;

            cmbGroup.ComboBox.DisplayMember = "GroupName";
            cmbGroup.ComboBox.ValueMember = "GroupId";
            cmbGroup.ComboBox.DataSource = tbl;

            // A user role of "5" cannot open the group-setting dialog.
            if (SysEnv.UserRole == "5") btnSetGroup.Enabled = false;
        }

        private void LoadData(string rowfilter)
        {
            try
            {
                // Unlike InitializeData, this reload leaves the group lists as they were and
                // applies the caller's filter to the new view.
                ds = StudentLogic.ReadStudents();

                dv = new System.Data.DataView(ds.Tables["Stdnt_BaseInfo"], rowfilter, "", System.Data.DataViewRowState.CurrentRows);
                dgvStudent.AutoGenerateColumns = false;
                dgvStudent.DataSource = dv;
                tBtnSave.Enabled = bbtnBatchEdit.Enabled= bbtnImportPhoto.Enabled = tBtnOutport.Enabled = tBtnPrint.Enabled = tBtnDel.Enabled = dv.Count > 0;
                ds.Tables["Stdnt_BaseInfo"].AcceptChanges();
            }
            catch (Exception)
            {
                ucMsg1.Show("数据加载发生异常!", 1);
            }
        }

        /// <summary>
        /// 导入
        /// </summary>
        private void tBtnImport_Click(object sender, EventArgs e)
        {
            try
            {
                // Import needs both the registered flag and a non-empty registration code;
                // otherwise only a notice is shown.
                if (SysEnv.IsReg && SysEnv.RegCode != string.Empty)
                {
                    DlgImport dlgImport = new DlgImport(dgvStudent, "Stdnt_BaseInfo", "StudentId");
                    if (dlgImport.ShowDialog() == DialogResult.OK)
                    {
                        // Reloads with the current filter, so the grid keeps the group and search
                        // the user had chosen.
                        LoadData(strRowFilter);
                    }
                }
                else
                {
                    ucMsg1.Show("抱歉，此功能需要注册后才能使用!", 2);
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }
        }

        /// <summary>
        /// 删除考生
        /// </summary>
        private void tBtnDel_Click(object sender, EventArgs e)
        {
            try
            {
                if (MessageBox.Show("您确定要删除选定的考生信息吗？", "信息提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK)
                {
                    StringBuilder strId = new StringBuilder();
                    if (dgvStudent.SelectedRows.Count > 0)
                    {
                        foreach (DataGridViewRow r in dgvStudent.SelectedRows)
                        {
                            // The index check skips the placeholder new row, which has no entry in
                            // the view. Two rows with ids A1 and B'2 give 'A1','B''2', after the
                            // trailing comma is trimmed.
                            if (r.Index < dv.Count)
                                strId.Append("'" + dv[r.Index].Row["StudentId"].ToString().Replace("'", "''") + "',");
                        }
                        // The store delete runs first, and rows are removed locally only when it
                        // reports success.
                        if (StudentLogic.DelStudentInfo(strId.ToString().TrimEnd(',')))
                        {
                            //Mono 的表格在当前行被删除后仍指向它，所以删除前先离开当前单元格
                            foreach (DataGridViewRow r in dgvStudent.SelectedRows)
                            {
                                dgvStudent.CurrentCell = null;
                                if (r.Index < dv.Count)
                                    dv[r.Index].Row.Delete();
                            }
                        }
                    }
                    else
                    {
                        // When no whole row is selected, the row of the current cell is deleted
                        // instead.
                        strId.Append("'" + dv[dgvStudent.CurrentRow.Index].Row["StudentId"].ToString().Replace("'", "''") + "'");
                        if (StudentLogic.DelStudentInfo(strId.ToString()))
                        {
                            DataRow row = dv[dgvStudent.CurrentRow.Index].Row;
                            dgvStudent.CurrentCell = null;
                            row.Delete();
                        }
                    }
                    // AcceptChanges on the deleted rows turns the local Delete calls into removals,
                    // so a later save does not send them again; other pending edits stay to be saved.
                    foreach (DataRow d in dv.Table.Select("", "", DataViewRowState.Deleted)) d.AcceptChanges();
                    // Button states are worked out again, because the view may now be empty.
                    tBtnSave.Enabled = bbtnBatchEdit.Enabled= bbtnImportPhoto.Enabled = tBtnOutport.Enabled = tBtnPrint.Enabled = tBtnDel.Enabled = dv.Count > 0;
                }
            }
            catch
            {
                ucMsg1.Show("抱歉，操作失败了，请重新试一下吧。", 1);
            }
        }

        /// <summary>
        /// 批量导入照片
        /// </summary>
        private void bbtnImportPhoto_Click(object sender, EventArgs e)
        {
            try
            {

                // The dialog gets the loaded table, and the view is reloaded with no filter when
                // it closes with OK.
                DlgPhotoImport dlgPhoto = new DlgPhotoImport(ds.Tables["Stdnt_BaseInfo"]);
                if (dlgPhoto.ShowDialog() == DialogResult.OK)
                    LoadData("");
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.ToString());
            }
        }

        private void tBtnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Matches the trimmed key anywhere in either the id or the name, with quotes
                // doubled; the group filter is not included here.
                dv.RowFilter = "StudentId like '%" + cmbSearchKey.Text.Trim().Replace("'", "''") + "%' or Name like '%" + cmbSearchKey.Text.Trim().Replace("'", "''") + "%'";
            }
            catch
            { }
        }

        private void tBtnOutport_Click(object sender, EventArgs e)
        {
            DlgOutport dlg = new DlgOutport(dgvStudent, "考生报名册");
            dlg.ShowDialog();
        }

        private void tBtnPrint_Click(object sender, EventArgs e)
        {
            // Prints the rows and columns as the grid shows them now, so the current filter
            // applies.
            DataGridViewPrinter.Print_DataGridView(dgvStudent);
        }

        private void dgvStudent_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            try
            {
                // Writes the 1-based row number into the row header, right-aligned 4 pixels in
                // from the header edge; row index 0 shows as 1.
                Rectangle r = new Rectangle(e.RowBounds.Location.X, e.RowBounds.Location.Y, dgvStudent.RowHeadersWidth - 4, e.RowBounds.Height);
                TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), dgvStudent.RowHeadersDefaultCellStyle.Font, r, dgvStudent.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            }
            catch
            {
            }
            
        }

        private void btnImportPic_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = "JPG图片|*.jpg|BMP图片|*.bmp";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The bitmap read from the file is disposed at the end of the using; the
                    // picture box keeps the image ResizeImage returns.
                    using (System.Drawing.Bitmap img = new System.Drawing.Bitmap(openFileDialog1.FileName))
                        picPhoto.Image = Func.ResizeImage(img);

                    DataRowView drv = (DataRowView)this.BindingContext[dv].Current;
                    DataRow row = drv.Row;

                    // The photo is encoded as BMP bytes, then stored under the trimmed id of the
                    // current student.
                    MemoryStream ms = new MemoryStream();
                    this.picPhoto.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                    StudentLogic.UpdatePhoto(ms.ToArray(), student.考号.Trim());
                    // The state is read before the photo column is set, because setting it turns
                    // an unchanged row into a modified one.
                    bool unchanged = row.RowState == DataRowState.Unchanged;
                    row["Photo"] = ms.ToArray();
                    // AcceptChanges keeps this photo edit out of the next save, because
                    // UpdatePhoto has already stored it; a row with other pending edits keeps them.
                    if (unchanged) row.AcceptChanges();
                    ms.Close();
                }
                catch (Exception e1)
                {
                    MessageBox.Show(e1.ToString());
                }
            }
        }

        private void btnVideoCatch_Click(object sender, EventArgs e)
        {
            Lorririx.API.Video.VideoCamera dlgVideo = new Lorririx.API.Video.VideoCamera();
            dlgVideo.SendMsg += new Lorririx.API.Video.VideoCamera.DelegateOfSendMsg(dlgVideo_SendMsg);
            dlgVideo.ShowDialog();
        }

        /// <summary>
        /// Receives each captured frame from the camera dialog, stores it for the current student
        /// and then moves to the next student.
        /// </summary>
        private void dlgVideo_SendMsg(byte[] bt)
        {
            try
            {
                StudentLogic.UpdatePhoto(bt, student.考号);
                MemoryStream ms = new MemoryStream(bt);
                picPhoto.Image = Image.FromStream(ms);

                DataRowView drv = (DataRowView)this.BindingContext[dv].Current;
                DataRow row = drv.Row;
                bool unchanged = row.RowState == DataRowState.Unchanged;
                // The photo is kept on the row as well, so selecting the row again shows it
                // without a reload.
                row["Photo"] = ms.ToArray();
                if (unchanged) row.AcceptChanges();

                // Pumps pending messages so the new photo is painted, then holds it on screen for
                // one second before the selection moves.
                Application.DoEvents();
                System.Threading.Thread.Sleep(1000);
                //默认采集下位拍摄
                int rowNum = dgvStudent.Rows.GetNextRow(dgvStudent.CurrentRow.Index, DataGridViewElementStates.Visible);
                if (rowNum < 0 || dgvStudent.Rows[rowNum].IsNewRow) return;//最后一名考生：停在该行
                dgvStudent.Rows[rowNum - 1].Selected = false;
                dgvStudent.Rows[rowNum].Selected = true;
                // Moving the current cell to column 2 of the new row makes it the current row for
                // BindingContext[dv].
                dgvStudent.CurrentCell = dgvStudent[2, rowNum];//设置当前选中行
                // Called directly so the entity, photo and property grid follow the new row.
                dgvStudent_SelectionChanged(new object(), new EventArgs());
            }
            catch { }
        }

        private void dgvStudent_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                DataRowView drv = (DataRowView)this.BindingContext[dv].Current;
                student = StudentLogic.StudentEntityFactory(drv.Row);
                // DBNull gives an empty string and so no photo, while a byte array gives its type
                // name and so is decoded.
                if (drv.Row["Photo"].ToString().Length > 0)//有图片的输出
                {
                    try
                    {
                        Byte[] b = (Byte[])drv.Row["Photo"];
                        MemoryStream ms = new MemoryStream(b);
                        // The decoded image is copied into a new Bitmap, because an image from
                        // FromStream needs its stream to stay open and this one is closed right
                        // after.
                        using (Image img = Image.FromStream(ms)) picPhoto.Image = new Bitmap(img);
                        ms.Close();
                        ms.Dispose();
                    }
                    catch { }
                }
                else//无图片的时候为空
                {
                    picPhoto.Image = null;
                }

                // Property-grid edits change this entity; PropertyValueChanged copies them back
                // into the row.
                propertyGrid1.SelectedObject = student;
            }
            catch { }
        }

        private void btnDelPic_Click(object sender, EventArgs e)
        {
            if (student!=null)
            {
                if (MessageBox.Show("您确定要清除该考生的照片吗？", "请确认", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The store is cleared before the row, so the row only loses its photo once
                    // ClearPhoto has returned.
                    StudentLogic.ClearPhoto(student.考号);
                    picPhoto.Image = null;
                    DataRowView drv = (DataRowView)this.BindingContext[dv].Current;
                    DataRow row = drv.Row;
                    bool unchanged = row.RowState == DataRowState.Unchanged;
                    // DBNull in the column means no photo, and the selection handler then shows
                    // none.
                    row["Photo"] = DBNull.Value;
                    if (unchanged) row.AcceptChanges();
                }
            }
        }

        private void cmbSearchKey_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Runs the id-or-name search on each key press.
            tBtnSearch_Click(sender, new EventArgs());
        }

        private void cmbSearchKey_TextChanged(object sender, EventArgs e)
        {
            try
            {
                //设置RowFilter
                string groupId = cmbGroup.ComboBox.SelectedItem != null ? cmbGroup.ComboBox.SelectedValue.ToString().Trim() : "";
                strRowFilter = groupId == "" ? "" : "GroupId = '" + groupId.Replace("'", "''") + "'";
                // The placeholder text means no search, so only the group part is used. Group 3
                // with key 12 gives GroupId = '3' and (StudentId like '%12%' or Name like '%12%').
                if (cmbSearchKey.Text != "(考号或姓名)")
                {
                    if (strRowFilter != "") strRowFilter += " and ";
                    strRowFilter += "(StudentId like '%" + cmbSearchKey.Text.Replace("(考号或姓名)", "").Replace("'", "''") + "%' or Name like '%" + cmbSearchKey.Text.Replace("(考号或姓名)", "").Replace("'", "''") + "%')";
                }
                //设置rowfilter
                if (dv != null)
                    dv.RowFilter = strRowFilter;
            }
            catch { }
        }

        private void tBtnSave_Click(object sender, EventArgs e)
        {
            try
            {
                int i = SaveStudent();
                // Nothing is shown when no row was saved or when a check in SaveStudent stopped
                // it, since that already showed its own message.
                if (i > 0)
                {
                    ucMsg1.Show("保存成功,共保存 " + i.ToString() + " 条记录。");
                }
            }
            catch (Exception)
            {
                ucMsg1.Show("抱歉，操作失败了，请重新试一下吧。", 1);
            }
        }

        private int SaveStudent()
        {
            // Clearing the current cell ends any cell edit, so its value is in the row before the
            // table is read.
            dgvStudent.CurrentCell = null;
            // 点过新行而未录入的空行不保存
            foreach (DataRow r in ds.Tables["Stdnt_BaseInfo"].Select("StudentId is null and Name is null", "", DataViewRowState.Added))
                r.Delete();
            // A registered copy has no row limit; otherwise the table may hold at most
            // PersonCapacity rows, so a capacity of 50 allows 50 rows and refuses 51.
            if (SysEnv.IsReg || ds.Tables["Stdnt_BaseInfo"].Rows.Count <= SysEnv.PersonCapacity)
            {
                // Holds only Added, Modified and Deleted rows since the last AcceptChanges, or
                // null when there are none.
                System.Data.DataTable tbl = ds.Tables["Stdnt_BaseInfo"].GetChanges();
                List<string> listSqls = new List<string>();
                int srows = 0;

                if (tbl != null)
                {
                    try
                    {
                        foreach (DataRow r in tbl.Rows)
                        {
                            // The checks run in order (empty id, empty name, duplicate id), and
                            // the first failure stops the save before any SQL is sent and moves
                            // the current cell to the row concerned.
                            if (r["StudentId"] == null || r["StudentId"].ToString().Trim() == "")
                            {
                                MessageBox.Show("考号不允许为空。");
                                dgvStudent.CurrentCell = dgvStudent[0, getCurrentRowIndex(r["StudentId"].ToString())];
                                return 0;
                            }
                            if (r["Name"] == null || r["Name"].ToString().Trim() == "")
                            {
                                MessageBox.Show("姓名不允许为空。");
                                dgvStudent.CurrentCell = dgvStudent[1, getCurrentRowIndex(r["StudentId"].ToString())];
                                return 0;
                            }
                            // The table itself is searched, so a count above 1 means another row
                            // holds the same trimmed id; two rows with id 1001 stop the save at
                            // the first one.
                            if (ds.Tables["Stdnt_BaseInfo"].Select("StudentId = '" + r["StudentId"].ToString().Trim().Replace("'", "''") + "'").Length > 1)
                            {
                                MessageBox.Show(r["StudentId"].ToString().Trim() + " 考号重复。");
                                dgvStudent.CurrentCell = dgvStudent[0, getCurrentRowIndex(r["StudentId"].ToString())];
                                return 0;
                            }

                            student = StudentLogic.StudentEntityFactory(r);
                            // Only Added and Modified rows make SQL; rows in other states add no
                            // statement.
                            if (r.RowState == DataRowState.Added)
                            {
                                listSqls.Add(StudentLogic.getInsertSql(student));
                            }
                            else if (r.RowState == DataRowState.Modified)
                            {
                                // The id as it was loaded goes with the entity, so an update can
                                // carry both the old and the new id.
                                student.OldId = r["StudentId", System.Data.DataRowVersion.Original].ToString();
                                listSqls.Add(StudentLogic.getUpdateSql(student));
                            }
                        }
                        srows = StudentLogic.CommitSql(listSqls.ToArray());
                        // After the commit the table becomes the new baseline, so the next save
                        // and undo do not see these rows as changed.
                        ds.Tables["Stdnt_BaseInfo"].AcceptChanges();
                    }
                    catch
                    {
                        // Rethrown so tBtnSave_Click shows its failure notice.
                        throw;
                    }
                }

                return srows;
            }
            else
            {
                MessageBox.Show(string.Format("抱歉,当前授权最多只能录入 {0} 个考生。", SysEnv.PersonCapacity));
                return 0;
            }
        }

        /// <summary>
        /// 获取当前考号所在的行索引
        /// </summary>
        /// <param name="studentId"></param>
        /// <returns></returns>
        private int getCurrentRowIndex(string studentId)
        {
            foreach (DataGridViewRow r in dgvStudent.Rows)
            {
                // Compares the value of the first grid column with the id; 0 is returned when no
                // row matches.
                if (r.Cells[0].Value.ToString() == studentId)
                    return r.Index;
            }
            return 0;
        }

        private void tBtnRedo_Click(object sender, EventArgs e)
        {
            try
            {
                dgvStudent.CurrentCell = null;
                // Puts every row back to its last accepted state: new rows are dropped, edits are
                // undone and local deletes are restored.
                ds.Tables["Stdnt_BaseInfo"].RejectChanges();
                // Setting the DataSource again makes the grid read the restored rows.
                dgvStudent.DataSource = dv;
            }
            catch (Exception)
            {
                ucMsg1.Show("抱歉，操作失败了，请重新试一下吧。", 1);
            }
        }

        private void bbtnBatchEdit_Click(object sender, EventArgs e)
        {
            // The dialog gets the grid and the view; nothing is reloaded after it closes.
            DlgBatchUpdate dlgEdit = new DlgBatchUpdate(dgvStudent, dv);
            dlgEdit.ShowDialog();
        }

        private void btnSetGroup_Click(object sender, EventArgs e)
        {
            DlgGroupSet dlg = new DlgGroupSet();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Only the group lists are bound again; student rows and their group ids stay as
                // loaded.
                System.Data.DataSet dsGroup = StudentLogic.getGroupList();
                BindGroup(dsGroup.Tables[0]);
            }
        }

        private void cmbGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            //设置RowFilter
            string groupId = cmbGroup.ComboBox.SelectedItem != null ? cmbGroup.ComboBox.SelectedValue.ToString().Trim() : "";
            // Builds the same filter as cmbSearchKey_TextChanged, so the two must be kept in step.
            strRowFilter = groupId == "" ? "" : "GroupId = '" + groupId.Replace("'", "''") + "'";
            if (cmbSearchKey.Text != "(考号或姓名)")
            {
                if (strRowFilter != "") strRowFilter += " and ";
                strRowFilter += "(StudentId like '%" + cmbSearchKey.Text.Replace("(考号或姓名)", "").Replace("'", "''") + "%' or Name like '%" + cmbSearchKey.Text.Replace("(考号或姓名)", "").Replace("'", "''") + "%')";
            }
            //设置rowfilter
            if (dv != null)
                dv.RowFilter = strRowFilter;
        }

        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            try
            {
                // Copies the entity fields into the current row, which marks it modified for the
                // next save; CardId and OnlineState are not copied back.
                dv[dgvStudent.CurrentRow.Index].Row["StudentId"] = student.考号;
                dv[dgvStudent.CurrentRow.Index].Row["Name"] = student.姓名;
                dv[dgvStudent.CurrentRow.Index].Row["Sex"] = student.性别;
                dv[dgvStudent.CurrentRow.Index].Row["GroupId"] = student.组别;
                dv[dgvStudent.CurrentRow.Index].Row["Post"] = student.岗位;
                dv[dgvStudent.CurrentRow.Index].Row["ExamneeId"] = student.密码;
            }
            catch { }
        }

        /// <summary>
        /// An attached handler, even an empty one, keeps the grid from showing its own dialog when
        /// a cell value cannot be converted.
        /// </summary>
        private void dgvStudent_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        private void cmbSearchKey_Enter(object sender, EventArgs e)
        {
            // Clears the placeholder when the box gets focus, so typing starts from empty.
            if (cmbSearchKey.Text == "(考号或姓名)")
            {
                cmbSearchKey.Text = "";
            }
        }

        private void cmbSearchKey_Leave(object sender, EventArgs e)
        {
            // Puts the placeholder back when the box is left empty; the filter handlers treat it
            // as no search.
            if (cmbSearchKey.Text == "")
            {
                cmbSearchKey.Text = "(考号或姓名)";
            }
        }

        private void dgvStudent_DragDrop(object sender, DragEventArgs e)
        {
            if (SysEnv.IsReg && SysEnv.RegCode != string.Empty)
            {
                // Only the first dropped file is imported.
                string[] path = (string[])e.Data.GetData(DataFormats.FileDrop);
                System.Data.DataTable tbl = null;
                DataImport import = new DataImport();
                try
                {
                    tbl = import.ImportFromExcel(path[0]);
                    if (tbl != null && tbl.Columns.Contains("考号") && tbl.Columns.Contains("姓名"))
                    {
                        // The required id and name headers and the optional headers are renamed to
                        // the column names the import and the grid use.
                        tbl.Columns["考号"].ColumnName = "StudentId";
                        tbl.Columns["姓名"].ColumnName = "Name";
                        if (tbl.Columns.Contains("性别")) tbl.Columns["性别"].ColumnName = "Sex";
                        if (tbl.Columns.Contains("组别")) tbl.Columns["组别"].ColumnName = "GroupId";
                        if (tbl.Columns.Contains("部门")) tbl.Columns["部门"].ColumnName = "Post";
                        if (tbl.Columns.Contains("身份证号")) tbl.Columns["身份证号"].ColumnName = "CardId";
                        if (tbl.Columns.Contains("人员类别")) tbl.Columns["人员类别"].ColumnName = "Role";
                        if (tbl.Columns.Contains("登录密码")) tbl.Columns["登录密码"].ColumnName = "ExamneeId";
                        // Only this check has the else below, so an OnlineState column is added
                        // only when the sheet has no audit header.
                        if (tbl.Columns.Contains("审核状态")) tbl.Columns["审核状态"].ColumnName = "OnlineState";

                        else tbl.Columns.Add(new DataColumn("OnlineState"));

                        foreach(DataRow r in tbl.Rows)
                        {
                            // Every imported row is marked approved, whatever the sheet held.
                            r["OnlineState"] = "1";
                            // Rows with both id and name blank are dropped; the others get the
                            // group name from the sheet replaced by its id from the group table.
                            if (r["StudentId"].ToString().Trim() == "" && r["Name"].ToString().Trim() == "")
                                r.Delete(); 
                            else
                            r["GroupId"] = import.getGroupIdByName((System.Data.DataTable)ColGroup.DataSource, r["GroupId"].ToString().Trim());
                        }

                        // Accepting the changes removes the deleted rows from the table before it
                        // is passed to ExecuteImport.
                        tbl.AcceptChanges();
                        import.ExecuteImport(tbl);
                        // Reloads with the current filter, so the imported rows show under the
                        // chosen group and search.
                        LoadData(strRowFilter);
                    }
                    else
                    {
                        MessageBox.Show("抱歉，文件格式不符合要求，无法导入。");
                    }
                }
                catch (Exception)
                {
                    ucMsg1.Show("抱歉，操作失败了，请重新试一下吧。", 1);
                }
            }
            else
            {
                ucMsg1.Show("抱歉，此功能需要注册后才能使用!", 2);
            }
        }

        private void dgvStudent_DragEnter(object sender, DragEventArgs e)
        {
            if(e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                //判断类型
                string[] path = (string[])e.Data.GetData(DataFormats.FileDrop);
                // Only a first path ending in xls, in any case, allows a copy; a name ending in
                // xlsx ends in x and is refused.
                if (path[0].ToLower().EndsWith("xls"))
                    e.Effect = DragDropEffects.Copy;
                else
                    e.Effect = DragDropEffects.None;
            }
        }

        private void dgvStudent_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Any added grid row, whether from binding, a click on the new row or an import,
            // enables save.
            tBtnSave.Enabled = true;
        }

        private void dgvStudent_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            foreach (DataGridViewRow r in dgvStudent.Rows)
            {
                if (r.Index > -1 && r.Index < dv.Count)
                {
                    // Rows whose trimmed state is not 1, such as 0 or empty, are drawn in red; the
                    // colour is only set when binding completes.
                    if (dv[r.Index]["OnlineState"].ToString().Trim() != "1")
                    {
                        r.DefaultCellStyle.ForeColor = System.Drawing.Color.Red;
                    }
                }
            }
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            if (dgvStudent.SelectedRows.Count > 0)
            {
                // Only whole selected rows are changed, and the placeholder row is skipped; the
                // new state is saved with the next save.
                foreach (DataGridViewRow r in dgvStudent.SelectedRows)
                {
                    if (r.Index < dv.Count)
                        dv[r.Index].Row["OnlineState"] = "1";
                }
            }
            else
            {
                MessageBox.Show("请选择要审核的记录（点击或拖动记录行的头部）。");
            }
        }

        private void btnRefuse_Click(object sender, EventArgs e)
        {
            if (dgvStudent.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow r in dgvStudent.SelectedRows)
                {
                    // Works like btnAccept_Click, but writes "0", which the binding handler draws
                    // in red.
                    if (r.Index < dv.Count)
                        dv[r.Index].Row["OnlineState"] = "0";
                }
            }
            else
            {
                MessageBox.Show("请选择要审核的记录（点击或拖动记录行的头部）。");
            }
        }
    }
}
