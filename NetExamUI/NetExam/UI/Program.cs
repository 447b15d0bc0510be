/*
 * Starts the management program: after setting the application path and local IP, it loops on
 * asking the exam service for licence details and, when UserDal.getUser() returns true, on the
 * login dialog. Any exception in that step shows the service address and lets the user set another
 * server and retry. Cancelling either dialog ends the program, so FmMain runs only after the
 * licence call succeeds. CheckLicence copies the reply into SysEnv.
 */
using System;
using System.Windows.Forms;
using Lorririx.API.Common;

namespace Lorririx.NetExam.UI
{
    static class Program
    {
        /// <summary>
        /// 管理程序入口：读配置，向考试服务查询授权，有用户时先登录，再打开主窗口
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            SysEnv.AppPath = Application.StartupPath;
            ConfigHelper.getLocalIP();
            while (true)
            {
                try
                {
                    CheckLicence();
                    if (UserDal.getUser() && new DlgLogin().ShowDialog() != DialogResult.OK)
                        return;
                    break;
                }
                catch (Exception ex)
                {
                    // 考试服务连不上时可改设服务器地址后重试
                    MessageBox.Show("无法连接考试服务 " + SysEnv.ServerIP + ":" + SysEnv.SocketPort + "\n" + ex.Message, "提示");
                    if (new DlgSetServer().ShowDialog() != DialogResult.OK)
                        return;
                }
            }
            Application.Run(new FmMain());
        }

        /// <summary>
        /// CHKLIC: 取考试服务的授权信息(RegInfo 的 JSON)并记入 SysEnv
        /// </summary>
        public static RegInfo CheckLicence()
        {
            RegInfo ri = Serializer.Deserialize<RegInfo>(SocketClient.CallRemoteService("CHKLIC:"));
            SysEnv.IsReg = ri.IsReg;
            SysEnv.RegCode = ri.RegCode ?? "";
            // A Person of 0 is taken as a capacity of 5.
            SysEnv.PersonCapacity = ri.Person == 0 ? 5 : ri.Person;
            // Customer is split on '|': "A|B" gives customer A and product B, while "A" or "A|B|C"
            // gives product "A考试系统", and null gives "" and "考试系统".
            string[] s = (ri.Customer ?? "").Split('|');
            SysEnv.Customer = s[0];
            SysEnv.ProdName = s.Length == 2 ? s[1] : s[0] + "考试系统";
            return ri;
        }
    }
}
