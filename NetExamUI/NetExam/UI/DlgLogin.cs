/*
 * Login dialog: the user list is bound from Sys_User, UserDal.Login checks the typed password, and
 * on success the user's id, role and group are stored in SysEnv, where FmExamDefine later compares
 * UserId with an exam's Master.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Lorririx.API.Common;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// 用户登录(Sys_User)，成功后记下当前用户、角色、组别
    /// </summary>
    public class DlgLogin : Form
    {
        private ComboBox cmbUser;
        private TextBox txtPwd;
        private Label lblMsg;
        private Button btnOK;
        private Button btnCancel;

        public DlgLogin()
        {
            InitializeComponent();
            cmbUser.DisplayMember = "UserName";
            cmbUser.ValueMember = "UserId";
            cmbUser.DataSource = UserDal.getUserList().Tables["Sys_User"];
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DataRowView user = cmbUser.SelectedItem as DataRowView;
            // A null selection, such as an empty user list, falls through to the same
            // wrong-password message.
            if (user != null && UserDal.Login(user["UserId"].ToString(), txtPwd.Text))
            {
                SysEnv.UserId = user["UserId"].ToString();
                SysEnv.UserRole = user["Role"].ToString().Trim();
                SysEnv.UserGroup = user["GroupId"].ToString().Trim();
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                lblMsg.Text = "密码错误，请重新输入。";
                // Selecting the text lets the user type straight over the rejected password.
                txtPwd.SelectAll();
                txtPwd.Focus();
            }
        }

        private void InitializeComponent()
        {
            this.cmbUser = new ComboBox();
            this.txtPwd = new TextBox();
            this.lblMsg = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            Label label1 = new Label();
            Label label2 = new Label();
            label1.Text = "用户：";
            label1.Location = new Point(20, 23);
            label1.AutoSize = true;
            label2.Text = "密码：";
            label2.Location = new Point(20, 58);
            label2.AutoSize = true;
            this.cmbUser.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbUser.Location = new Point(80, 20);
            this.cmbUser.Size = new Size(180, 20);
            this.txtPwd.Location = new Point(80, 55);
            this.txtPwd.Size = new Size(180, 20);
            this.txtPwd.PasswordChar = '*';
            this.lblMsg.ForeColor = Color.Red;
            this.lblMsg.Location = new Point(20, 85);
            this.lblMsg.Size = new Size(240, 18);
            this.btnOK.Text = "登录";
            this.btnOK.Location = new Point(104, 110);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Text = "取消";
            this.btnCancel.Location = new Point(185, 110);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { label1, label2, this.cmbUser, this.txtPwd, this.lblMsg, this.btnOK, this.btnCancel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ActiveControl = this.txtPwd;
            this.ClientSize = new Size(285, 150);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "用户登录";
        }
    }
}
