/*
 * Exam list screen: ShowExamList reads every exam from ExamLogic into a ListView and keeps each
 * ExamId in its item's Tag. Every toolbar action reads that Tag, calls ExamLogic or opens
 * DlgExamInfo, and then reloads the list. The selection decides which buttons are enabled, and
 * editing is limited by comparing the exam's Master with SysEnv.UserId, which is set at login.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Lorririx.NetExam.BLL;
using Lorririx.NetExam.Common;
using Lorririx.API.Common;
using Lorririx.NetExam.UI;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// The form has no border; a toolbar panel docks at the top and the exam list fills the rest.
    /// </summary>
    public class FmExamDefine : Form
    {
        /// <summary>
        /// Holds the last DataSet read by ShowExamList and is replaced on every reload.
        /// </summary>
        private DataSet ds;   
        /// <summary>
        /// Paper modes, read once at construction.
        /// </summary>
        private DataSet dsMode;        

        private PaperModeEntity paperMode;

        /// <summary>
        /// 考试类型构造方法
        /// </summary>
        public FmExamDefine()
        {
            // A failure here, such as the exam query failing, is only shown in a message; the form
            // is still created, possibly with an empty list.
            try
            {
                InitializeComponent();
                dsMode = ExamLogic.ReadPaperModeInfo();
                ShowExamList();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #region Windows 窗体设计器生成的代码
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ListView lvExamInfo;
        private System.Windows.Forms.ColumnHeader chExamName;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        /// <summary>
        /// Enabled in InitializeComponent, but ShowExamList disables it until a row is selected.
        /// </summary>
        private System.Windows.Forms.ToolStripButton tBtnOpen;
        private System.Windows.Forms.ToolStripButton tBtnDel;
        
        private System.Windows.Forms.ToolStripButton tBtnImport;
        /// <summary>
        /// Hidden and disabled in InitializeComponent, yet wired to the same export handler as
        /// btnExport.
        /// </summary>
        private System.Windows.Forms.ToolStripButton btnExport2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private SaveFileDialog saveFileDialog1;
        private OpenFileDialog openFileDialog1;
        private FolderBrowserDialog folderBrowserDialog1;
        private Panel pnlExamInfo;
        private ToolStripButton tBtnNewExam;
        private ToolStripButton tBtnEdit;
        private ToolStripButton btnExport;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the image list, so disposing it with the form releases that list
            // too.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FmExamDefine));
            this.panel1 = new System.Windows.Forms.Panel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.tBtnNewExam = new System.Windows.Forms.ToolStripButton();
            this.tBtnEdit = new System.Windows.Forms.ToolStripButton();
            this.tBtnOpen = new System.Windows.Forms.ToolStripButton();
            this.tBtnDel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tBtnImport = new System.Windows.Forms.ToolStripButton();
            this.btnExport2 = new System.Windows.Forms.ToolStripButton();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.lvExamInfo = new System.Windows.Forms.ListView();
            this.chExamName = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.pnlExamInfo = new System.Windows.Forms.Panel();
            this.btnExport = new System.Windows.Forms.ToolStripButton();
            this.panel1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.pnlExamInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.menuStrip1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(712, 40);
            this.panel1.TabIndex = 0;
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tBtnNewExam,
            this.tBtnEdit,
            this.tBtnOpen,
            this.tBtnDel,
            this.toolStripSeparator1,
            this.tBtnImport,
            this.btnExport,
            this.btnExport2});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(712, 44);
            this.menuStrip1.TabIndex = 15;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // tBtnNewExam
            // 
            this.tBtnNewExam.Image = ((System.Drawing.Image)(resources.GetObject("tBtnNewExam.Image")));
            this.tBtnNewExam.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnNewExam.Name = "tBtnNewExam";
            this.tBtnNewExam.Size = new System.Drawing.Size(60, 37);
            this.tBtnNewExam.Text = "新建考试";
            this.tBtnNewExam.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnNewExam.Click += new System.EventHandler(this.tBtnNewExam_Click);
            // 
            // tBtnEdit
            // 
            this.tBtnEdit.Enabled = false;
            this.tBtnEdit.Image = ((System.Drawing.Image)(resources.GetObject("tBtnEdit.Image")));
            this.tBtnEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnEdit.Name = "tBtnEdit";
            this.tBtnEdit.Size = new System.Drawing.Size(36, 37);
            this.tBtnEdit.Text = "编辑";
            this.tBtnEdit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnEdit.ToolTipText = "编辑";
            this.tBtnEdit.Click += new System.EventHandler(this.tBtnEdit_Click);
            // 
            // tBtnOpen
            // 
            this.tBtnOpen.Image = ((System.Drawing.Image)(resources.GetObject("tBtnOpen.Image")));
            this.tBtnOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnOpen.Name = "tBtnOpen";
            this.tBtnOpen.Size = new System.Drawing.Size(36, 37);
            this.tBtnOpen.Text = "开关";
            this.tBtnOpen.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnOpen.ToolTipText = "开启当前考试";
            this.tBtnOpen.Click += new System.EventHandler(this.tBtnOpen_Click);
            // 
            // tBtnDel
            // 
            this.tBtnDel.Image = ((System.Drawing.Image)(resources.GetObject("tBtnDel.Image")));
            this.tBtnDel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnDel.Name = "tBtnDel";
            this.tBtnDel.Size = new System.Drawing.Size(36, 37);
            this.tBtnDel.Text = "删除";
            this.tBtnDel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnDel.ToolTipText = "删除所选考试";
            this.tBtnDel.Click += new System.EventHandler(this.tBtnDel_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 40);
            // 
            // tBtnImport
            // 
            this.tBtnImport.Image = ((System.Drawing.Image)(resources.GetObject("tBtnImport.Image")));
            this.tBtnImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnImport.Name = "tBtnImport";
            this.tBtnImport.Size = new System.Drawing.Size(36, 37);
            this.tBtnImport.Text = "导入";
            this.tBtnImport.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnImport.ToolTipText = "从文件导入考试数据";
            this.tBtnImport.Visible = false;
            this.tBtnImport.Click += new System.EventHandler(this.tBtnImport_Click);
            // 
            // btnExport2
            // 
            this.btnExport2.Enabled = false;
            this.btnExport2.Image = ((System.Drawing.Image)(resources.GetObject("btnExport2.Image")));
            this.btnExport2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExport2.Name = "btnExport2";
            this.btnExport2.Size = new System.Drawing.Size(36, 37);
            this.btnExport2.Text = "导出";
            this.btnExport2.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnExport2.ToolTipText = "将所选考试导出为文件";
            this.btnExport2.Visible = false;
            this.btnExport2.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            // 
            // lvExamInfo
            // 
            this.lvExamInfo.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.lvExamInfo.BackColor = System.Drawing.Color.White;
            this.lvExamInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chExamName,
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            this.lvExamInfo.Cursor = System.Windows.Forms.Cursors.Default;
            this.lvExamInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvExamInfo.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lvExamInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lvExamInfo.FullRowSelect = true;
            this.lvExamInfo.Location = new System.Drawing.Point(0, 0);
            this.lvExamInfo.Name = "lvExamInfo";
            this.lvExamInfo.Size = new System.Drawing.Size(712, 469);
            this.lvExamInfo.TabIndex = 1;
            this.lvExamInfo.UseCompatibleStateImageBehavior = false;
            this.lvExamInfo.View = System.Windows.Forms.View.Details;
            this.lvExamInfo.SelectedIndexChanged += new System.EventHandler(this.lvExamInfo_SelectedIndexChanged);
            this.lvExamInfo.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lvExamInfo_MouseDoubleClick);
            // 
            // chExamName
            // 
            this.chExamName.Text = "考试名称";
            this.chExamName.Width = 180;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "开考时间";
            this.columnHeader1.Width = 120;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "闭考时间";
            this.columnHeader2.Width = 120;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "考试时量";
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "总分";
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "状态";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // pnlExamInfo
            // 
            this.pnlExamInfo.Controls.Add(this.lvExamInfo);
            this.pnlExamInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlExamInfo.Location = new System.Drawing.Point(0, 40);
            this.pnlExamInfo.Name = "pnlExamInfo";
            this.pnlExamInfo.Size = new System.Drawing.Size(712, 469);
            this.pnlExamInfo.TabIndex = 4;
            // 
            // btnExport
            // 
            this.btnExport.Enabled = false;
            this.btnExport.Image = ((System.Drawing.Image)(resources.GetObject("btnExport.Image")));
            this.btnExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(60, 37);
            this.btnExport.Text = "导出考试";
            this.btnExport.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnExport.ToolTipText = "将所选考试导出为数据包";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // FmExamDefine
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(712, 509);
            this.Controls.Add(this.pnlExamInfo);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "FmExamDefine";
            this.Text = "FmExamPublish";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.pnlExamInfo.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// 显示考试列表
        /// </summary>
        private void ShowExamList()
        {
            // The list is rebuilt from the database on every call, so any change made elsewhere is
            // picked up and the selection is cleared.
            ds = ExamLogic.ReadExamInfo();
            // Clearing the items raises no fresh selection, so buttons that act on a selection are
            // disabled until the user picks again.
            tBtnOpen.Enabled = tBtnDel.Enabled = tBtnEdit.Enabled = btnExport.Enabled = false;
            lvExamInfo.Items.Clear();

            // The returned DataSet must contain a table named Exam_List; rows appear in the order
            // the query returns them.
            foreach (DataRow r in ds.Tables["Exam_List"].Rows)
            {
                // Six values for the six columns, in column order; SubItems[0] is the name used
                // for export file names, and SubItems[5] is the status text the toggle reads.
                string[] itemValues = new string[6];
                // The name is kept untrimmed, while the other values are trimmed.
                itemValues[0] = r["ExamName"].ToString();
                itemValues[1] = r["StartDate"].ToString().Trim();
                itemValues[2] = r["EndDate"].ToString().Trim();
                itemValues[3] = r["TimeSpan"].ToString().Trim();
                itemValues[4] = r["TotalScore"].ToString().Trim();
                // Only a State of "1" shows as open; any other value, including an empty one,
                // shows as closed.
                itemValues[5] = r["State"].ToString().Trim() == "1" ? "开启" : "关闭";

                ListViewItem item = new ListViewItem(itemValues);
                // The Tag holds the ExamId, and every other handler reads the exam key from it.
                item.Tag = r["ExamId"].ToString();
                // Only "0" is painted red, so an unexpected State value shows as closed but stays
                // in the default colour.
                if (r["State"].ToString().Trim() == "0") item.ForeColor = Color.Red;
                lvExamInfo.Items.Add(item);

            }
        }

        /// <summary>
        /// 加载考试列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectStill_Click(object sender, EventArgs e)
        {
            ShowExamList();
        }

        /// <summary>
        /// 开关考试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBtnOpen_Click(object sender, EventArgs e)
        {            
            // Each selected exam is flipped on its own: with one open and one closed exam
            // selected, the first gets "0" and the second "1".
            for (int i = 0; i < lvExamInfo.SelectedItems.Count; i++)
            {
                // The toggle reads the displayed status text, not the database, so this text must
                // match the literal written in ShowExamList.
                if (lvExamInfo.SelectedItems[i].SubItems[5].Text == "开启")
                {
                    // "0" and "1" are the values ShowExamList reads back as closed and open.
                    ExamLogic.UpdateExamState(lvExamInfo.SelectedItems[i].Tag.ToString(), "0");
                }
                else
                {
                    ExamLogic.UpdateExamState(lvExamInfo.SelectedItems[i].Tag.ToString(), "1");
                } 
            }
            // Reloading is what updates the status column; the items are not changed in place.
            ShowExamList();
        }

        /// <summary>
        /// 删除考试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBtnDel_Click(object sender, EventArgs e)
        {
            // Nothing is deleted unless the user answers Yes; on No the list is left as it is.
            if (MessageBox.Show("确定要删除选中的考试信息吗?", "删除确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                for (int i = 0; i < lvExamInfo.SelectedItems.Count; i++)
                {
                    // Each selected exam is deleted by its own call; an exception partway leaves
                    // earlier deletions done and skips the reload.
                    ExamLogic.DelExamInfo(lvExamInfo.SelectedItems[i].Tag.ToString());
                }
                // The reload removes the deleted rows and clears the selection.
                ShowExamList();
            }
        }

        /// <summary>
        /// 导入考试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBtnImport_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 导出考试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExport_Click(object sender, EventArgs e)
        {
            // Cancelling the folder picker exports nothing and leaves the cursor and the form
            // untouched.
            if (this.folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                this.Cursor = Cursors.WaitCursor;
                // Disabling the form blocks further clicks while the export runs; the finally
                // block restores the cursor and the form even after a failure.
                this.Enabled = false;
                // Lets the closed folder dialog repaint away before the export blocks the UI
                // thread.
                Application.DoEvents();
                try
                {
                    // Exams are exported one after another in selection order; an exception stops
                    // at that exam, keeps the files already written and shows the error instead of
                    // the success message.
                    foreach (ListViewItem item in this.lvExamInfo.SelectedItems)
                    {
                        // The file name is the displayed exam name joined to the folder, so two
                        // selected exams with the same name write to the same path.
                        string fileName = this.folderBrowserDialog1.SelectedPath + "\\" + item.SubItems[0].Text;
                        // No extension is added to the path here.
                        ExamLogic.ExportExam(item.Tag.ToString(), fileName);
                    }
                    // Reached only if every selected exam exported without throwing.
                    MessageBox.Show("考试导出成功。");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "导出失败");
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                    this.Enabled = true;
                }
            }
        }

        /// <summary>
        /// 改变选中状态改变颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvSchoolList_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (e.Item.Checked)
                e.Item.ForeColor = Color.Black;
            else
                e.Item.ForeColor = Color.Gray;
        }

        /// <summary>
        /// 新建考试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBtnNewExam_Click(object sender, EventArgs e)
        {
            // The default constructor gives a fresh entity with preset values, and the dialog
            // saves that entity itself, so this handler only reloads on OK.
            DlgExamInfo dlg = new DlgExamInfo();
            // Same flag as on edit, so create and edit dialogs look alike.
            dlg.HideStudentRangePanel = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Cancel skips the reload, leaving the list and the selection as they were.
                ShowExamList();
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBtnRefresh_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 编辑考试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tBtnEdit_Click(object sender, EventArgs e)
        {
            // Only the first selected exam is edited.
            if (lvExamInfo.SelectedItems.Count > 0)
            {
                // Loaded by id rather than built from the row, so the check below sees the stored
                // Master; a null Master differs from "" and is refused unless UserId is also null.
                ExamEntity ee = ExamLogic.getExamInfoById(lvExamInfo.SelectedItems[0].Tag.ToString());
                // An empty Master means the exam has no owner and anyone may edit it; otherwise
                // only the owning user may.
                if (SysEnv.UserId != ee.Master && ee.Master != "")
                {
                    MessageBox.Show("您无权编辑此考试信息。", "提示");
                    return;
                }
                // Errors from building or running the dialog, such as a failing mode query, are
                // caught and shown in a message.
                try
                {
                    DlgExamInfo dlg = new DlgExamInfo(ee);
                    dlg.HideStudentRangePanel = true;
                    dlg.Text = "编辑考试";
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        ShowExamList();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// 编辑考试
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lvExamInfo_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Unlike the edit button, this acts on the row under the pointer rather than on the
            // selection, and the loading and the rights check are inside the try as well.
            try
            {
                // A double-click on empty space hits no item, so without this check Tag would be
                // read from null.
                ListViewHitTestInfo hitTest = lvExamInfo.HitTest(e.X, e.Y);
                if (hitTest.Item == null)
                {
                    return;
                }
                ExamEntity ee = ExamLogic.getExamInfoById(hitTest.Item.Tag.ToString());
                // Same rights rule as in tBtnEdit_Click, so the two tests must change together.
                if (SysEnv.UserId != ee.Master && ee.Master != "")
                {
                    MessageBox.Show("您无权编辑此考试信息。", "提示");
                    return;
                }

                DlgExamInfo dlg = new DlgExamInfo(ee);
                dlg.HideStudentRangePanel = true;
                dlg.Text = "编辑考试";
                // On OK the dialog has already saved, and the reload shows the new values.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    ShowExamList();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The hidden btnExport2 is not included, so it stays disabled.
        /// </summary>
        private void lvExamInfo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit, delete, toggle and the visible export button all need at least one selected
            // row; edit uses only the first.
            tBtnEdit.Enabled = tBtnDel.Enabled = tBtnOpen.Enabled = btnExport.Enabled = lvExamInfo.SelectedItems.Count > 0;
            
        }

    }
}
