/*
 * Seat tile showing a student's photo above a label with the name and an optional IP.
 * Double-clicking the tile, the photo or the label raises onClicked with the stored id and the
 * plain name. StudentName builds the label text from IP, so IP has to be set first. Photo passes
 * the image to the UI thread asynchronously.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Lorririx.API.Common;

namespace Lorririx.NetExam.UI
{
    public partial class ucSeat : UserControl
    {
        private string _studentId;
        private string _ipaddr;
        private string _studentname;
        private string onlienState;
        public delegate void onClickedHandle(string studentId, string studentName);
        public delegate void MyInvoke(Image img);
        public event onClickedHandle onClicked;
        public ucSeat()
        {
            InitializeComponent();
            // picPhoto and lblName cover the control, so their double-clicks must raise onClicked too.
            picPhoto.DoubleClick += new EventHandler(picPhoto_DoubleClick);
            lblName.DoubleClick += new EventHandler(picPhoto_DoubleClick);
        }

        public string StudentId
        {
            get
            {
                return _studentId;
            }
            set
            {
                // The id is also stored in lblName.Tag, so it can be read from the label itself.
                lblName.Tag = _studentId = value;
            }
        }
        public string StudentName
        {
            get { return lblName.Text; }
            set
            {
                _studentname = value;
                // The IP is shown only if set before the name; with no IP (null or empty) the label
                // shows the name alone. The getter returns the label text, IP included.
                if (!string.IsNullOrEmpty(_ipaddr))
                    lblName.Text = _studentname + " [" + _ipaddr + "]";
                else
                    lblName.Text = _studentname;
            }
        }

        public string IP
        {
            get { return _ipaddr; }
            set { _ipaddr = value; }
        }

        public string OnlienState
        {
            get { return onlienState; }
            set { onlienState = value;
                    // Only state "1" enables the photo; any other value, null included, disables
                    // it.
                    if (onlienState == "1")
                        picPhoto.Enabled = true;
                    else picPhoto.Enabled = false; }
        }

        public Image Photo
        {
            set
            {
                MyInvoke d = new MyInvoke(ShowImage);
                // BeginInvoke queues ShowImage on the control's UI thread and returns at once, so
                // the image appears later. It needs the control's window handle to exist. There is
                // no getter for Photo.
                this.BeginInvoke(d, new object[] { value });
            }
        }
        private void ShowImage(Image img)
        {
            picPhoto.Image = img;
        }
        private void picPhoto_DoubleClick(object sender, EventArgs e)
        {
            // Passes _studentname, the name without the IP, although the StudentName getter
            // returns the label text.
            if (onClicked != null)
                onClicked(_studentId, _studentname);
        }
    }
}
