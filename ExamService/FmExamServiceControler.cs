/*
 * A hidden, tray-only form runs the exam server: it is created with zero opacity, disabled and
 * left out of the taskbar, and is operated from the notify icon's menu. Load prepares folders and
 * system values, then starts two background threads: listenThread accepts TCP clients and hands
 * each to its own SocketClientResponse thread, and queueThread grades papers taken from
 * MessageQueue. The Start and Stop items resume or suspend only the listener, and the settings
 * items are enabled only while it is stopped. A 30-second timer checks whether a scheduled
 * database backup is due.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Common;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;

namespace Lorririx.NetExam
{
    public partial class FmExamServiceControler: Form
    {
        /// <summary>
        /// Listener thread. Only this thread is suspended and resumed by the Stop and Start menu
        /// items. The grading thread queueThread keeps running.
        /// </summary>
        private Thread listenThread = null;       //socket服务线程

        /// <summary>
        /// Every error and start message from this form goes to the event log under this source
        /// name.
        /// </summary>
        private ExamEvrEventLog logHelper = new ExamEvrEventLog("SelvaVioExamService");

        public FmExamServiceControler()
        {    
            // The controls must exist before the configuration values below are read and before
            // Load runs.
            InitializeComponent();
            try
            {
                // A configuration failure is logged and shown, but construction still completes,
                // so the form loads anyway.
                ConfigHelper.getConnectionString();
                ConfigHelper.getLocalIP();
                webHostPort = ConfigHelper.getWebHostPort();
            }
            catch (Exception ex)
            {
                string tMsg = string.Format("服务初始化失败,异常消息为:{0}", ex.Message);
                logHelper.WriteLog(tMsg, System.Diagnostics.EventLogEntryType.Error);
                MessageBox.Show(ex.Message);
            }
        }

        private void FmExamServiceControler_Load(object sender, EventArgs e)
        {
            try
            {
                // Registers the executable for auto-start at logon before any other setup.
                SetAutoRunRegistry();

                // AppPath must be set first, because the paper folder, the TEMP folder and the
                // backup in timer1_Tick are all built from it.
                SysEnv.AppPath = Application.StartupPath;

                SysEnv.PaperPath = SysEnv.AppPath + "\\ExamPage\\";
                if (!Directory.Exists(SysEnv.PaperPath))
                {
                    Directory.CreateDirectory(SysEnv.PaperPath);
                }

                if (!Directory.Exists(SysEnv.AppPath + "\\TEMP\\"))
                {
                    Directory.CreateDirectory(SysEnv.AppPath + "\\TEMP\\");
                }

                // Licence checking comes before the threads start, so a failure here jumps to the
                // catch and no listener or grader is started.
                MessageHandler.CheckLicence();

                SysEnv.lastBakTime = MessageHandler.getSysParamValue("LastBakTime");
                // With no stored backup date, today is used, so the first automatic backup waits
                // at least one full backup period.
                if (SysEnv.lastBakTime == string.Empty)
                {
                    SysEnv.lastBakTime = DateTime.Now.ToShortDateString();
                }

                // Background threads do not keep the process alive once the message loop ends.
                listenThread = new Thread(TcpListen);
                listenThread.IsBackground=true;
                listenThread.Start();

                queueThread = new Thread(MessageQueueListen);
                queueThread.IsBackground = true;
                queueThread.Start();

                // The web server is launched when Authorize is empty or its first character is
                // '1'.
                if (string.IsNullOrEmpty(SysEnv.Authorize) || SysEnv.Authorize[0] == '1')
                {
                    // Cuts the startup path at its last separator, so the web server is given the
                    // parent folder of the executable's folder.
                    String fPath = Application.StartupPath.Substring(0, Application.StartupPath.LastIndexOf(Path.DirectorySeparatorChar));

                    System.Diagnostics.Process.Start(Application.StartupPath + "\\WelrovoWebServer.exe",
                        string.Format(" /_port:{0} /_path:\"{1}\"", webHostPort, fPath));
                    Createlnk(string.Format("http://{0}:{1}/", SysEnv.ServerIP, webHostPort));
                }
                // Start is disabled because the listener is already running; Stop stays enabled.
                miStart.Enabled = false;
                string tMsg = string.Format("服务于 {0} 成功启动。", DateTime.Now.ToString());
                logHelper.WriteLog(tMsg, System.Diagnostics.EventLogEntryType.Information);
                this.notifyIcon1.ShowBalloonTip(6, "考试服务", SysEnv.ServerIP, ToolTipIcon.Info);

                // Only now does the backup check begin, after SysEnv.lastBakTime and AppPath have
                // been set.
                timer1.Enabled = true;
            }
            catch (Exception ex)
            {
                string tMsg = string.Format("服务加载失败,异常消息为:{0}", ex.Message);
                logHelper.WriteLog(tMsg, System.Diagnostics.EventLogEntryType.Error);
                MessageBox.Show(tMsg);
            }
        }

        //socket服务方法
        private void TcpListen()
        {
            // This blocks forever on AcceptTcpClient. It only ends when the thread is aborted,
            // the process exits or the address cannot be listened on.
            IPAddress CurrentIP = IPAddress.Parse(SysEnv.ServerIP);
            // SocketPort is converted on each start, so a value that is not numeric throws here on
            // the listener thread, outside the try below.
            TcpListener listener = new TcpListener(CurrentIP, Convert.ToInt32(SysEnv.SocketPort));
            try
            {
                listener.Start();                         //开启服务器，开始监听
            }
            catch (SocketException ex)
            {
                // An address in use or not on this machine is reported; the process goes on.
                string tMsg = string.Format("服务加载失败,异常消息为:{0}", ex.Message);
                logHelper.WriteLog(tMsg, System.Diagnostics.EventLogEntryType.Error);
                MessageBox.Show(tMsg);
                return;
            }

            // The tray tooltip switches to show the bound IP only after Start succeeds.
            notifyIcon1.Text = "考试服务端(" + SysEnv.ServerIP + " - 运行中)";

            while (true)
            {
                // Each accepted client gets its own background thread, so a slow client never
                // blocks the next accept.
                TcpClient tcpClient = listener.AcceptTcpClient();    //判断是否有与该socket相连的客户端请求
                SocketClientResponse scr = new SocketClientResponse(tcpClient);
                Thread t_response = new Thread(scr.ClientResponse);        //定义客户端请求时的一个新的线程
                t_response.IsBackground = true;
                t_response.Start();
            }
        }

        private Thread queueThread = null;       //消息队列线程
        private void MessageQueueListen()
        {
            while (true)
            {
                // Blocks until a producer signals the event, then drains the queue; the inner loop
                // rechecks Count, so messages added while a paper is being graded are handled in
                // the same pass.
                MessageQueue.ResetEvent.WaitOne();

                while (MessageQueue.Count > 0)
                {
                    Lorririx.API.Common.MessageContent messageContent = MessageQueue.Recive();
                    // A new judger is created for each message, so no state carries over between
                    // papers. A paper whose grading fails is logged, and the next one is graded.
                    try
                    {
                        PaperJudger judger = new PaperJudger();
                        judger.JudgeByStub(messageContent.Content);
                    }
                    catch (Exception ex)
                    {
                        string tMsg = string.Format("试卷评分失败,异常消息为:{0}", ex.Message);
                        logHelper.WriteLog(tMsg, System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
        }

        //设置程序自动运行
        private void SetAutoRunRegistry()
        {
            try
            {
                // Writes the Run value under HKEY_LOCAL_MACHINE; any failure, such as lacking
                // write access to that key, is ignored and loading continues.
                RegistryKey registry = Registry.LocalMachine;
                RegistryKey autoRun = registry.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                autoRun.SetValue("SelvaVioExamService", Application.StartupPath + "\\ExamService.exe");
                autoRun.Close();
            }
            catch { }
        }

        /// <summary>
        /// The item is disabled first, so a second click cannot arrive during the switch; the catch
        /// enables it again.
        /// </summary>
        private void miStart_Click(object sender, EventArgs e)
        {
            this.miStart.Enabled = false;
            try
            {
                // Only the listener thread is restarted or resumed here. Grading on queueThread was never
                // paused.
                if (listenThread != null && listenThread.ThreadState == ThreadState.Stopped)
                {
                    listenThread.Start();      //使线程开始执行
                }

                if (listenThread != null)
                {
                    listenThread.Resume();         //继续已挂起的线程
                }

                this.notifyIcon1.Text = "考试服务端(" + SysEnv.ServerIP + " - 运行中)";
                this.miStop.Enabled = true;
                // Settings can only be changed while the listener is stopped, so they are disabled
                // again here.
                this.mniSetDataSource.Enabled = false;
                this.mniOptionSet.Enabled = false;

            }
            catch (Exception ex)
            {
                this.miStart.Enabled = true;
                string tMsg = string.Format("服务启动失败,异常消息为:{0}", ex.Message);
                logHelper.WriteLog(tMsg, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        private void miStop_Click(object sender, EventArgs e)
        {
            this.miStop.Enabled = false;
            try
            {
                if (listenThread != null)
                {
                    // After this the listener accepts no new clients; threads already serving
                    // clients and queueThread go on running.
                    listenThread.Suspend();        //挂起线程（如果该线程已经挂起，则不起作用）
                }

                this.notifyIcon1.Text = "考试服务端(" + SysEnv.ServerIP + " - 已停止)";
                this.miStart.Enabled = true;
                this.mniSetDataSource.Enabled = true;
                this.mniOptionSet.Enabled = true;

            }
            catch (Exception ex)
            {
                this.miStop.Enabled = true;
                string tMsg = string.Format("服务停止失败,异常消息为:{0}", ex.Message);
                logHelper.WriteLog(tMsg, System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// If the user answers No, nothing changes.
        /// </summary>
        private void miQuit_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("您确定要退出服务吗？", "退出确认", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                try
                {
                    // Both threads are aborted before exiting so that no accept or grading work
                    // outlives the UI. A listener suspended by Stop is resumed first, as a
                    // suspended thread cannot be aborted.
                    if (listenThread != null && listenThread.ThreadState != ThreadState.Stopped)
                    {
                        if ((listenThread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
                            listenThread.Resume();
                        listenThread.Abort();       //终止线程
                    }

                    if (queueThread != null && queueThread.ThreadState != ThreadState.Stopped)
                    {
                        queueThread.Abort();       //终止线程
                    }

                    // The timer is stopped and the tray icon hidden before exiting, so no backup
                    // check runs during shutdown and the icon does not remain in the tray.
                    timer1.Stop();
                    notifyIcon1.Visible = false;
                    Application.ExitThread();
                    Application.Exit();
                }
                catch (Exception ex)
                {
                    // When exiting fails, the error is logged and the service keeps running.
                    string tMsg = string.Format("服务停止失败,异常消息为:{0}", ex.Message);
                    logHelper.WriteLog(tMsg, System.Diagnostics.EventLogEntryType.Error);
                    MessageBox.Show("暂时无法退出服务。");
                }
            }
        }

        private void mniSetDataSource_Click(object sender, EventArgs e)
        {
            DlgSetConn fm = new DlgSetConn();
            fm.ShowDialog();
        }

        /// <summary>
        /// Opens the settings dialog; if it is confirmed with OK, miStart_Click is called so the
        /// listener runs again.
        /// </summary>
        private void mniSetBindIP_Click(object sender, EventArgs e)
        {
            dlgSetBindIP frm = new dlgSetBindIP();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                miStart_Click(sender, e);
            }
        }


        /// <summary>
        /// Runs every 30 seconds. A backup is made only during the minute 02:00, when AutoBakSpan
        /// is neither empty nor "0", and when more whole days than the chosen period have passed
        /// since the last backup.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
		    try
            {
                  DateTime dtNow = DateTime.Now;
                  if (dtNow.Hour == 2 && dtNow.Minute == 0)
                  {
                        string bakSpan = MessageHandler.getSysParamValue("AutoBakSpan");
                        if (bakSpan != string.Empty && bakSpan != "0")
                        {
                              // lastBakTime holds only a date, so it parses to midnight; at 02:00
                              // the gap is a whole number of days plus two hours.
                              DateTime lastBakTime = DateTime.Parse(SysEnv.lastBakTime);
                              TimeSpan ts = dtNow - lastBakTime;
                              int days = 0;
                              // "1" means 1 day, "2" means 7 days and "3" means 30 days; any other
                              // code leaves days at 0, so no backup is made. For example, with "2"
                              // and a last backup eight days ago, ts.Days is 8, which is greater
                              // than 7, so the backup runs.
                              switch (bakSpan)
                              {
                                    case "1":
                                          days = 1;
                                          break;
                                    case "2":
                                          days = 7;
                                          break;
                                    case "3":
                                          days = 30;
                                          break;
                              }

                              if (days > 0 && ts.Days > days)
                              {
                                    // The date is updated before the backup, so the second tick in
                                    // the same minute finds ts.Days equal to 0 and does not back
                                    // up again.
                                    SysEnv.lastBakTime = dtNow.ToShortDateString();
                                    DataBaseHandler.backupSysDataBase(SysEnv.AppPath);   //同时完成数据库的备份
                                    MessageHandler.setSysParamValue("LastBakTime", dtNow.ToShortDateString());
                              }
                        }
                  }
            }
            catch { }
        }

#region 生成Web考试终端快捷方式
        /// <summary>
        /// Saves a .url shortcut to the given address on the desktop through the Windows Script
        /// Host COM object. It returns true once the shortcut is saved and false on a COMException;
        /// any other exception reaches the caller.
        /// </summary>
        public bool Createlnk(string url)
        {
            string linkfile = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\Web考试终端.url";
            try
            {
                IWshRuntimeLibrary.IWshShell_Class shell = new IWshRuntimeLibrary.IWshShell_ClassClass();
                IWshRuntimeLibrary.IWshURLShortcut shortcut = ((IWshRuntimeLibrary.IWshShell3)shell).CreateShortcut(linkfile) as IWshRuntimeLibrary.IWshURLShortcut;
                shortcut.TargetPath = url;
                shortcut.Save();

                return true;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }
#endregion
    }
}
