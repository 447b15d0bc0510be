/*
 * Appends timestamped lines of the form "time type: message" to <source>.log in the application
 * folder, one file per source name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 服务日志：写入应用程序目录下的 &lt;source&gt;.log，从不抛出异常
    /// </summary>
    public class ExamEvrEventLog
    {
        /// <summary>
        /// The lock is static, so every instance, whatever its source, takes the same lock and no
        /// two writes interleave.
        /// </summary>
        private static readonly object locker = new object();
        private string source;

        public ExamEvrEventLog(string source)
        {
            this.source = source;
        }

        public void WriteLog(string message, EventLogEntryType type)
        {
            try
            {
                lock (locker)
                {
                    // The folder falls back to Application.StartupPath when SysEnv.AppPath is
                    // empty. Any I/O error is swallowed, so logging never breaks the caller.
                    File.AppendAllText(Path.Combine(SysEnv.AppPath != "" ? SysEnv.AppPath : Application.StartupPath, source + ".log"),
                        string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}", DateTime.Now, type, message, Environment.NewLine));
                }
            }
            catch { }
        }
    }
}
