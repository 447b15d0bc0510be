using System;
using System.Drawing;
using System.Windows.Forms;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// 主窗口：菜单打开系统设置、考生报名、考试管理
    /// </summary>
    public class FmMain : Form
    {
        private MenuStrip menuStrip1;

        public FmMain()
        {
            InitializeComponent();
            this.Text = SysEnv.ProdName;
        }

        private void InitializeComponent()
        {
            this.menuStrip1 = new MenuStrip();
            this.menuStrip1.Items.Add("系统设置(&S)", null, delegate { OpenForm(new FmSystemManage(VersoinType.Full)); });
            this.menuStrip1.Items.Add("考生报名(&R)", null, delegate { OpenForm(new FmStudentRegistry()); });
            this.menuStrip1.Items.Add("考试管理(&E)", null, delegate { OpenForm(new FmExamDefine()); });
            this.menuStrip1.Items.Add("退出(&X)", null, delegate { Close(); });
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.ClientSize = new Size(800, 500);
            this.StartPosition = FormStartPosition.CenterScreen;
        }

        private void OpenForm(Form frm)
        {
            using (frm)
                frm.ShowDialog(this);
        }
    }
}
