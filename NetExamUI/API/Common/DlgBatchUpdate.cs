/*
 * A dialog that sets one column to the same value in every selected grid row. It offers the
 * visible columns bound to a data field, and picking a lookup column fills the value box with that
 * column's names. OK calls SetValue, which turns a name back into its stored value and writes it
 * into the DataRows behind the selection. Nothing is sent to a database here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 批量修改：把选定行的一列设为同一个值，保存后生效
    /// </summary>
    public class DlgBatchUpdate : Form
    {
        private DataGridView grid;
        private DataView view;
        private ComboBox cmbColumn = new ComboBox();
        private ComboBox cmbValue = new ComboBox();

        public DlgBatchUpdate(DataGridView grid, DataView view)
        {
            this.grid = grid;
            this.view = view;

            this.Text = "批量修改";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ClientSize = new Size(300, 120);

            Label lblColumn = new Label { Text = "修改项：", Location = new Point(12, 15), AutoSize = true };
            cmbColumn.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbColumn.SetBounds(80, 12, 205, 21);
            // The list items are the column objects themselves, and DisplayMember makes them show
            // their header text.
            cmbColumn.DisplayMember = "HeaderText";
            foreach (DataGridViewColumn c in grid.Columns)
                if (c.Visible && c.DataPropertyName != "") cmbColumn.Items.Add(c);
            Label lblValue = new Label { Text = "修改为：", Location = new Point(12, 48), AutoSize = true };
            cmbValue.SetBounds(80, 45, 205, 21);
            Button btnOK = new Button { Text = "确定", Location = new Point(129, 85) };
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(210, 85) };
            cmbColumn.SelectedIndexChanged += new EventHandler(cmbColumn_SelectedIndexChanged);
            btnOK.Click += new EventHandler(btnOK_Click);
            this.Controls.AddRange(new Control[] { lblColumn, cmbColumn, lblValue, cmbValue, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            // Selecting the first column raises SelectedIndexChanged, which fills the value list
            // before the dialog appears.
            if (cmbColumn.Items.Count > 0) cmbColumn.SelectedIndex = 0;
        }

        // 下拉列给出可选的值
        private void cmbColumn_SelectedIndexChanged(object sender, EventArgs e)
        {
            cmbValue.Items.Clear();
            // The value box keeps the editable default style, so for plain columns it stays empty
            // and accepts free text.
            cmbValue.Text = "";
            DataGridViewComboBoxColumn cmb = cmbColumn.SelectedItem as DataGridViewComboBoxColumn;
            if (cmb == null) return;
            if (cmb.DataSource is DataTable)
                foreach (DataRow r in ((DataTable)cmb.DataSource).Rows) cmbValue.Items.Add(r[cmb.DisplayMember].ToString());
            else
                foreach (object o in cmb.Items) cmbValue.Items.Add(o.ToString());
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (cmbColumn.SelectedItem == null) return;
            // The dialog closes with OK only when at least one row changed; otherwise it stays
            // open and shows a hint.
            if (SetValue((DataGridViewColumn)cmbColumn.SelectedItem, cmbValue.Text.Trim()) > 0)
                this.DialogResult = DialogResult.OK;
            else
                MessageBox.Show("请选择要修改的记录（点击或拖动记录行的头部）。");
        }

        /// <summary>
        /// 选定行的column列设为text(下拉列为其显示文本)，返回修改的行数
        /// </summary>
        public int SetValue(DataGridViewColumn column, string text)
        {
            object value = text;
            DataGridViewComboBoxColumn cmb = column as DataGridViewComboBoxColumn;
            if (cmb != null && cmb.DataSource is DataTable)
                foreach (DataRow r in ((DataTable)cmb.DataSource).Rows)
                    if (r[cmb.DisplayMember].ToString() == text) value = r[cmb.ValueMember];

            // 先取出各行：改值可能让行离开视图的筛选
            List<DataRow> rows = new List<DataRow>();
            foreach (DataGridViewRow r in grid.SelectedRows)
                if (r.Index < view.Count) rows.Add(view[r.Index].Row);
            foreach (DataRow r in rows) r[column.DataPropertyName] = value;
            return rows.Count;
        }
    }
}
