/*
 * The entry point runs the tray controller form, allowing one instance per machine. A second
 * launch only shows a message, and any exception that escapes is written to the event log.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Lorririx.API.Common;
using Lorririx.NetExam.BLL;
using System.Net;
using System.Reflection;

namespace Lorririx.NetExam
{
    static class  Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                bool createdNew;
                // This named mutex allows a single running instance. GC.KeepAlive below holds it
                // until Application.Run returns, when the form closes.
                System.Threading.Mutex mutex = new System.Threading.Mutex(true, "ExamService", out createdNew);

                // createdNew is false when another process already holds the mutex.
                if (createdNew)
                {
                    Application.Run(new FmExamServiceControler());
                }
                else
                {
                    MessageBox.Show("服务已经运行！");
                }
                GC.KeepAlive(mutex);

            }
            catch (Exception ex)
            {
                // Program has no logger of its own, so one is created with the same source name
                // the form uses.
                ExamEvrEventLog logHelper = new ExamEvrEventLog("SelvaVioExamService");
                string tMsg = string.Format("服务运行出错,异常消息为:{0}", ex.Message);
                logHelper.WriteLog(tMsg, System.Diagnostics.EventLogEntryType.Error);
            }

            
        }

        /// <summary>
        /// 检查更新版本,如果有新版本，则退出并启动更新程序
        /// </summary>
        /// <returns>是否有新版本</returns>
        private static bool CheckUpdateVersion()
        {
            WebClient tWebClient = new WebClient();
            // Both strings start at "0", and a failure to read either version resets both to "0".
            string tStrClient = "0", tStrServer = "0";

            try
            {
                tStrClient = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                tStrServer = tWebClient.DownloadString("http://www.updates.example/update/ExamClient/Version.ini");
            }
            catch
            {
                tStrClient = "0";
                tStrServer = "0";
            }

            // A server reply that is empty, or that begins with '<' (such as an HTML page), never
            // triggers an update; otherwise Func.CompareVersion decides.
            if ((tStrServer!= string.Empty && !tStrServer.StartsWith("<")) ? Func.CompareVersion(tStrClient, tStrServer) : false)
            {
                try
                {
                    //关闭程序
                    Application.Exit();

                    // Application.Exit returns without ending the process, so the updater is still
                    // started and true is returned.
                    Process.Start(Application.StartupPath + "\\ServerAutoUpdater.exe");
                    return true;
                }
                catch { }
            }

            tWebClient.Dispose();
            return false;
        }
    }
}
