/*
 * A dialog that imports rows from an .xls file into a database table. Import reads the sheet
 * through DataImport.ImportFromExcel and renames each column whose header matches a bound grid
 * column to that column's data field. It then turns names in lookup columns into ids and passes
 * the table to ExecuteImport with the target table and key column. Any error is shown in a message
 * box, and the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Lorririx.NetExam.BLL;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 从Excel导入：首行列标题同表格的列标题
    /// </summary>
    public class DlgImport : Form
    {
        private DataGridView grid;
        private string tableName;
        private string keyColumn;
        private TextBox txtFile = new TextBox();
        private Button btnOK = new Button();

        public DlgImport(DataGridView grid, string tableName, string keyColumn)
        {
            this.grid = grid;
            this.tableName = tableName;
            this.keyColumn = keyColumn;

            this.Text = "导入现有电子数据";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ClientSize = new Size(430, 130);

            List<string> heads = new List<string>();
            foreach (DataGridViewColumn c in grid.Columns)
                if (c.DataPropertyName != "") heads.Add(c.HeaderText);
            // The note lists the headers the file's first row should carry, taken from the bound
            // grid columns.
            Label lblNote = new Label { Text = "Excel文件(.xls)第一行为列标题：" + string.Join("、", heads), Location = new Point(12, 12), Size = new Size(405, 30) };
            Label lblFile = new Label { Text = "文件：", Location = new Point(12, 55), AutoSize = true };
            txtFile.SetBounds(60, 52, 280, 21);
            Button btnBrowse = new Button { Text = "浏览...", Location = new Point(346, 51) };
            btnOK.Text = "导入";
            btnOK.Location = new Point(261, 95);
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(342, 95) };
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            btnOK.Click += new EventHandler(btnOK_Click);
            this.Controls.AddRange(new Control[] { lblNote, lblFile, txtFile, btnBrowse, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Excel文件|*.xls";
            if (dlg.ShowDialog() == DialogResult.OK) txtFile.Text = dlg.FileName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Import shows its own message for an unusable file or for zero inserted rows and
                // returns false, which keeps the dialog open.
                if (Import(txtFile.Text.Trim())) this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 列标题换成表格列绑定的字段，下拉列(组别)的名称换成代码，再插入tableName
        /// </summary>
        public bool Import(string xlsPath)
        {
            DataImport import = new DataImport();
            DataTable tbl = import.ImportFromExcel(xlsPath);
            if (tbl != null)
            {
                foreach (DataGridViewColumn c in grid.Columns)
                {
                    // Unbound columns and headers missing from the sheet are skipped. Extra sheet
                    // columns stay in the table, and ExecuteImport uses only those named like a
                    // target column.
                    if (c.DataPropertyName == "" || !tbl.Columns.Contains(c.HeaderText)) continue;
                    DataColumn col = tbl.Columns[c.HeaderText];
                    // Renaming to a name the table already has throws, and btnOK_Click reports
                    // this as a message.
                    col.ColumnName = c.DataPropertyName;
                    DataGridViewComboBoxColumn cmb = c as DataGridViewComboBoxColumn;
                    if (cmb != null && cmb.DataSource is DataTable)
                        foreach (DataRow r in tbl.Rows) r[col] = import.getGroupIdByName((DataTable)cmb.DataSource, r[col].ToString());
                }
            }
            // The key column is checked after renaming, so the sheet must use the header of the
            // grid column bound to keyColumn.
            if (tbl == null || !tbl.Columns.Contains(keyColumn))
            {
                MessageBox.Show("抱歉，文件格式不符合要求，无法导入。");
                return false;
            }
            if (import.ExecuteImport(tbl, tableName, keyColumn) == 0)
            {
                MessageBox.Show("没有导入任何记录：考号为空或已经存在。");
                return false;
            }
            return true;
        }
    }
}
