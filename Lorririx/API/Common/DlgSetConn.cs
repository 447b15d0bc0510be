/*
 * Dialog for choosing the database provider and connection string. It loads the current values
 * through getConnectionString, which also updates SysEnv. On OK it saves the chosen name and the
 * trimmed connection string through setConnectionString and closes with OK. DbMapper reads SysEnv
 * on each call, so the change applies to the next database call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 设置数据源(DataSourse/ConnString)
    /// </summary>
    public class DlgSetConn : Form
    {
        internal ComboBox cmbSource = new ComboBox();
        internal TextBox txtConn = new TextBox();

        public DlgSetConn()
        {
            this.Text = "更改数据源";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ClientSize = new Size(420, 130);

            Label lblSource = new Label { Text = "数据源：", Location = new Point(12, 15), AutoSize = true };
            // DropDownList limits the choice to the three listed names, the only ones DbMapper
            // tells apart.
            cmbSource.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbSource.Items.AddRange(new object[] { "SQLITE", "MYSQL", "SQLSERVER" });
            cmbSource.SetBounds(90, 12, 150, 21);
            Label lblConn = new Label { Text = "连接串：", Location = new Point(12, 48), AutoSize = true };
            txtConn.SetBounds(90, 45, 315, 21);
            Button btnOK = new Button { Text = "确定", Location = new Point(249, 90) };
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(330, 90) };
            btnOK.Click += new EventHandler(btnOK_Click);
            this.Controls.AddRange(new Control[] { lblSource, cmbSource, lblConn, txtConn, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;

            ConfigHelper.getConnectionString();
            cmbSource.SelectedItem = SysEnv.DataSourse;
            // A stored value that matches none of the three items, such as an empty one, leaves
            // nothing selected, so SQLITE is selected instead.
            if (cmbSource.SelectedIndex < 0) cmbSource.SelectedIndex = 0;
            txtConn.Text = SysEnv.ConnString;
        }

        internal void btnOK_Click(object sender, EventArgs e)
        {
            // An empty connection string is accepted; with SQLITE it makes DbMapper use
            // data\NetExam.db under the application folder.
            ConfigHelper.setConnectionString(cmbSource.Text, txtConn.Text.Trim());
            this.DialogResult = DialogResult.OK;
        }
    }
}
