/*
 * A dialog that writes a grid to an .xls file through NPOI. The path defaults to the title plus
 * .xls in the user's documents folder and can be changed with a save dialog. Export takes its
 * columns from DataGridViewPrinter.VisibleColumns and its cell text from CellValue, so the file
 * matches the printout. Errors are shown, and the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 导出到Excel：表格的可见列和行写入.xls，首行为列标题
    /// </summary>
    public class DlgOutport : Form
    {
        private DataGridView grid;
        private string title;
        private TextBox txtFile = new TextBox();

        public DlgOutport(DataGridView grid, string title)
        {
            this.grid = grid;
            this.title = title;

            this.Text = "导出到Excel";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ClientSize = new Size(430, 95);

            Label lblFile = new Label { Text = "文件：", Location = new Point(12, 18), AutoSize = true };
            txtFile.SetBounds(60, 15, 280, 21);
            txtFile.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), title + ".xls");
            Button btnBrowse = new Button { Text = "浏览...", Location = new Point(346, 14) };
            Button btnOK = new Button { Text = "导出", Location = new Point(261, 60) };
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(342, 60) };
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            btnOK.Click += new EventHandler(btnOK_Click);
            this.Controls.AddRange(new Control[] { lblFile, txtFile, btnBrowse, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Excel文件|*.xls";
            dlg.FileName = title + ".xls";
            if (dlg.ShowDialog() == DialogResult.OK) txtFile.Text = dlg.FileName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                Export(txtFile.Text.Trim());
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        // 下拉列(组别)写显示的名称，其余写值
        public void Export(string xlsPath)
        {
            List<DataGridViewColumn> cols = DataGridViewPrinter.VisibleColumns(grid);

            HSSFWorkbook book = new HSSFWorkbook();
            // The title also becomes the worksheet name.
            ISheet sheet = book.CreateSheet(title);
            IRow head = sheet.CreateRow(0);
            for (int i = 0; i < cols.Count; i++) head.CreateCell(i).SetCellValue(cols[i].HeaderText);

            // Data starts at row 1, and the new-row placeholder is skipped, so n counts only real
            // rows.
            int n = 1;
            foreach (DataGridViewRow r in grid.Rows)
            {
                if (r.IsNewRow) continue;
                IRow row = sheet.CreateRow(n++);
                for (int i = 0; i < cols.Count; i++)
                    row.CreateCell(i).SetCellValue(Convert.ToString(DataGridViewPrinter.CellValue(r.Cells[cols[i].Index])));
            }
            // File.Create replaces any existing file at the path, and the workbook is written only
            // after all rows are built.
            using (FileStream fs = File.Create(xlsPath)) book.Write(fs);
        }
    }
}
