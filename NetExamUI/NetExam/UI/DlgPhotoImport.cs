/*
 * Imports student photos from one folder. Each image file whose name, without its extension,
 * equals a StudentId in the passed table is resized, encoded as BMP and stored through
 * StudentLogic.UpdatePhoto. The table is only read for matching, and the dialog closes with OK
 * when at least one photo was stored.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// 批量导入照片：文件夹中以考号命名的图片作为该考生的照片
    /// </summary>
    public class DlgPhotoImport : Form
    {
        private DataTable stdntBaseInfo;
        private TextBox txtFolder = new TextBox();

        public DlgPhotoImport(DataTable stdntBaseInfo)
        {
            this.stdntBaseInfo = stdntBaseInfo;

            this.Text = "批量导入照片";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ClientSize = new Size(430, 120);

            Label lblNote = new Label { Text = "照片文件以考号命名，如 20230001.jpg（jpg、bmp、png、gif）。", Location = new Point(12, 12), AutoSize = true };
            Label lblFolder = new Label { Text = "文件夹：", Location = new Point(12, 45), AutoSize = true };
            txtFolder.SetBounds(70, 42, 270, 21);
            Button btnBrowse = new Button { Text = "浏览...", Location = new Point(346, 41) };
            Button btnOK = new Button { Text = "导入", Location = new Point(261, 85) };
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(342, 85) };
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            btnOK.Click += new EventHandler(btnOK_Click);
            this.Controls.AddRange(new Control[] { lblNote, lblFolder, txtFolder, btnBrowse, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            if (dlg.ShowDialog() == DialogResult.OK) txtFolder.Text = dlg.SelectedPath;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception, including the one an empty folder path raises, stops the import
                // at that file, keeps the photos already stored and leaves the dialog open with
                // the message.
                if (ImportPhotos(txtFolder.Text.Trim()) > 0)
                    this.DialogResult = DialogResult.OK;
                else
                    MessageBox.Show("文件夹中没有以考号命名的照片。");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 照片按Func.ResizeImage缩放后以BMP存入，返回导入的张数
        /// </summary>
        public int ImportPhotos(string folder)
        {
            int count = 0;
            // Only the top level of the folder is scanned; subfolders are ignored.
            foreach (string file in Directory.GetFiles(folder))
            {
                string ext = Path.GetExtension(file).ToLower();
                // ToLower makes the test case-insensitive, so "A.JPG" counts, and .jpeg is
                // accepted as well.
                if (ext != ".jpg" && ext != ".jpeg" && ext != ".bmp" && ext != ".png" && ext != ".gif") continue;
                // Quotes are doubled so the name stays one literal in the filter: a file named
                // "a'b.jpg" gives StudentId = 'a''b'. Files with no matching student are skipped.
                DataRow[] rows = stdntBaseInfo.Select("StudentId = '" + Path.GetFileNameWithoutExtension(file).Replace("'", "''") + "'");
                if (rows.Length == 0) continue;
                // The using blocks release the source file and both images even when saving fails.
                using (Bitmap img = new Bitmap(file))
                using (Image photo = Func.ResizeImage(img))
                using (MemoryStream ms = new MemoryStream())
                {
                    photo.Save(ms, ImageFormat.Bmp);
                    // Only a true result is counted; two files with the same stem, such as 1.jpg
                    // and 1.png, both update that student and are both counted.
                    if (StudentLogic.UpdatePhoto(ms.ToArray(), rows[0]["StudentId"].ToString())) count++;
                }
            }
            return count;
        }
    }
}
