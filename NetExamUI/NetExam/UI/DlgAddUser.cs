/*
 * Dialog that adds a user, or edits one without touching the password: the role and group lists
 * come from UserDal.ReadRoleInfo, the choice is mapped back to RoleId and GroupId by list
 * position, and OK saves through UserDal and closes only on success.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// 新增或修改用户(修改时不改密码)
    /// </summary>
    public class DlgAddUser : Form
    {
        private TextBox txtUserId;
        private TextBox txtUserName;
        private TextBox txtPwd;
        private ComboBox cmbRole;
        private ComboBox cmbGroup;
        private Label lblMsg;
        private Button btnOK;
        private Button btnCancel;
        private DataTable roles;
        private DataTable groups;
        private bool isEdit = false;

        public DlgAddUser()
        {
            InitializeComponent();
            DataSet ds = UserDal.ReadRoleInfo();
            roles = ds.Tables["Sys_Role"];
            groups = ds.Tables["Stdnt_Group"];
            // Items are added in row order, so a combo index is also the row index btnOK_Click
            // uses to find RoleId and GroupId; sorting the combos or skipping rows would break
            // that mapping.
            foreach (DataRow row in roles.Rows) cmbRole.Items.Add(row["RoleName"].ToString().Trim());
            foreach (DataRow row in groups.Rows) cmbGroup.Items.Add(row["GroupName"].ToString().Trim());
        }

        //roleName、groupName 为列表中显示的名称
        public DlgAddUser(string userId, string userName, string roleName, string groupName) : this()
        {
            // Runs after the parameterless constructor has built the controls and filled the
            // lists, which the selections below need.
            isEdit = true;
            this.Text = "修改用户";
            txtUserId.Text = userId;
            txtUserId.ReadOnly = true;
            txtUserName.Text = userName;
            txtPwd.Enabled = false;
            // A name that is not in the list gives IndexOf -1 and leaves nothing selected, so OK
            // then asks for a role; with duplicate names the first one wins.
            cmbRole.SelectedIndex = cmbRole.Items.IndexOf(roleName.Trim());
            cmbGroup.SelectedIndex = cmbGroup.Items.IndexOf(groupName.Trim());
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string userId = txtUserId.Text.Trim();
            if (userId == "" || txtUserName.Text.Trim() == "" || cmbRole.SelectedIndex < 0)
            {
                lblMsg.Text = "请输入用户编号、姓名并选择角色。";
                return;
            }
            // Only a new user is checked for a clashing id, because on edit the id box is
            // read-only.
            if (!isEdit && UserDal.IsUserIdExist(userId))
            {
                lblMsg.Text = "该用户编号已存在。";
                return;
            }
            string roleId = roles.Rows[cmbRole.SelectedIndex]["RoleId"].ToString();
            // Group is optional and is saved as an empty GroupId when none is picked.
            string groupId = cmbGroup.SelectedIndex < 0 ? "" : groups.Rows[cmbGroup.SelectedIndex]["GroupId"].ToString();
            bool ok = isEdit ? UserDal.UpdateUser(userId, txtUserName.Text.Trim(), roleId, groupId)
                             : UserDal.AddUser(userId, txtUserName.Text.Trim(), roleId, txtPwd.Text, groupId);
            if (ok)
                this.DialogResult = DialogResult.OK;
            else
                lblMsg.Text = "保存失败。";
        }

        private void InitializeComponent()
        {
            this.txtUserId = new TextBox();
            this.txtUserName = new TextBox();
            this.txtPwd = new TextBox();
            this.cmbRole = new ComboBox();
            this.cmbGroup = new ComboBox();
            this.lblMsg = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            string[] captions = { "用户编号：", "姓名：", "密码：", "角色：", "组别：" };
            Control[] inputs = { this.txtUserId, this.txtUserName, this.txtPwd, this.cmbRole, this.cmbGroup };
            for (int i = 0; i < captions.Length; i++)
            {
                Label label = new Label();
                label.Text = captions[i];
                label.Location = new Point(20, 23 + i * 32);
                label.AutoSize = true;
                inputs[i].Location = new Point(100, 20 + i * 32);
                inputs[i].Size = new Size(160, 20);
                this.Controls.Add(label);
                this.Controls.Add(inputs[i]);
            }
            this.txtPwd.PasswordChar = '*';
            this.cmbRole.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbGroup.DropDownStyle = ComboBoxStyle.DropDownList;
            this.lblMsg.ForeColor = Color.Red;
            this.lblMsg.Location = new Point(20, 180);
            this.lblMsg.Size = new Size(240, 18);
            this.btnOK.Text = "确定";
            this.btnOK.Location = new Point(104, 205);
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.Text = "取消";
            this.btnCancel.Location = new Point(185, 205);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { this.lblMsg, this.btnOK, this.btnCancel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(285, 245);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "新增用户";
        }
    }
}
