/*
 * Dialog that shows SysEnv.ServerIP and SocketPort and, on OK, passes the trimmed address and port
 * text to ConfigHelper.setLocalIP, then closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lorririx.API.Common;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// 设置考试服务的地址和端口(保存到配置文件)
    /// </summary>
    public class DlgSetServer : Form
    {
        private TextBox txtServerIP;
        private TextBox txtPort;
        private Button btnOK;
        private Button btnCancel;

        public DlgSetServer()
        {
            InitializeComponent();
            txtServerIP.Text = SysEnv.ServerIP;
            txtPort.Text = SysEnv.SocketPort;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Neither value is checked, so an empty or non-numeric port is passed on as typed.
            ConfigHelper.setLocalIP(txtServerIP.Text.Trim(), txtPort.Text.Trim());
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.txtServerIP = new TextBox();
            this.txtPort = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            Label label1 = new Label();
            Label label2 = new Label();
            label1.Text = "服务器地址：";
            label1.Location = new Point(20, 23);
            label1.AutoSize = true;
            label2.Text = "端口：";
            label2.Location = new Point(20, 58);
            label2.AutoSize = true;
            this.txtServerIP.Location = new Point(110, 20);
            this.txtServerIP.Size = new Size(150, 20);
            this.txtPort.Location = new Point(110, 55);
            this.txtPort.Size = new Size(60, 20);
            this.btnOK.Text = "确定";
            this.btnOK.Location = new Point(104, 95);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Text = "取消";
            this.btnCancel.Location = new Point(185, 95);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { label1, label2, this.txtServerIP, this.txtPort, this.btnOK, this.btnCancel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(285, 135);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "设置服务器";
        }
    }
}
