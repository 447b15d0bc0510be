/*
 * A fixed-size settings dialog for the address and port the service binds to. The constructor
 * builds its controls in code, then reloads both values from the application configuration and
 * shows them. The OK handler writes the trimmed text back and closes the dialog with OK; Cancel
 * closes it without touching the configuration.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lorririx.API.Common;

namespace Common
{
    /// <summary>
    /// 设置服务绑定地址及端口(ServerIP/SocketPort)
    /// </summary>
    public class dlgSetBindIP : Form
    {
        internal TextBox txtIP = new TextBox();
        internal TextBox txtPort = new TextBox();

        public dlgSetBindIP()
        {
            this.Text = "设置";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ClientSize = new Size(300, 120);

            Label lblIP = new Label { Text = "绑定地址：", Location = new Point(12, 15), AutoSize = true };
            txtIP.SetBounds(100, 12, 185, 21);
            Label lblPort = new Label { Text = "端口：", Location = new Point(12, 48), AutoSize = true };
            txtPort.SetBounds(100, 45, 80, 21);
            Button btnOK = new Button { Text = "确定", Location = new Point(129, 85) };
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(210, 85) };
            btnOK.Click += new EventHandler(btnOK_Click);
            this.Controls.AddRange(new Control[] { lblIP, txtIP, lblPort, txtPort, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;

            ConfigHelper.getLocalIP();
            txtIP.Text = SysEnv.ServerIP;
            txtPort.Text = SysEnv.SocketPort;
        }

        internal void btnOK_Click(object sender, EventArgs e)
        {
            // Nothing is validated, so an empty field is saved as empty and later reads back as
            // the default. setLocalIP also reloads SysEnv, so the new values are visible at once.
            ConfigHelper.setLocalIP(txtIP.Text.Trim(), txtPort.Text.Trim());
            this.DialogResult = DialogResult.OK;
        }
    }
}
