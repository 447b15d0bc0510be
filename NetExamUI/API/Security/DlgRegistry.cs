/*
 * Shows registration details in a fixed dialog. The constructor calls Program.CheckLicence and
 * then fills the label from the SysEnv values. If either step throws, the label shows the error
 * message instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Lorririx.API.Common;

namespace Lorririx.API.Security
{
    /// <summary>
    /// 产品注册：显示考试服务的授权状态(CHKLIC)
    /// </summary>
    public class DlgRegistry : Form
    {
        private Label lblInfo;
        private Button btnOK;

        public DlgRegistry()
        {
            InitializeComponent();
            try
            {
                Lorririx.NetExam.UI.Program.CheckLicence();
                lblInfo.Text = "注册状态：" + (SysEnv.IsReg ? "已注册" : "未注册") +
                               "\n注册码：" + SysEnv.RegCode +
                               "\n用户单位：" + SysEnv.Customer +
                               "\n产品名称：" + SysEnv.ProdName +
                               "\n授权考生数：" + SysEnv.PersonCapacity;
            }
            catch (Exception ex)
            {
                lblInfo.Text = "无法取得注册信息：" + ex.Message;
            }
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.btnOK = new Button();
            this.lblInfo.Location = new Point(20, 20);
            this.lblInfo.Size = new Size(300, 100);
            this.btnOK.Text = "确定";
            this.btnOK.Location = new Point(245, 130);
            this.btnOK.DialogResult = DialogResult.OK;
            this.Controls.AddRange(new Control[] { this.lblInfo, this.btnOK });
            this.AcceptButton = this.CancelButton = this.btnOK;
            this.ClientSize = new Size(340, 170);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "产品注册";
        }
    }
}
