/*
 * Password dialog: once both boxes match, OK sets the password of SysEnv.UserId through
 * UserDal.setPassword; the dialog stays open with a message when the boxes differ or the call
 * fails.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lorririx.API.Common;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// 设置登录密码：当前用户改自己的密码；尚无人登录时建立超级用户
    /// </summary>
    public class DlgSetSitePwd : Form
    {
        private TextBox txtPwd;
        private TextBox txtPwd2;
        private Label lblMsg;
        private Button btnOK;
        private Button btnCancel;

        public DlgSetSitePwd()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The comparison is exact, with no trimming, so two empty boxes match and an empty
            // password is passed on.
            if (txtPwd.Text != txtPwd2.Text)
                lblMsg.Text = "两次输入的密码不一致。";
            else if (UserDal.setPassword(SysEnv.UserId, txtPwd.Text))
                this.DialogResult = DialogResult.OK;
            else
                lblMsg.Text = "设置失败。";
        }

        private void InitializeComponent()
        {
            this.txtPwd = new TextBox();
            this.txtPwd2 = new TextBox();
            this.lblMsg = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            Label label1 = new Label();
            Label label2 = new Label();
            label1.Text = "新密码：";
            label1.Location = new Point(20, 23);
            label1.AutoSize = true;
            label2.Text = "确认密码：";
            label2.Location = new Point(20, 58);
            label2.AutoSize = true;
            this.txtPwd.Location = new Point(100, 20);
            this.txtPwd.Size = new Size(160, 20);
            this.txtPwd.PasswordChar = '*';
            this.txtPwd2.Location = new Point(100, 55);
            this.txtPwd2.Size = new Size(160, 20);
            this.txtPwd2.PasswordChar = '*';
            this.lblMsg.ForeColor = Color.Red;
            this.lblMsg.Location = new Point(20, 85);
            this.lblMsg.Size = new Size(240, 18);
            this.btnOK.Text = "确定";
            this.btnOK.Location = new Point(104, 110);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Text = "取消";
            this.btnCancel.Location = new Point(185, 110);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { label1, label2, this.txtPwd, this.txtPwd2, this.lblMsg, this.btnOK, this.btnCancel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(285, 150);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "设置登录密码";
        }
    }
}
