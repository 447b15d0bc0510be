/*
 * A dialog that edits the Stdnt_Group table in a grid bound to a DataView over the DataSet from
 * ReadGroupInfo. Save turns the table's pending row states into StudentLogic calls. Deleted rows
 * go to DelGroup at once, while added and modified rows become SQL strings committed together
 * through CommitSql. The Delete button removes the current group directly and rebinds. The changed
 * flag records any save or delete, so Close ends with DialogResult.OK instead of Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;

namespace Lorririx.NetExam.UI
{
    public class DlgGroupSet : System.Windows.Forms.Form
    {
        private System.Windows.Forms.DataGridView dgvGroup;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnDel;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Holds the group table; its row states drive btnSave_Click.
        /// </summary>
        private DataSet ds;
        /// <summary>
        /// A view over all current rows. It is both the grid's data source and the key for
        /// BindingContext lookups.
        /// </summary>
        private DataView dv;
        /// <summary>
        /// Set after any save or delete; btnExit_Click turns it into DialogResult.OK.
        /// </summary>
        private bool changed = false;

        public DlgGroupSet()
        {
            InitializeComponent();
            // Mono 的表格不能在绑定的新行上录入
            dgvGroup.MouseDown += delegate(object sender, MouseEventArgs e) { FmStudentRegistry.AddRowAtNewRow(dgvGroup, dv, e); };
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器
        /// 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgGroupSet));
            this.dgvGroup = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnDel = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGroup)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvGroup
            // 
            this.dgvGroup.BackgroundColor = System.Drawing.Color.White;
            this.dgvGroup.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.dgvGroup.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dgvGroup.Location = new System.Drawing.Point(15, 32);
            this.dgvGroup.Name = "dgvGroup";
            this.dgvGroup.RowHeadersWidth = 20;
            this.dgvGroup.RowTemplate.Height = 23;
            this.dgvGroup.Size = new System.Drawing.Size(377, 218);
            this.dgvGroup.TabIndex = 7;
            // 
            // Column1
            // 
            this.Column1.DataPropertyName = "GroupId";
            this.Column1.HeaderText = "分组代码";
            this.Column1.Name = "Column1";
            this.Column1.Width = 120;
            // 
            // Column2
            // 
            this.Column2.DataPropertyName = "GroupName";
            this.Column2.HeaderText = "分组名称";
            this.Column2.Name = "Column2";
            this.Column2.Width = 210;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(293, 12);
            this.label1.TabIndex = 8;
            this.label1.Text = "设置分组，是为了让不同小组的考生参加不同的考试。";
            this.label1.Visible = false;
            // 
            // btnExit
            // 
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Image = ((System.Drawing.Image)(resources.GetObject("btnExit.Image")));
            this.btnExit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnExit.Location = new System.Drawing.Point(336, 256);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(56, 23);
            this.btnExit.TabIndex = 11;
            this.btnExit.Text = "关闭";
            this.btnExit.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnDel
            // 
            this.btnDel.Image = ((System.Drawing.Image)(resources.GetObject("btnDel.Image")));
            this.btnDel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDel.Location = new System.Drawing.Point(17, 256);
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(55, 23);
            this.btnDel.TabIndex = 10;
            this.btnDel.Text = "删除";
            this.btnDel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
            // 
            // btnSave
            // 
            this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.Location = new System.Drawing.Point(274, 256);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(56, 23);
            this.btnSave.TabIndex = 9;
            this.btnSave.Text = "保存";
            this.btnSave.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // DlgGroupSet
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(406, 291);
            this.ControlBox = false;
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnDel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.dgvGroup);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgGroupSet";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "设置组别";
            this.Load += new System.EventHandler(this.DlgGroupSet_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvGroup)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }        
        #endregion

        private void DlgGroupSet_Load(object sender, EventArgs e)
        {
            try
            {
                // If loading fails, the message is shown and the dialog stays open with an empty
                // grid.
                DataBind();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void DataBind()
        {
            // Each call replaces ds and dv, so unsaved grid edits are discarded.
            ds = StudentLogic.ReadGroupInfo();
            dv = new DataView(ds.Tables["Stdnt_Group"], "", "", DataViewRowState.CurrentRows);
            // Columns come only from Column1 and Column2, which bind through DataPropertyName.
            this.dgvGroup.AutoGenerateColumns = false;
            this.dgvGroup.DataSource = dv;
            //Mono 的表格在绑定前已开始编辑空的首格，编辑框须重新读入该格的值
            this.dgvGroup.RefreshEdit();
            // Accepting after binding marks the loaded rows as unchanged, so only later edits
            // reach GetChanges.
            ds.AcceptChanges();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            //结束当前行的编辑，使其改动计入 GetChanges
            this.BindingContext[dv].EndCurrentEdit();
            // GetChanges returns null when nothing is pending, and then Save does nothing.
            DataTable dtChanges = ds.Tables["Stdnt_Group"].GetChanges();
            if(dtChanges != null)
            {      
                List<string> sqls = new List<string>();
                try
                {
                    int deleted = 0;
                    foreach (DataRow row in dtChanges.Rows)
                    {
                        if (row.RowState == DataRowState.Deleted)
                        {
                            // A deleted row's current values can't be read, so the Original
                            // GroupId is used. DelGroup runs at once, outside the later batch, and
                            // is added to deleted.
                            StudentLogic.DelGroup(row["GroupId", DataRowVersion.Original].ToString().Trim());
                            deleted++;
                            changed = true;
                        }
                        else if (row["GroupId"].ToString().Trim() != "" && row["GroupName"].ToString().Trim() != "")
                        {
                            // Reached only when both id and name are non-blank; rows that fail
                            // this are skipped but stay pending in the table.
                            if (row.RowState == DataRowState.Added)
                            {
                                sqls.Add(StudentLogic.getInsertGroupSql(row["GroupId"].ToString().Trim(), row["GroupName"].ToString().Trim()));
                            }
                            else if (row.RowState == DataRowState.Modified)
                            {
                                // The original id finds the row in the database even when the user
                                // has edited the id cell.
                                string GroupId = row["GroupId",DataRowVersion.Original].ToString().Trim();
                                sqls.Add(StudentLogic.getUpdateGroupSql(GroupId, row["GroupId"].ToString().Trim(), row["GroupName"].ToString().Trim()));
                            }
                            changed = true;
                        }
                    }

                    // Adds the direct deletes to the batch count. For example, one delete plus a
                    // batch reporting 0 still gives 1, and the save is shown as successful.
                    int result = StudentLogic.CommitSql(sqls.ToArray()) + deleted;
                       
                    if (result > 0)
                    {
                        // Clearing the row states stops the same changes from being sent again on
                        // the next Save.
                        ds.Tables["Stdnt_Group"].AcceptChanges();
                        MessageBox.Show("保存成功!");
                    }
                    else
                    {
                        MessageBox.Show("保存失败，请检查小组代码是否重复!");
                    }

                   
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void btnDel_Click(object sender, EventArgs e)
        {
            try
            {
                // Acts on the grid's current row. Other pending edits are lost when DataBind
                // reloads.
                DataRowView rv = (DataRowView)this.BindingContext[dv].Current;
                DataRow row = rv.Row;
                if (MessageBox.Show("确定要删除小组: " + row["GroupName"].ToString().Trim() + " 吗？", "请确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {                    
                    // Deletes in the database at once, without going through Save.
                    StudentLogic.DelGroup(row["GroupId"].ToString().Trim());
                    this.DataBind();
                    changed = true;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // Tells the caller whether anything was written during this dialog.
            if(changed)
            this.DialogResult = DialogResult.OK;
            else
                this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
