/*
 * Dialog that edits an ExamEntity in place and saves it. The constructor lays out one labelled
 * control per field, loads the entity's text values with fallbacks and clamping, and picks the
 * paper mode once the form loads. OK checks the name and mode, writes every field back as text,
 * calls ExamLogic.SaveExamInfo and closes; Cancel leaves the entity unchanged.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Lorririx.API.Common;
using Lorririx.NetExam.BLL;
using Lorririx.NetExam.Common;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// 新建或编辑考试
    /// </summary>
    public class DlgExamInfo : Form
    {
        private ExamEntity exam;
        private TextBox txtName = new TextBox();
        private DateTimePicker dtpStart = new DateTimePicker();
        private DateTimePicker dtpEnd = new DateTimePicker();
        private NumericUpDown numTimeSpan = new NumericUpDown();
        private NumericUpDown numTotal = new NumericUpDown();
        private NumericUpDown numPass = new NumericUpDown();
        private ComboBox cmbMode = new ComboBox();
        private CheckBox chkState = new CheckBox();
        private CheckBox chkOption = new CheckBox();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();

        /// <summary>
        /// A new exam starts open, with 90 minutes, 100 points and a pass mark of 60, and with no
        /// ExamId or mode.
        /// </summary>
        public DlgExamInfo() : this(new ExamEntity { State = "1", TimeSpan = "90", TotalScore = "100", PassScore = "60" })
        {
        }

        public DlgExamInfo(ExamEntity exam)
        {
            this.exam = exam;
            Text = "新建考试";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(330, 319);
            AddRow(0, "考试名称", txtName);
            AddRow(1, "开考时间", dtpStart);
            AddRow(2, "闭考时间", dtpEnd);
            AddRow(3, "考试时量(分)", numTimeSpan);
            AddRow(4, "总分", numTotal);
            AddRow(5, "及格分", numPass);
            AddRow(6, "试卷模式", cmbMode);
            AddRow(7, "状态", chkState);
            AddRow(8, "成绩", chkOption);
            dtpStart.Format = dtpEnd.Format = DateTimePickerFormat.Custom;
            dtpStart.CustomFormat = dtpEnd.CustomFormat = "yyyy-MM-dd HH:mm";
            // This must come before the Value assignments below: a NumericUpDown rejects a Value
            // above its Maximum, which otherwise stays at its default of 100.
            numTimeSpan.Maximum = numTotal.Maximum = numPass.Maximum = 9999;
            cmbMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbMode.DisplayMember = "ModeName";
            cmbMode.ValueMember = "ModeId";
            cmbMode.DataSource = ExamLogic.ReadPaperModeInfo().Tables["Mode_List"];
            chkState.Text = "开启";
            chkOption.Text = "允许考生查看成绩";
            btnOK.Text = "确定";
            btnOK.Location = new Point(150, 281);
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.Text = "取消";
            btnCancel.Location = new Point(235, 281);
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;

            DateTime d;
            txtName.Text = exam.ExamName;
            // An empty or unparsable date falls back to today at midnight, and the end falls back
            // to the next midnight, so a new exam gets a one-day window.
            dtpStart.Value = DateTime.TryParse(exam.StartDate, out d) ? d : DateTime.Today;
            dtpEnd.Value = DateTime.TryParse(exam.EndDate, out d) ? d : DateTime.Today.AddDays(1);
            // Clamped to 0..9999 to stay inside the control's range: "12000" shows as 9999 and
            // "-5" shows as 0.
            numTimeSpan.Value = Math.Min(9999, Math.Max(0, Func.ConvertToDecimal(exam.TimeSpan)));
            numTotal.Value = Math.Min(9999, Math.Max(0, Func.ConvertToDecimal(exam.TotalScore)));
            numPass.Value = Math.Min(9999, Math.Max(0, Func.ConvertToDecimal(exam.PassScore)));
            chkState.Checked = exam.State != null && exam.State.Trim() == "1";
            chkOption.Checked = exam.Option != null && exam.Option.StartsWith("1");
            // The mode is chosen in Load, once the bound rows exist as items; a ModeId that
            // matches no row leaves the list on its default item.
            Load += delegate
            {
                foreach (DataRowView v in cmbMode.Items)
                    if (v["ModeId"].ToString() == exam.ModeId) cmbMode.SelectedItem = v;
            };
        }

        /// <summary>
        /// 考生范围面板：两处调用都将其隐藏，本对话框不含此面板
        /// </summary>
        public bool HideStudentRangePanel
        {
            set { }
        }

        private void AddRow(int row, string label, Control c)
        {
            // Each label sits 3 pixels below its control so the text lines up, and each row adds
            // 29, so row 8 puts its control at y 248, above the buttons at 281.
            Controls.Add(new Label { Text = label, AutoSize = true, Location = new Point(16, 19 + row * 29) });
            c.Location = new Point(110, 16 + row * 29);
            c.Width = 200;
            Controls.Add(c);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtName.Text.Trim() == "" || cmbMode.SelectedValue == null)
            {
                MessageBox.Show("请填写考试名称并选择试卷模式。", "提示");
                return;
            }
            exam.ExamName = txtName.Text.Trim();
            // The picker shows only minutes, so the seconds are always written as the literal 00.
            exam.StartDate = dtpStart.Value.ToString("yyyy-MM-dd HH:mm:00");
            exam.EndDate = dtpEnd.Value.ToString("yyyy-MM-dd HH:mm:00");
            exam.TimeSpan = numTimeSpan.Value.ToString();
            exam.TotalScore = numTotal.Value.ToString();
            exam.PassScore = numPass.Value.ToString();
            exam.ModeId = cmbMode.SelectedValue.ToString();
            exam.State = chkState.Checked ? "1" : "0";
            //首位为查看成绩标志，其余选项保持不变
            int bar = (exam.Option ?? "").IndexOf('|');
            // The whole segment before the first bar is replaced: "0|A|B" checked becomes "1|A|B",
            // "10|x" unchecked becomes "0|x", and a null Option or one with no bar becomes just
            // "1" or "0".
            exam.Option = (chkOption.Checked ? "1" : "0") + (bar < 0 ? "" : exam.Option.Substring(bar));
            // Every field has already been overwritten when this runs, so a save that throws
            // leaves the caller's entity changed.
            ExamLogic.SaveExamInfo(exam);
            DialogResult = DialogResult.OK;
        }
    }
}
