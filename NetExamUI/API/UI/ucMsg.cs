/*
 * A message strip filled by a centred label that hides itself when its timer fires. Each Show or
 * ShowMsg call replaces the text and colour and restarts the countdown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Lorririx.API.UI
{
    /// <summary>
    /// 提示条：显示一条消息，到时自动隐藏。type 1 = 错误/警示，2 = 提示，其他 = 一般
    /// </summary>
    public class ucMsg : UserControl
    {
        private Label lblMsg;
        private Timer timer;

        public ucMsg()
        {
            lblMsg = new Label();
            lblMsg.Dock = DockStyle.Fill;
            lblMsg.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(lblMsg);
            timer = new Timer();
            timer.Tick += delegate { CloseMsg(); };
        }

        public void Show(string msg)
        {
            ShowMsg(msg, 3, 0);
        }

        public void Show(string msg, int type)
        {
            ShowMsg(msg, 3, type);
        }

        //timeout 为秒数
        public void ShowMsg(string msg, int timeout, int type)
        {
            lblMsg.Text = msg;
            lblMsg.ForeColor = type == 1 ? Color.Red : type == 2 ? Color.Blue : SystemColors.ControlText;
            // Stopping before setting the interval restarts the countdown, so a new message gets
            // its full time even if an older one is still showing.
            timer.Stop();
            // The timeout has a floor of one second, so 0 or a negative value shows the message
            // for 1000 ms.
            timer.Interval = Math.Max(1, timeout) * 1000;
            timer.Start();
            Visible = true;
            BringToFront();
        }

        public void CloseMsg()
        {
            timer.Stop();
            Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer belongs to this control and is released with it.
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
