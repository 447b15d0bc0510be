/*
 * Runs a borderless settings window with three tabs: site details with the user list and
 * exam-terminal options, data maintenance for backups, restores and clearing, and a link to a
 * central exam server. The constructor fills the controls once from a single data set. Each button
 * then writes its own part back through the business classes, or sends a text command to the
 * backup service and checks the reply text, such as "OK". Control Tags carry state from loading to
 * saving, marking which parameters already have stored rows. On the centre tab, a successful
 * connection test must come first: it loads the exam list, enables the upload buttons and locks
 * the address box until disconnect.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Lorririx.API.Common;
using Lorririx.API.Security;
using Lorririx.NetExam.BLL;
using FluentFTP;

namespace Lorririx.NetExam.UI
{
    /// <summary>
    /// 系统设置
    /// </summary>
    public class FmSystemManage : System.Windows.Forms.Form
    {
        #region 控件
        /// <summary>
        /// Used only when downloading a server backup; its file name is preset to the backup's
        /// listed name before it opens.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        /// <summary>
        /// Shared by the local-restore link and the cover-image button, so each one sets or resets
        /// Filter before showing it.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripButton tBtnSetPwd;
        private System.Windows.Forms.ToolStripButton tBtnRegitry;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox txtSqlPwd;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox txtSqlUserId;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.RadioButton rdbSqlModeServer;
        private System.Windows.Forms.RadioButton rdbSqlModeWindows;
        private System.Windows.Forms.TextBox txtServer;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Button btnBroswer;
        private System.Windows.Forms.ToolStripButton tBtnSetConn;
        private System.Windows.Forms.ToolStripButton tBtnSetServerIp;
        private System.Windows.Forms.TabPage tabPage4;
        /// <summary>
        /// Reports an empty exam list from the centre; a non-empty load clears it.
        /// </summary>
        private System.Windows.Forms.Label lblMsg;
        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPage6;
        /// <summary>
        /// Bound to the first table of the centre's exam data; only the designer columns appear,
        /// each matched by its DataPropertyName.
        /// </summary>
        private System.Windows.Forms.DataGridView dgvCenterExamList;
        /// <summary>
        /// Hidden, but it is the grid's first column, so Cells[0] of a row gives the exam ID that
        /// download and upload send.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ColExamId;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColExamName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColEndDate;
        /// <summary>
        /// The click handler tells the two link columns apart by comparing the clicked column with
        /// these fields, not by index or name.
        /// </summary>
        private System.Windows.Forms.DataGridViewLinkColumn ColDown;
        private System.Windows.Forms.DataGridViewLinkColumn ColUpload;
        private System.Windows.Forms.ToolStrip toolStrip3;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        /// <summary>
        /// Its trimmed text is read again for every centre call, and it is made read-only while
        /// connected.
        /// </summary>
        private System.Windows.Forms.ToolStripTextBox txtCenterServer;
        /// <summary>
        /// Connect and disconnect swap visibility, so only one of the two shows at a time.
        /// </summary>
        private System.Windows.Forms.ToolStripButton btnConnectCenter;
        private System.Windows.Forms.ToolStripButton btnDisConnect;
        private System.Windows.Forms.ToolStripButton btnUpSchlInfo;
        /// <summary>
        /// Hidden by the designer, but enabled and disabled together with the site upload button.
        /// </summary>
        private System.Windows.Forms.ToolStripButton btnUpStdntInfo;
        private System.Windows.Forms.ToolStrip miniToolStrip;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button btnRevert;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Hidden, and left out of both the clearing call and the check that enables the clear
        /// button.
        /// </summary>
        private System.Windows.Forms.CheckBox chkPoint;
        private System.Windows.Forms.CheckBox chkExamTime;
        private System.Windows.Forms.CheckBox chkResult;
        private System.Windows.Forms.CheckBox chkStudent;
        private System.Windows.Forms.CheckBox chkExamInfo;
        private System.Windows.Forms.CheckBox chkPaperMode;
        private System.Windows.Forms.Button btnDataDelete;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Holds four columns per user. The ID column has zero width, so its value is hidden but is
        /// still read by edit and delete.
        /// </summary>
        private System.Windows.Forms.ListView lvUser;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.Button btnDel;
        private System.Windows.Forms.Button btnEdit;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.GroupBox groupBox7;
        /// <summary>
        /// Only this option's state is stored; the local option is just its partner in the radio
        /// pair.
        /// </summary>
        private System.Windows.Forms.RadioButton rdbSaveServer;
        private System.Windows.Forms.RadioButton rdbSaveLocal;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Button btnSaveClientControl;
        /// <summary>
        /// This box and the two below are hidden by the designer, yet their values are still loaded
        /// and saved with the other terminal options.
        /// </summary>
        private System.Windows.Forms.CheckBox chkDownPaper;
        private System.Windows.Forms.CheckBox chkShowPaper;
        private System.Windows.Forms.CheckBox chkShowResult;
        private System.Windows.Forms.CheckBox chkSelfReg;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label lblSelfRegistStatus;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label17;
        /// <summary>
        /// Read-only; the constructor fills it from the product ID.
        /// </summary>
        private System.Windows.Forms.TextBox txtProdId;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox txtMaster;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnSavePointInfo;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtSchoolName;
        private System.Windows.Forms.TextBox txtPhone;
        private System.Windows.Forms.TextBox txtAddress;
        private System.Windows.Forms.Button btnSetRole;
        /// <summary>
        /// For editions other than Full, the constructor removes the basic-information page from
        /// this control.
        /// </summary>
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.LinkLabel linkDataInitialize;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button btnSaveBakParam;
        /// <summary>
        /// Single selection, so the handlers that read SelectedItems[0] always act on one backup.
        /// </summary>
        private System.Windows.Forms.ListView lvBakList;
        private System.Windows.Forms.LinkLabel lnkBrowserLoacalBak;
        private System.Windows.Forms.LinkLabel lnkBakeup;
        private System.Windows.Forms.Button btnDwonBak;
        private System.Windows.Forms.Button btnRestore;
        /// <summary>
        /// Auto-sized label whose text is the local backup path that btnRevert_Click restores from;
        /// empty text means no file is chosen.
        /// </summary>
        private System.Windows.Forms.Label lblLocalBakFile;
        /// <summary>
        /// Its four items are in a fixed order, and that order is also the stored value format.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbAutoBakSpan;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        /// <summary>
        /// Opened from lvBakList_MouseDown; its items reuse the restore, download and delete
        /// handlers of the buttons.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mniRestore;
        private System.Windows.Forms.ToolStripMenuItem mniDownBak;
        /// <summary>
        /// Its label reads "close", so its stored flag is the inverse of its Checked state.
        /// </summary>
        private System.Windows.Forms.CheckBox chkUpdatePwd;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ToolStripButton btnUpgrade;
        private System.Windows.Forms.Button btnSetImage;
        /// <summary>
        /// A notice box shown during a manual backup and closed in that handler's finally block.
        /// </summary>
        private Lorririx.API.UI.ucMsg ucMsg1;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem miDelete;
        /// <summary>
        /// Shares miDelete_Click with the delete item in the context menu.
        /// </summary>
        private Button btnDelBakFile;
        #endregion
        #region 域
        /// <summary>
        /// Carries Id and OldSchoolId from the loaded row into btnSavePointInfo_Click, so the save
        /// is sent with the keys of the stored row along with the edited text.
        /// </summary>
        private SchoolEntity school = null;
        FtpClient client = null;
        
        /// <summary>
        /// Designer container; the backup context menu is created in it, and Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion 

        #region 构造函数
        /// <summary>
        /// Builds the form for the given edition. Only the Full edition loads site, user and
        /// parameter data; any other edition drops the basic-information tab, which holds the site
        /// details, user list and terminal controls.
        /// </summary>
        public FmSystemManage(VersoinType version)
        {
            // Must run first, since every following line reads or changes controls that it
            // creates.
            InitializeComponent();
            txtCenterServer.Control.MinimumSize = txtCenterServer.Size;   //Mono 排布工具栏时不按 AutoSize=false 的 Size 给文本框宽度
            // A product ID of "#" hides the registration button and leaves the site code box
            // empty. Any other value is shown, read-only, as the site code.
            if (SysEnv.ProdID == "#")
            {               
                tBtnRegitry.Visible = false;               
            }
            else
            {
                // The box is read-only, so this is for display; the save reads SysEnv.ProdID
                // directly.
                txtProdId.Text = SysEnv.ProdID;
            }
            if (version == VersoinType.Full)
            {
                // The school entity is created only here. The save button that uses it sits on the
                // tab removed for other editions, so it cannot be reached without this load.
                InitializeLoad();
            }
            else
            {
                // The page is removed rather than hidden, so its controls still exist but cannot
                // be reached from the tab strip.
                tabControl1.TabPages.Remove(tabPage1);
            }
        }
        #endregion

        #region 事件处理

        /// <summary>
        /// Fills the form from one data set holding the tables Schl_Baseinfo, Sys_User and
        /// Sys_Param, then lists the server backups and restores the last central server address.
        /// Any exception is swallowed, so a failed load leaves the controls partly filled.
        /// </summary>
        private void InitializeLoad()
        {
            try
            {
                // Created before any read, so even when the data set has no site row, the save
                // handler gets a non-null entity with empty fields.
                school = new SchoolEntity();
                // The three tables are read by name. If one is absent, its indexer gives null, the
                // next access throws, and the catch below ends the load at that point.
                DataSet ds = SchoolLogic.InitializeLoad();
                // Only the first site row is used. With no row, the entity keeps its defaults and
                // the text boxes stay empty.
                if (ds.Tables["Schl_Baseinfo"].Rows.Count > 0)
                {
                    school.ID = ds.Tables["Schl_Baseinfo"].Rows[0]["Id"].ToString();
                    // OldSchoolId keeps the ID as loaded, so a later save can still find the
                    // stored row after SchoolId has been changed.
                    school.OldSchoolId = school.SchoolId = ds.Tables["Schl_Baseinfo"].Rows[0]["SchoolID"].ToString();
                    // Each of these lines sets the entity field and the text box to the same value
                    // in one statement.
                    school.SchoolName = txtSchoolName.Text = ds.Tables["Schl_Baseinfo"].Rows[0]["SchoolName"].ToString();
                    school.Executer = txtMaster.Text = ds.Tables["Schl_Baseinfo"].Rows[0]["Executer"].ToString();
                    school.Address = txtAddress.Text = ds.Tables["Schl_Baseinfo"].Rows[0]["Address"].ToString();
                    school.Phone = txtPhone.Text = ds.Tables["Schl_Baseinfo"].Rows[0]["Telephone"].ToString();
                }
                // Clearing first keeps a reload from doubling the list.
                lvUser.Items.Clear();
                foreach (DataRow row in ds.Tables["Sys_User"].Rows)
                {
                    // Column order is user ID, name, role, group, matching lvUser's headers and
                    // the order btnEdit_Click reads back; InitializeUserInfo builds rows the same
                    // way.
                    ListViewItem LItem = new ListViewItem(new string[]{row["userId"].ToString() ,
                                                                       row["UserName"].ToString() ,
                                                                       row["RoleName"].ToString().Trim(),
                                                                       row["GroupName"].ToString().Trim()});
                    lvUser.Items.Add(LItem);
                }
                // A Tag of "1" records that the parameter already has a row in Sys_Param. The save
                // handlers pass this on as Parent: "1" for a loaded row, "" for one never loaded.
                // Keep setting the Tag wherever a row is read, or saves will mark existing rows as
                // new.
                foreach (DataRow row in ds.Tables["Sys_Param"].Rows)
                {
                    // Names are trimmed before comparing. Rows with any other name are ignored,
                    // and if a name repeats, the last row's value is the one left on the control.
                    if (row["ParaName"].ToString().Trim() == "RegistOpenFlag")
                    {
                        chkSelfReg.Checked = row["ParaValue"].ToString().Trim() == "1";
                        chkSelfReg.Tag = "1";
                    }
                    else if (row["ParaName"].ToString().Trim() == "AutoBakSpan")
                    {
                        cmbAutoBakSpan.Tag = "1";
                        // The stored value is the combo box index, so the order of the items
                        // (never, daily, weekly, monthly) is the stored format. For example, "2"
                        // selects weekly. Reordering the items changes what stored values mean.
                        cmbAutoBakSpan.SelectedIndex = Func.ConvertToInt32(row["ParaValue"].ToString().Trim());
                    }
                    else if (row["ParaName"].ToString().Trim() == "PaperSaveOption")
                    {
                        // Only the server option is set from the stored value. When it is "0", the
                        // local option stays checked from the designer default.
                        rdbSaveServer.Checked = row["ParaValue"].ToString().Trim() == "1";
                        rdbSaveServer.Tag = "1";
                    }
                    else if (row["ParaName"].ToString().Trim() == "ShowResultFlag")
                    {
                        chkShowResult.Checked = row["ParaValue"].ToString().Trim() == "1";
                        chkShowResult.Tag = "1";
                    }
                    else if (row["ParaName"].ToString().Trim() == "ShowPaperFlag")
                    {
                        chkShowPaper.Checked = row["ParaValue"].ToString().Trim() == "1";
                        chkShowPaper.Tag = "1";
                    }
                    else if (row["ParaName"].ToString().Trim() == "DownPaperFlag")
                    {
                        chkDownPaper.Checked = row["ParaValue"].ToString().Trim() == "1";
                        chkDownPaper.Tag = "1";
                    }
                    else if (row["ParaName"].ToString().Trim() == "UpdatePwdFlag")
                    {
                        // Stored inverted, as the save writes it: "0" ticks the "close" box.
                        chkUpdatePwd.Checked = row["ParaValue"].ToString().Trim() == "0";
                        chkUpdatePwd.Tag = "1";
                    }
                }
                // It runs inside this try, so a failing backup service also skips restoring the
                // centre address below.
                BindBakList();
                // This is the address stored by the last successful connection test in
                // btnConnectCenter_Click.
                txtCenterServer.Text = ConfigHelper.getCenterServerIP();
                // Same rule as txtCenterServer_TextChanged, so the connect button starts in the
                // matching state.
                btnConnectCenter.Enabled = txtCenterServer.Text != string.Empty;
            }
            catch
            {
 
            }
           
        }

        /// <summary>
        /// Reloads only the user list, after a user is added or edited. Errors are shown and
        /// leave the list empty.
        /// </summary>
        private void InitializeUserInfo()
        {
            try
            {
                lvUser.Items.Clear();
                // Reads from UserDal rather than the combined load, but expects the same Sys_User
                // table and columns.
                DataSet ds = UserDal.getUserList();
                foreach (DataRow row in ds.Tables["Sys_User"].Rows)
                {
                    ListViewItem LItem = new ListViewItem(new string[]{row["userId"].ToString() ,
                                                                       row["UserName"].ToString() ,
                                                                       row["RoleName"].ToString().Trim(),
                                                                       row["GroupName"].ToString().Trim()});
                    lvUser.Items.Add(LItem);
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// The backup service replies with entries separated by '|', each in the form "name:size",
        /// for example "a.bak:12MB|b.bak:3MB". Any entry without a ':' is skipped, including an
        /// empty entry from a trailing separator.
        /// </summary>
        private void BindBakList()
        {          
            // The request names the data_bak folder. The call is not wrapped here, so its errors
            // surface in whichever handler called this method.
            string fileList = SocketClient.CallRemoteService("GETFILELIST:data_bak");
            // An empty reply gives a single empty entry, which the length check drops, so the list
            // ends up empty.
            string[] files = fileList.Split('|');
            lvBakList.Items.Clear();
            foreach (string file in files)
            {
                // A name that itself holds ':' splits into more parts, and only the first two are
                // shown; for "x:y:3MB" the list shows "x" with size "y".
                string[] infos = file.Split(':');
                if (infos.Length > 1)
                {
                    ListViewItem item = new ListViewItem(new string[] { infos[0], infos[1]});
                    lvBakList.Items.Add(item);
                }
            }
        }

        #region 更改基本配置信息

        /// <summary>
        /// 保存配置信息
        /// </summary>
        private void btnSavePointInfo_Click(object sender, EventArgs e)
        {
            // The saved school ID always comes from the product ID, not from any text box, so the
            // site code cannot be edited here.
            school.SchoolId = SysEnv.ProdID;
            // The four text fields are copied just before the save, so the edits made since
            // loading are what gets stored.
            school.SchoolName = txtSchoolName.Text;
            school.Executer = txtMaster.Text;
            school.Address = txtAddress.Text;           
            school.Phone = txtPhone.Text;
            try
            {
                // The store answers with a bool, so a refused save and a thrown error take
                // different message paths.
                if (SchoolLogic.setSchoolInfo(school))
                {
                    // The customer name in the session is updated only after the store accepts the
                    // save.
                    SysEnv.Customer = txtSchoolName.Text;
                    MessageBox.Show("保存成功");
                }
                else
                {
                    MessageBox.Show("保存失败");
                }
            }
            catch (Exception ex)
            {
                // Shows the full exception text, stack included, not only its message.
                MessageBox.Show(ex.ToString());
            }
        }
        #endregion

        #region 数据维护

        /// <summary>
        /// Saving is allowed only while the site name has non-blank text, matching the
        /// required-field mark beside it.
        /// </summary>
        private void txtSchoolName_TextChanged(object sender, EventArgs e)
        {
            // The designer starts the save button disabled. Filling the name in InitializeLoad
            // raises this event, so a loaded non-blank name enables it.
            if (txtSchoolName.Text.Trim() != "")
            {
                btnSavePointInfo.Enabled = true;
            }
            else
            {
                btnSavePointInfo.Enabled = false;
            }

        }

        /// <summary>
        /// 数据初始化
        /// </summary>
        private void btnDataInitialize_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("您确定要清空数据库中的所有数据吗?", "信息提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    SchoolLogic.DataInitialize();

                    MessageBox.Show("初始化成功!");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// 数据恢复(还原)
        /// </summary>
        private void btnRevert_Click(object sender, EventArgs e)
        {
            // Restores from a file chosen on this machine. The second argument names the temporary
            // path used on the server side.
            if (lblLocalBakFile.Text.Trim() != "")
            {

                try
                {
                    // The confirmation is inside the try, so the finally block re-enables the form
                    // even when the user cancels.
                    if (MessageBox.Show("您确定要还原系统数据库吗？还原后，当前所有数据将被覆盖！", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                    {
                        // The form is disabled during the blocking restore and re-enabled in
                        // finally, whatever the outcome.
                        this.Enabled = false;
                        string returnflag = DbHandler.RestoreDataBase(lblLocalBakFile.Text.Trim(), @"\temp\temp.bak");
                        // Success here requires the reply to be exactly "OK". The server-list
                        // restore below accepts any reply that starts with "OK".
                        if (returnflag == "OK")
                        {
                            MessageBox.Show("还原成功!");
                            // Clearing the label and hiding the button means a second restore
                            // needs the file to be chosen again.
                            this.lblLocalBakFile.Text = "";
                            this.btnRevert.Visible = false;
                        }
                        else
                        {
                            MessageBox.Show("还原失败，服务器返回的原因是：\n" + returnflag);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "还原失败");
                }
                finally
                {
                    this.Enabled = true;
                }
            }
            else
            {
                MessageBox.Show("请先选择文件。");
            }

        }

        #endregion

        #region 参数设置

        /// <summary>
        /// Saves only the automatic backup interval, as the combo box index. Parent follows the
        /// same loaded-row marker used when the form loads.
        /// </summary>
        private void btnSaveBakParam_Click(object sender, EventArgs e)
        {
            try
            {
                List<MyListItem> items = new List<MyListItem>();
                MyListItem item = new MyListItem();
                item.Parent = cmbAutoBakSpan.Tag == null ? "" : "1";
                item.TextField = "AutoBakSpan";
                // With no item selected, SelectedIndex is -1, so "-1" is the value sent.
                item.ValueField = cmbAutoBakSpan.SelectedIndex.ToString();
                // SaveSysParam takes a list even for one parameter; the terminal options use the
                // same call with six.
                items.Add(item);
                SchoolLogic.SaveSysParam(items);

                MessageBox.Show("设置成功。");
                // Setting DialogResult closes the form when it is shown modally.
                this.DialogResult = DialogResult.OK;
            }
            catch
            {
                // The exception is caught without its message, so the cause is not shown.
                MessageBox.Show("设置失败。");
            }
        }
        #endregion

        #region 数据清理

        /// <summary>
        /// 数据清空
        /// </summary>
        private void btnDataDelete_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("您确定要清空所选中的数据吗?", "信息提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // After the first flag, the arguments follow in the order chkStudent, chkResult,
                // chkPaperMode, chkExamInfo, chkExamTime; swapping two of them clears different
                // data.
                try
                {
                    // The first flag is always false, so the site-information checkbox (hidden)
                    // never takes part in clearing.
                    SchoolLogic.EmptyData(false, chkStudent.Checked, chkResult.Checked, chkPaperMode.Checked, chkExamInfo.Checked, chkExamTime.Checked);
                    MessageBox.Show("数据已清空！");

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

        }

        /// <summary>
        /// Shared by all five visible clearing checkboxes. Clearing stays disabled until at least
        /// one is ticked.
        /// </summary>
        private void chkStudent_CheckedChanged(object sender, EventArgs e)
        {
            // For example, ticking only chkResult enables the button, and unticking it again
            // disables it.
            btnDataDelete.Enabled = ((chkStudent.Checked || chkExamInfo.Checked || chkPaperMode.Checked || chkResult.Checked || chkExamTime.Checked));
        }

        #endregion


        /// <summary>
        /// The dialog's result is ignored; nothing on this form changes after it closes.
        /// </summary>
        private void btnSetPwd_Click(object sender, EventArgs e)
        {
            DlgSetSitePwd frm = new DlgSetSitePwd();
            frm.ShowDialog();
        }

        /// <summary>
        /// Reachable only when the product ID is not "#", because the constructor hides this button
        /// otherwise.
        /// </summary>
        private void tBtnRegitry_Click(object sender, EventArgs e)
        {
            DlgRegistry frm = new DlgRegistry();
            frm.ShowDialog();
        }

        /// <summary>
        /// The designer hides this toolbar button.
        /// </summary>
        private void tBtnSetConn_Click(object sender, EventArgs e)
        {
            Lorririx.API.Common.DlgSetConn frm = new Lorririx.API.Common.DlgSetConn();
            frm.ShowDialog();
        }

        //加载考试列表
        private void LoadCenterExamList()
        {
            // A failure in the read lands in the catch below before DataSource is set, so the grid
            // keeps whatever it showed before.
            try
            {
                // Exams are read from the central server on port 1103, the same port used by the
                // connection test.
                DataTable dt = ResultLogic.ReadExamInfo(txtCenterServer.Text, 1103).Tables[0];
                // Set before DataSource, so only the six designer columns appear and no extra
                // columns are generated from the table.
                this.dgvCenterExamList.AutoGenerateColumns = false;
                this.dgvCenterExamList.DataSource = dt;
                // An empty list is not an error. The label explains that the centre has published
                // no exams.
                if(dt.Rows.Count<=0)
                     this.lblMsg.Text = "(所连接的考试中心当前未发布任何考试)";               
                else
                    this.lblMsg.Text = "";
            }
            catch (Exception ex)
            {
                MessageBox.Show("考试信息加载失败。意外原因是：" + ex.Message);
            }
        }
        

        private void tBtnSetServerIp_Click(object sender, EventArgs e)
        {
            // Because && short-circuits, UserDal.getUser() runs only when the server dialog
            // returns OK.
            DlgSetServer dlg = new DlgSetServer();
            // A login is required only when the server dialog is confirmed and the user check
            // passes. Cancelling that login exits the whole application.
            if (dlg.ShowDialog() == DialogResult.OK&&UserDal.getUser())
            {
                DlgLogin login = new DlgLogin();
                if (login.ShowDialog() != DialogResult.OK)
                {
                    Application.Exit();
                }
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The list is rebuilt only when the dialog returns OK; a cancelled add leaves it as it
            // is.
            DlgAddUser frm = new DlgAddUser();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                this.InitializeUserInfo();
            }
        }

        private void btnDel_Click(object sender, EventArgs e)
        {
            // With nothing selected, the handler does nothing and asks nothing.
            if (lvUser.SelectedItems.Count > 0)
            {
                if (MessageBox.Show("您确定要删除该用户吗？", "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                    // Two accounts are never deleted: the one whose ID equals the product ID (the
                    // super user) and the one currently signed in. Each of the others is removed
                    // from the list only when the store reports that it was deleted.
                    foreach (ListViewItem lItem in lvUser.SelectedItems)
                    {
                        if (lItem.SubItems[0].Text == SysEnv.ProdID)
                        {
                            MessageBox.Show("超级用户不允许删除！", "提示");
                        }
                        else if (lItem.SubItems[0].Text == SysEnv.UserId)
                        {
                            MessageBox.Show("您不能删除自己！", "提示");
                        }
                        else
                        {
                            // If the store refuses a delete, the row stays in place and no message
                            // is shown.
                            if (UserDal.DelUser(lItem.SubItems[0].Text))
                            {
                                lItem.Remove();
                            }
                        }
                    }
                }
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (lvUser.SelectedItems.Count > 0)
            {
                // Only the first selected user is edited. The four subitems are, in order, user
                // ID, name, role and group, and the dialog takes them in that order.
                DlgAddUser frm = new DlgAddUser(lvUser.SelectedItems[0].SubItems[0].Text,
                                                    lvUser.SelectedItems[0].SubItems[1].Text,
                                                    lvUser.SelectedItems[0].SubItems[2].Text,
                                                    lvUser.SelectedItems[0].SubItems[3].Text);
                // Uses the same reload rule as btnAdd_Click: the list is rebuilt only on OK.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    this.InitializeUserInfo();
                }
            }
        }

        private void btnSaveClientControl_Click(object sender, EventArgs e)
        {
            // Terminal controls are saved only on a registered install that has a non-empty
            // registration code.
            if(SysEnv.IsReg && SysEnv.RegCode != string.Empty)
            {
                List<MyListItem> items = new List<MyListItem>();               
                // One item is sent per parameter name. Each item's Parent is "1" only when its
                // control was tagged at load time.
                string[] paraNames = new string[] { "RegistOpenFlag", "ShowResultFlag", "ShowPaperFlag", "DownPaperFlag", "PaperSaveOption", "UpdatePwdFlag" };
                // Items are sent in the order of this array, one per name, each paired with its
                // control in the branches below.
                foreach (string para in paraNames)
                {
                    MyListItem item = new MyListItem();
                    item.TextField = para;
                    if (para == "RegistOpenFlag")
                    {
                        item.ValueField = chkSelfReg.Checked ? "1" : "0";
                        item.Parent = chkSelfReg.Tag == null ? "" : "1";
                    }
                    else if (para == "ShowResultFlag")
                    {
                        item.ValueField = chkShowResult.Checked ? "1" : "0";
                        item.Parent = chkShowResult.Tag == null ? "" : "1";
                    }
                    else if (para == "ShowPaperFlag")
                    {
                        item.ValueField = chkShowPaper.Checked ? "1" : "0";
                        item.Parent = chkShowPaper.Tag == null ? "" : "1";
                    }
                    else if (para == "DownPaperFlag")
                    {
                        item.ValueField = chkDownPaper.Checked ? "1" : "0";
                        item.Parent = chkDownPaper.Tag == null ? "" : "1";
                    }
                    else if (para == "PaperSaveOption")
                    {
                        // Only rdbSaveServer is read, so "0" stands for the local option.
                        item.ValueField = rdbSaveServer.Checked ? "1" : "0";
                        item.Parent = rdbSaveServer.Tag == null ? "" : "1";
                    }
                    else if (para == "UpdatePwdFlag")
                    {
                        // The flag is inverted because the checkbox reads "close": ticked saves
                        // "0" and unticked saves "1".
                        item.ValueField = chkUpdatePwd.Checked ? "0" : "1";
                        item.Parent = chkUpdatePwd.Tag == null ? "" : "1";
                    }
                    items.Add(item);
                }

                // All six parameters go in one call, whether or not each of them changed.
                SchoolLogic.SaveSysParam(items);
                // Every parameter now has its row, so a second save updates them.
                chkSelfReg.Tag = chkShowResult.Tag = chkShowPaper.Tag = chkDownPaper.Tag = rdbSaveServer.Tag = chkUpdatePwd.Tag = "1";
                MessageBox.Show("保存成功。");
            }
            else
            {
                // Nothing is sent on this path, so the Tags and the stored values stay as they
                // were.
                MessageBox.Show("抱歉,该功能需要注册才能使用。");
            }
        }

        /// <summary>
        /// Downloading papers depends on viewing them. Turning viewing off also clears and locks
        /// the download option.
        /// </summary>
        private void chkShowPaper_CheckedChanged(object sender, EventArgs e)
        {
            // The download box is unticked at once, so a save made after turning viewing off sends
            // DownPaperFlag as "0".
            if (!chkShowPaper.Checked)
            {
                chkDownPaper.Checked = false;
                chkDownPaper.Enabled = false;
            }
            else
            {
                // Re-enabling does not restore an earlier tick; the user must tick the box again.
                chkDownPaper.Enabled = true;
            }
        }

        private void btnConnectCenter_Click(object sender, EventArgs e)
        {
            // The address is saved only after the connection test succeeds, so a wrong address is
            // never stored. While connected, the address box is read-only, so uploads go to the
            // tested server.
            if (SocketClient.TestConnect(txtCenterServer.Text.Trim(),1103))
            {
                // The exam list loads before the toolbar switches. A failed load only shows a
                // message, so the form still enters the connected state.
                LoadCenterExamList();
                btnConnectCenter.Visible = false;
                btnDisConnect.Visible = true;
                btnUpSchlInfo.Enabled = btnUpStdntInfo.Enabled = true;
                txtCenterServer.ReadOnly = true;
                // Stored through ConfigHelper; InitializeLoad reads it back the next time the form
                // opens.
                ConfigHelper.setCenterServerIP(txtCenterServer.Text.Trim());
            }
            else
            {
                MessageBox.Show("连接失败，也许是指定的服务并不存在！");
            }
        }

        private void txtCenterServer_TextChanged(object sender, EventArgs e)
        {
            // Blank or all-space text disables connect.
            btnConnectCenter.Enabled = txtCenterServer.Text.Trim() != string.Empty;
        }

        //Mono 不按 UseColumnTextForLinkValue 显示链接列的文字，单元格无内容便点不到
        private void dgvCenterExamList_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only link columns are changed, and each cell takes its column's Text; the text and
            // date columns keep their bound values.
            if (dgvCenterExamList.Columns[e.ColumnIndex] is DataGridViewLinkColumn)
                e.Value = ((DataGridViewLinkColumn)dgvCenterExamList.Columns[e.ColumnIndex]).Text;
        }

        private void dgvCenterExamList_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // One variable first holds the audit reply and then the reply to the download or
            // upload.
            string returnflag="";
            // Before any download or upload, the centre is asked whether this site passed review.
            // "1" means approved, "0" means not yet approved, and any other reply is treated as
            // the site information never having been uploaded.
            returnflag = SocketClient.CallRemoteService("GETAUDIT:" + txtCenterServer.Text.Trim() + ":" + SysEnv.ProdID);
            // Only an exact "1" passes; any other text, including an empty reply, goes to the last
            // branch.
            if (returnflag == "1")
            {
                // e.RowIndex picks the clicked row, and the exam ID is read from that row's hidden
                // first cell.
                DataGridViewRow selectedRow = dgvCenterExamList.Rows[e.RowIndex];
                if (dgvCenterExamList.Columns[e.ColumnIndex] == ColDown)
                {
                    // Cells[0] is the hidden exam ID column. Clicks on other columns leave
                    // returnflag as "1", so they report failure with that text.
                    returnflag = ExamLogic.DownLoadExam(txtCenterServer.Text.Trim(), selectedRow.Cells[0].Value.ToString());                    
                }
                else if (dgvCenterExamList.Columns[e.ColumnIndex] == ColUpload)
                {
                    returnflag = ResultLogic.UploadResult(txtCenterServer.Text.Trim(), selectedRow.Cells[0].Value.ToString());
                }
                // Download and upload must reply exactly "OK"; any other reply text is appended to
                // the failure message.
                if (returnflag == "OK")
                {
                    // The success message names the action by the clicked column's header text.
                    MessageBox.Show(dgvCenterExamList.Columns[e.ColumnIndex].HeaderText + "操作成功！", "提示");
                }
                else
                {
                    MessageBox.Show("操作失败！" + returnflag, "提示");
                }
            }
            else if(returnflag=="0")
            {
                MessageBox.Show("您的考点信息尚未通过审核！", "提示");
            }
            else
            {
                MessageBox.Show("您的考点信息尚未上传，请点击【上传考点信息】按钮，并耐心等待考试中心的审核！", "提示");
            }
        }

        private void btnUpSchlInfo_Click(object sender, EventArgs e)
        {
            // An empty product ID stops both uploads before any request is sent.
            if (SysEnv.ProdID != string.Empty)
            {
                // Site data and candidate data are uploaded as two separate calls. Success is
                // reported only if both reply "OK", and the first upload is not undone when the
                // second fails.
                string schlInfo = SocketClient.CallRemoteService("UPLOAD:" + txtCenterServer.Text.Trim() + ":Schl_BaseInfo");
                // This request runs even when the first upload failed, because both replies are
                // checked only afterwards.
                string stdntInfo = SocketClient.CallRemoteService("UPLOAD:" + txtCenterServer.Text.Trim() + ":Stdnt_BaseInfo");
                if (schlInfo == "OK" && stdntInfo == "OK")
                    MessageBox.Show("考点信息上传成功，待考试中心审核通过后即可进行其他操作！", "提示");
                else
                    MessageBox.Show("考点信息上传失败！", "提示");
            }
            else
            {
                MessageBox.Show("您当前版本尚未取得许可证，无法上传考点信息！", "提示");
            }
        }

        private void btnUpStdntInfo_Click(object sender, EventArgs e)
        {
            if (SysEnv.ProdID != string.Empty)
            {
                // Sends only the candidate table, which is the second of the two requests made by
                // btnUpSchlInfo_Click.
                string stdntInfo = SocketClient.CallRemoteService("UPLOAD:" + txtCenterServer.Text.Trim() + ":Stdnt_BaseInfo");
                if (stdntInfo == "OK")
                    MessageBox.Show("考生信息上传成功！", "提示");
                else
                    MessageBox.Show("考生信息上传失败！", "提示");
            }
            else
            {
                MessageBox.Show("您当前版本尚未取得许可证，无法上传考生信息！", "提示");
            }
        }

        /// <summary>
        /// Returns the toolbar to its unconnected state. The saved address is kept.
        /// </summary>
        private void btnDisConnect_Click(object sender, EventArgs e)
        {
            // Reverses, step by step, the changes btnConnectCenter_Click made.
            btnConnectCenter.Visible = true;
            btnDisConnect.Visible = false;
            btnUpSchlInfo.Enabled = btnUpStdntInfo.Enabled = false;
            txtCenterServer.ReadOnly = false;
            // Clearing the data source empties the grid, so no exam can be clicked while
            // disconnected.
            dgvCenterExamList.DataSource = null;
        }

        private void lnkBakeup_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Disabling the form blocks other clicks during the call; the finally block undoes
                // it whatever the result.
                this.Enabled = false;
                // DoEvents lets the notice paint before the backup call blocks the UI thread.
                this.ucMsg1.ShowMsg("正在执行备份，如果数据库较大，这可能需要比较长的时间，请耐心等待...", 999, 1);
                Application.DoEvents();
                // Only an exact "OK" reply counts as success and refreshes the list.
                string returnflag = DbHandler.BackupSysDataBase();
                if (returnflag=="OK")
                {
                    // The list is reloaded only after a successful backup, so the new file appears
                    // in it.
                    this.BindBakList();
                    MessageBox.Show("备份成功!");
                }
                else
                {
                    MessageBox.Show("抱歉，备份失败!");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "备份失败");
            }
            finally
            {
                this.ucMsg1.CloseMsg();
                this.Enabled = true;
            }
        }

        private void lnkBrowserLoacalBak_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            openFileDialog1.Filter = "";   //封面图片设置的过滤会留在共用的对话框中
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // The full path, not just the file name, is shown and later sent as the restore
                // source.
                lblLocalBakFile.Text = openFileDialog1.FileName;
                // The run-restore button is moved to just right of the auto-sized file label, so
                // it follows the length of the chosen path.
                this.btnRevert.Left = this.lblLocalBakFile.Left + this.lblLocalBakFile.Size.Width;
                this.btnRevert.Visible = true;

            }
        }

        private void lvBakList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Download, restore and delete act on the selected backup, so all three are enabled
            // only while a backup is selected.
            btnDelBakFile.Enabled= btnRestore.Enabled = btnDwonBak.Enabled = lvBakList.SelectedItems.Count>0;
        }

        //下载备份
        private void btnDwonBak_Click(object sender, EventArgs e)
        {
            // The button and the context menu item share this handler. Both read the first
            // selected backup, and the list allows only one selection.
            string fileName =lvBakList.SelectedItems[0].Text;
            // Presets the target name; the user can still change the folder and the name.
            saveFileDialog1.FileName = fileName;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    this.Enabled = false;
                    // Backups are fetched from the server's data_bak folder under their listed name.
                    // A backup no longer on the server is reported as a failure.
                    if (SocketClient.CallDownFileService(@"\data_bak\" + fileName, saveFileDialog1.FileName))
                        MessageBox.Show("下载完成!");
                    else
                        MessageBox.Show("抱歉，下载失败!");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "下载失败");
                }
                finally
                {
                    this.Enabled = true;
                }
            }
        }

        //恢复备份
        private void btnRestore_Click(object sender, EventArgs e)
        {
            try
            {
                // The prompt is inside the try, so cancelling also passes through finally.
                if (MessageBox.Show("您确定要还原系统数据库吗？还原后，当前所有数据将被覆盖！", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                {
                    this.Enabled = false;
                    // Read after the prompt, so the backup restored is the one selected when OK is
                    // pressed.
                    string fileName = lvBakList.SelectedItems[0].Text;
                    // Restores from a backup already on the server, by its path under data_bak.
                    string returnflag = DbHandler.RestoreDataBase(@"\data_bak\" + fileName);
                    // For example, a reply of "OK" followed by more text still counts as success
                    // here.
                    if (returnflag.StartsWith("OK"))
                    {
                        MessageBox.Show("还原成功!");
                    }
                    else
                    {
                        MessageBox.Show("还原失败，服务器返回的原因是：\n" + returnflag);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "还原失败");
            }
            finally
            {
                this.Enabled = true;
            }
        }

        private void lvBakList_MouseDown(object sender, MouseEventArgs e)
        {
            // Left clicks are ignored here and keep the list's normal selection behaviour.
            if (e.Button == MouseButtons.Right)
            {
                // The menu opens only when the right click lands on a list row, at the cursor.
                ListViewHitTestInfo info = this.lvBakList.HitTest(new Point(e.X, e.Y));
                // A right click on empty space below the rows shows no menu.
                if (info.Item != null)
                {
                    contextMenuStrip1.Show(lvBakList, e.Location);
                }
            }
        }
        #endregion

        private void btnUpgrade_Click(object sender, EventArgs e)
        {
            try
            {
                // Runs without a confirmation prompt; only the outcome is reported.
                SchoolLogic.DatabaseUpgrade();
                MessageBox.Show("数据升级完成!");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "数据升级失败");
            }
        }

        private void linkDataInitialize_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // The whole database is wiped only after two separate confirmations.
                if (MessageBox.Show("您确定要初始化系统数据库吗？所有数据都将丢失！", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                {
                    if (MessageBox.Show("所有数据都将丢失！请您再次确认", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.OK)
                    {
                        // The form is disabled only after both answers are OK; the finally block
                        // re-enables it in every case, cancel included.
                        this.Enabled = false; 
                        SchoolLogic.DataInitialize();
                        MessageBox.Show("初始化成功!");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "初始化失败！");
            }
            finally
            {
                this.Enabled = true;
            }
        }

        
        //设置封面图片
        private void btnSetImage_Click(object sender, EventArgs e)
        {
            // Three filter pairs, so the dialog offers JPG, PNG and BMP as separate choices.
            openFileDialog1.Filter = "JPG|*.jpg|PNG|*.png|BMP|*.bmp";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // The images folder is emptied before the copy, so the chosen file stays as
                    // the only cover image. If the folder did not exist, it is created. The file is
                    // read first, so one chosen from the folder itself survives the emptying.
                    byte[] image = File.ReadAllBytes(openFileDialog1.FileName);
                    // The folder sits beside the program's executable.
                    string path = Application.StartupPath + "\\images";
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    else
                        FileSystemHelper.EmptyFolder(path);
                    // SafeFileName is the name without folders, so the copy keeps the chosen
                    // file's own name.
                    File.WriteAllBytes(path + "\\" + openFileDialog1.SafeFileName, image);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// The button and the context menu item share this handler. The list is rebuilt from the
        /// server afterwards, whatever the reply to the delete.
        /// </summary>
        private void miDelete_Click(object sender, EventArgs e)
        {
            // Read before the prompt, so a selection must exist; the delete button is enabled only
            // while one does.
            string fileName = lvBakList.SelectedItems[0].Text;
            if (MessageBox.Show("确定要删除该文件吗？", "请确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.Enabled = false;
                // The reply is not checked; the rebuilt list shows whether the file was removed.
                SocketClient.CallRemoteService("DELFILE:data_bak\\"+fileName);
                this.BindBakList();
                // The form is re-enabled only after the list has been rebuilt from the server.
                this.Enabled = true;
            }
        }

        /// <summary>
        /// Releases the components container, which holds the backup context menu, then lets the
        /// base form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// Builds the layout and wires the events. Several handlers are attached to more than one
        /// control here: chkStudent_CheckedChanged to five clearing boxes, miDelete_Click to a
        /// button and a menu item, and btnRestore_Click and btnDwonBak_Click to context-menu items,
        /// so a change to one handler affects each of these controls. The tabs are added in the
        /// order basic information, data maintenance, centre connection.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FmSystemManage));
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.btnUpgrade = new System.Windows.Forms.ToolStripButton();
            this.tBtnSetPwd = new System.Windows.Forms.ToolStripButton();
            this.tBtnSetServerIp = new System.Windows.Forms.ToolStripButton();
            this.tBtnRegitry = new System.Windows.Forms.ToolStripButton();
            this.tBtnSetConn = new System.Windows.Forms.ToolStripButton();
            this.label18 = new System.Windows.Forms.Label();
            this.txtSqlPwd = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txtSqlUserId = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.rdbSqlModeServer = new System.Windows.Forms.RadioButton();
            this.rdbSqlModeWindows = new System.Windows.Forms.RadioButton();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.btnBroswer = new System.Windows.Forms.Button();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.lblMsg = new System.Windows.Forms.Label();
            this.tabControl2 = new System.Windows.Forms.TabControl();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.dgvCenterExamList = new System.Windows.Forms.DataGridView();
            this.ColExamId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColExamName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColEndDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColDown = new System.Windows.Forms.DataGridViewLinkColumn();
            this.ColUpload = new System.Windows.Forms.DataGridViewLinkColumn();
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.txtCenterServer = new System.Windows.Forms.ToolStripTextBox();
            this.btnConnectCenter = new System.Windows.Forms.ToolStripButton();
            this.btnDisConnect = new System.Windows.Forms.ToolStripButton();
            this.btnUpSchlInfo = new System.Windows.Forms.ToolStripButton();
            this.btnUpStdntInfo = new System.Windows.Forms.ToolStripButton();
            this.miniToolStrip = new System.Windows.Forms.ToolStrip();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.btnDelBakFile = new System.Windows.Forms.Button();
            this.ucMsg1 = new Lorririx.API.UI.ucMsg();
            this.cmbAutoBakSpan = new System.Windows.Forms.ComboBox();
            this.lblLocalBakFile = new System.Windows.Forms.Label();
            this.btnDwonBak = new System.Windows.Forms.Button();
            this.btnRestore = new System.Windows.Forms.Button();
            this.lnkBakeup = new System.Windows.Forms.LinkLabel();
            this.lnkBrowserLoacalBak = new System.Windows.Forms.LinkLabel();
            this.lvBakList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.label9 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnSaveBakParam = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.btnRevert = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.linkDataInitialize = new System.Windows.Forms.LinkLabel();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.chkPoint = new System.Windows.Forms.CheckBox();
            this.chkExamTime = new System.Windows.Forms.CheckBox();
            this.chkResult = new System.Windows.Forms.CheckBox();
            this.chkStudent = new System.Windows.Forms.CheckBox();
            this.chkExamInfo = new System.Windows.Forms.CheckBox();
            this.btnDataDelete = new System.Windows.Forms.Button();
            this.chkPaperMode = new System.Windows.Forms.CheckBox();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnSetRole = new System.Windows.Forms.Button();
            this.lvUser = new System.Windows.Forms.ListView();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.btnDel = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.chkUpdatePwd = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.rdbSaveServer = new System.Windows.Forms.RadioButton();
            this.rdbSaveLocal = new System.Windows.Forms.RadioButton();
            this.label15 = new System.Windows.Forms.Label();
            this.btnSaveClientControl = new System.Windows.Forms.Button();
            this.chkDownPaper = new System.Windows.Forms.CheckBox();
            this.chkShowPaper = new System.Windows.Forms.CheckBox();
            this.chkShowResult = new System.Windows.Forms.CheckBox();
            this.chkSelfReg = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.lblSelfRegistStatus = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnSetImage = new System.Windows.Forms.Button();
            this.label17 = new System.Windows.Forms.Label();
            this.txtProdId = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.txtMaster = new System.Windows.Forms.TextBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btnSavePointInfo = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtSchoolName = new System.Windows.Forms.TextBox();
            this.txtPhone = new System.Windows.Forms.TextBox();
            this.txtAddress = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mniRestore = new System.Windows.Forms.ToolStripMenuItem();
            this.mniDownBak = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabControl2.SuspendLayout();
            this.tabPage6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCenterExamList)).BeginInit();
            this.toolStrip3.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.panel2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnUpgrade,
            this.tBtnSetPwd,
            this.tBtnSetServerIp,
            this.tBtnRegitry,
            this.tBtnSetConn});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.ShowItemToolTips = true;
            this.menuStrip1.Size = new System.Drawing.Size(842, 52);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // btnUpgrade
            // 
            this.btnUpgrade.Image = ((System.Drawing.Image)(resources.GetObject("btnUpgrade.Image")));
            this.btnUpgrade.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUpgrade.Name = "btnUpgrade";
            this.btnUpgrade.Size = new System.Drawing.Size(60, 45);
            this.btnUpgrade.Text = "数据升级";
            this.btnUpgrade.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnUpgrade.ToolTipText = "设置登录密码";
            this.btnUpgrade.Click += new System.EventHandler(this.btnUpgrade_Click);
            // 
            // tBtnSetPwd
            // 
            this.tBtnSetPwd.Image = ((System.Drawing.Image)(resources.GetObject("tBtnSetPwd.Image")));
            this.tBtnSetPwd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnSetPwd.Name = "tBtnSetPwd";
            this.tBtnSetPwd.Size = new System.Drawing.Size(60, 45);
            this.tBtnSetPwd.Text = "设置密码";
            this.tBtnSetPwd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnSetPwd.ToolTipText = "设置登录密码";
            this.tBtnSetPwd.Click += new System.EventHandler(this.btnSetPwd_Click);
            // 
            // tBtnSetServerIp
            // 
            this.tBtnSetServerIp.Image = ((System.Drawing.Image)(resources.GetObject("tBtnSetServerIp.Image")));
            this.tBtnSetServerIp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnSetServerIp.Name = "tBtnSetServerIp";
            this.tBtnSetServerIp.Size = new System.Drawing.Size(72, 45);
            this.tBtnSetServerIp.Text = "设置服务器";
            this.tBtnSetServerIp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnSetServerIp.Click += new System.EventHandler(this.tBtnSetServerIp_Click);
            // 
            // tBtnRegitry
            // 
            this.tBtnRegitry.Image = ((System.Drawing.Image)(resources.GetObject("tBtnRegitry.Image")));
            this.tBtnRegitry.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnRegitry.Name = "tBtnRegitry";
            this.tBtnRegitry.Size = new System.Drawing.Size(60, 45);
            this.tBtnRegitry.Text = "产品注册";
            this.tBtnRegitry.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnRegitry.Click += new System.EventHandler(this.tBtnRegitry_Click);
            // 
            // tBtnSetConn
            // 
            this.tBtnSetConn.Image = ((System.Drawing.Image)(resources.GetObject("tBtnSetConn.Image")));
            this.tBtnSetConn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnSetConn.Name = "tBtnSetConn";
            this.tBtnSetConn.Size = new System.Drawing.Size(72, 45);
            this.tBtnSetConn.Text = "设置数据源";
            this.tBtnSetConn.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnSetConn.Visible = false;
            this.tBtnSetConn.Click += new System.EventHandler(this.tBtnSetConn_Click);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(11, 153);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(53, 12);
            this.label18.TabIndex = 8;
            this.label18.Text = "数据库：";
            // 
            // txtSqlPwd
            // 
            this.txtSqlPwd.Location = new System.Drawing.Point(0, 0);
            this.txtSqlPwd.Name = "txtSqlPwd";
            this.txtSqlPwd.Size = new System.Drawing.Size(100, 21);
            this.txtSqlPwd.TabIndex = 0;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(21, 125);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(41, 12);
            this.label19.TabIndex = 6;
            this.label19.Text = "密码：";
            // 
            // txtSqlUserId
            // 
            this.txtSqlUserId.Location = new System.Drawing.Point(0, 0);
            this.txtSqlUserId.Name = "txtSqlUserId";
            this.txtSqlUserId.Size = new System.Drawing.Size(100, 21);
            this.txtSqlUserId.TabIndex = 0;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(10, 98);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(53, 12);
            this.label20.TabIndex = 4;
            this.label20.Text = "用户名：";
            // 
            // rdbSqlModeServer
            // 
            this.rdbSqlModeServer.AutoSize = true;
            this.rdbSqlModeServer.Checked = true;
            this.rdbSqlModeServer.Location = new System.Drawing.Point(30, 70);
            this.rdbSqlModeServer.Name = "rdbSqlModeServer";
            this.rdbSqlModeServer.Size = new System.Drawing.Size(173, 16);
            this.rdbSqlModeServer.TabIndex = 3;
            this.rdbSqlModeServer.TabStop = true;
            this.rdbSqlModeServer.Text = "使用Sql Server身份验证(&Q)";
            this.rdbSqlModeServer.UseVisualStyleBackColor = true;
            // 
            // rdbSqlModeWindows
            // 
            this.rdbSqlModeWindows.AutoSize = true;
            this.rdbSqlModeWindows.Location = new System.Drawing.Point(30, 48);
            this.rdbSqlModeWindows.Name = "rdbSqlModeWindows";
            this.rdbSqlModeWindows.Size = new System.Drawing.Size(155, 16);
            this.rdbSqlModeWindows.TabIndex = 2;
            this.rdbSqlModeWindows.Text = "使用Windows身份验证(&W)";
            this.rdbSqlModeWindows.UseVisualStyleBackColor = true;
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(0, 0);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(100, 21);
            this.txtServer.TabIndex = 0;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(10, 13);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(53, 12);
            this.label21.TabIndex = 0;
            this.label21.Text = "服务器：";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(11, 33);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(65, 12);
            this.label22.TabIndex = 2;
            this.label22.Text = "文件路径：";
            // 
            // btnBroswer
            // 
            this.btnBroswer.Location = new System.Drawing.Point(358, 24);
            this.btnBroswer.Name = "btnBroswer";
            this.btnBroswer.Size = new System.Drawing.Size(75, 23);
            this.btnBroswer.TabIndex = 1;
            this.btnBroswer.Text = "浏览";
            this.btnBroswer.UseVisualStyleBackColor = true;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.lblMsg);
            this.tabPage4.Controls.Add(this.tabControl2);
            this.tabPage4.Controls.Add(this.toolStrip3);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(834, 457);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "连接考试中心";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // lblMsg
            // 
            this.lblMsg.AutoSize = true;
            this.lblMsg.Location = new System.Drawing.Point(170, 28);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(0, 12);
            this.lblMsg.TabIndex = 11;
            // 
            // tabControl2
            // 
            this.tabControl2.Controls.Add(this.tabPage6);
            this.tabControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl2.Location = new System.Drawing.Point(0, 25);
            this.tabControl2.Multiline = true;
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new System.Drawing.Size(834, 432);
            this.tabControl2.TabIndex = 10;
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.dgvCenterExamList);
            this.tabPage6.Location = new System.Drawing.Point(4, 22);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage6.Size = new System.Drawing.Size(826, 406);
            this.tabPage6.TabIndex = 0;
            this.tabPage6.Text = "考试中心发布的考试列表";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // dgvCenterExamList
            // 
            this.dgvCenterExamList.AllowUserToAddRows = false;
            this.dgvCenterExamList.AllowUserToDeleteRows = false;
            this.dgvCenterExamList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvCenterExamList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColExamId,
            this.ColExamName,
            this.ColDate,
            this.ColEndDate,
            this.ColDown,
            this.ColUpload});
            this.dgvCenterExamList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCenterExamList.Location = new System.Drawing.Point(3, 3);
            this.dgvCenterExamList.Name = "dgvCenterExamList";
            this.dgvCenterExamList.ReadOnly = true;
            this.dgvCenterExamList.RowTemplate.Height = 23;
            this.dgvCenterExamList.Size = new System.Drawing.Size(820, 400);
            this.dgvCenterExamList.TabIndex = 0;
            this.dgvCenterExamList.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCenterExamList_CellContentClick);
            this.dgvCenterExamList.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvCenterExamList_CellFormatting);
            // 
            // ColExamId
            // 
            this.ColExamId.DataPropertyName = "ExamId";
            this.ColExamId.HeaderText = "考试ID";
            this.ColExamId.Name = "ColExamId";
            this.ColExamId.ReadOnly = true;
            this.ColExamId.Visible = false;
            // 
            // ColExamName
            // 
            this.ColExamName.DataPropertyName = "ExamName";
            this.ColExamName.HeaderText = "考试名称";
            this.ColExamName.Name = "ColExamName";
            this.ColExamName.ReadOnly = true;
            this.ColExamName.Width = 240;
            // 
            // ColDate
            // 
            this.ColDate.DataPropertyName = "StartDate";
            this.ColDate.HeaderText = "开考日期";
            this.ColDate.Name = "ColDate";
            this.ColDate.ReadOnly = true;
            this.ColDate.Width = 140;
            // 
            // ColEndDate
            // 
            this.ColEndDate.DataPropertyName = "EndDate";
            this.ColEndDate.HeaderText = "闭考日期";
            this.ColEndDate.Name = "ColEndDate";
            this.ColEndDate.ReadOnly = true;
            this.ColEndDate.Width = 140;
            // 
            // ColDown
            // 
            this.ColDown.HeaderText = "下载考试";
            this.ColDown.Name = "ColDown";
            this.ColDown.ReadOnly = true;
            this.ColDown.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColDown.Text = "点击下载";
            this.ColDown.UseColumnTextForLinkValue = true;
            // 
            // ColUpload
            // 
            this.ColUpload.HeaderText = "上传成绩";
            this.ColUpload.Name = "ColUpload";
            this.ColUpload.ReadOnly = true;
            this.ColUpload.Text = "点击上传";
            this.ColUpload.UseColumnTextForLinkValue = true;
            // 
            // toolStrip3
            // 
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.txtCenterServer,
            this.btnConnectCenter,
            this.btnDisConnect,
            this.btnUpSchlInfo,
            this.btnUpStdntInfo});
            this.toolStrip3.Location = new System.Drawing.Point(0, 0);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip3.Size = new System.Drawing.Size(834, 25);
            this.toolStrip3.TabIndex = 9;
            this.toolStrip3.Text = "toolStrip3";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(104, 22);
            this.toolStripLabel1.Text = "考试中心服务器：";
            // 
            // txtCenterServer
            // 
            this.txtCenterServer.AutoSize = false;
            this.txtCenterServer.Name = "txtCenterServer";
            this.txtCenterServer.Size = new System.Drawing.Size(150, 25);
            this.txtCenterServer.Text = "192.168.162.1";
            this.txtCenterServer.TextChanged += new System.EventHandler(this.txtCenterServer_TextChanged);
            // 
            // btnConnectCenter
            // 
            this.btnConnectCenter.Enabled = false;
            this.btnConnectCenter.Image = ((System.Drawing.Image)(resources.GetObject("btnConnectCenter.Image")));
            this.btnConnectCenter.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnConnectCenter.Name = "btnConnectCenter";
            this.btnConnectCenter.Size = new System.Drawing.Size(52, 22);
            this.btnConnectCenter.Text = "连接";
            this.btnConnectCenter.Click += new System.EventHandler(this.btnConnectCenter_Click);
            // 
            // btnDisConnect
            // 
            this.btnDisConnect.Image = ((System.Drawing.Image)(resources.GetObject("btnDisConnect.Image")));
            this.btnDisConnect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDisConnect.Name = "btnDisConnect";
            this.btnDisConnect.Size = new System.Drawing.Size(52, 22);
            this.btnDisConnect.Text = "断开";
            this.btnDisConnect.Visible = false;
            this.btnDisConnect.Click += new System.EventHandler(this.btnDisConnect_Click);
            // 
            // btnUpSchlInfo
            // 
            this.btnUpSchlInfo.Enabled = false;
            this.btnUpSchlInfo.Image = ((System.Drawing.Image)(resources.GetObject("btnUpSchlInfo.Image")));
            this.btnUpSchlInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUpSchlInfo.Name = "btnUpSchlInfo";
            this.btnUpSchlInfo.Size = new System.Drawing.Size(100, 22);
            this.btnUpSchlInfo.Text = "上传考点信息";
            this.btnUpSchlInfo.Click += new System.EventHandler(this.btnUpSchlInfo_Click);
            // 
            // btnUpStdntInfo
            // 
            this.btnUpStdntInfo.Enabled = false;
            this.btnUpStdntInfo.Image = ((System.Drawing.Image)(resources.GetObject("btnUpStdntInfo.Image")));
            this.btnUpStdntInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUpStdntInfo.Name = "btnUpStdntInfo";
            this.btnUpStdntInfo.Size = new System.Drawing.Size(100, 22);
            this.btnUpStdntInfo.Text = "上传考生信息";
            this.btnUpStdntInfo.Visible = false;
            this.btnUpStdntInfo.Click += new System.EventHandler(this.btnUpStdntInfo_Click);
            // 
            // miniToolStrip
            // 
            this.miniToolStrip.AutoSize = false;
            this.miniToolStrip.CanOverflow = false;
            this.miniToolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.miniToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.miniToolStrip.Location = new System.Drawing.Point(277, 3);
            this.miniToolStrip.Name = "miniToolStrip";
            this.miniToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.miniToolStrip.Size = new System.Drawing.Size(834, 25);
            this.miniToolStrip.TabIndex = 8;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.groupBox6);
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(834, 457);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "数据维护";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.btnDelBakFile);
            this.groupBox6.Controls.Add(this.ucMsg1);
            this.groupBox6.Controls.Add(this.cmbAutoBakSpan);
            this.groupBox6.Controls.Add(this.lblLocalBakFile);
            this.groupBox6.Controls.Add(this.btnDwonBak);
            this.groupBox6.Controls.Add(this.btnRestore);
            this.groupBox6.Controls.Add(this.lnkBakeup);
            this.groupBox6.Controls.Add(this.lnkBrowserLoacalBak);
            this.groupBox6.Controls.Add(this.lvBakList);
            this.groupBox6.Controls.Add(this.label9);
            this.groupBox6.Controls.Add(this.label1);
            this.groupBox6.Controls.Add(this.btnSaveBakParam);
            this.groupBox6.Controls.Add(this.label10);
            this.groupBox6.Controls.Add(this.btnRevert);
            this.groupBox6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox6.Location = new System.Drawing.Point(3, 3);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(828, 327);
            this.groupBox6.TabIndex = 22;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "数据备份";
            // 
            // btnDelBakFile
            // 
            this.btnDelBakFile.Enabled = false;
            this.btnDelBakFile.Location = new System.Drawing.Point(543, 86);
            this.btnDelBakFile.Name = "btnDelBakFile";
            this.btnDelBakFile.Size = new System.Drawing.Size(39, 23);
            this.btnDelBakFile.TabIndex = 29;
            this.btnDelBakFile.Text = "删除";
            this.btnDelBakFile.Click += new System.EventHandler(this.miDelete_Click);
            // 
            // ucMsg1
            // 
            this.ucMsg1.BackColor = System.Drawing.SystemColors.Info;
            this.ucMsg1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ucMsg1.Location = new System.Drawing.Point(93, 173);
            this.ucMsg1.Name = "ucMsg1";
            this.ucMsg1.Size = new System.Drawing.Size(469, 44);
            this.ucMsg1.TabIndex = 28;
            this.ucMsg1.Visible = false;
            // 
            // cmbAutoBakSpan
            // 
            this.cmbAutoBakSpan.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAutoBakSpan.FormattingEnabled = true;
            this.cmbAutoBakSpan.Items.AddRange(new object[] {
            "从不",
            "每天一次",
            "每周一次",
            "每月一次"});
            this.cmbAutoBakSpan.Location = new System.Drawing.Point(114, 39);
            this.cmbAutoBakSpan.Name = "cmbAutoBakSpan";
            this.cmbAutoBakSpan.Size = new System.Drawing.Size(168, 20);
            this.cmbAutoBakSpan.TabIndex = 27;
            // 
            // lblLocalBakFile
            // 
            this.lblLocalBakFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblLocalBakFile.AutoSize = true;
            this.lblLocalBakFile.Location = new System.Drawing.Point(250, 292);
            this.lblLocalBakFile.Name = "lblLocalBakFile";
            this.lblLocalBakFile.Size = new System.Drawing.Size(0, 12);
            this.lblLocalBakFile.TabIndex = 26;
            // 
            // btnDwonBak
            // 
            this.btnDwonBak.Enabled = false;
            this.btnDwonBak.Location = new System.Drawing.Point(498, 86);
            this.btnDwonBak.Name = "btnDwonBak";
            this.btnDwonBak.Size = new System.Drawing.Size(39, 23);
            this.btnDwonBak.TabIndex = 25;
            this.btnDwonBak.Text = "下载";
            this.btnDwonBak.Click += new System.EventHandler(this.btnDwonBak_Click);
            // 
            // btnRestore
            // 
            this.btnRestore.Enabled = false;
            this.btnRestore.Location = new System.Drawing.Point(367, 86);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Size = new System.Drawing.Size(125, 23);
            this.btnRestore.TabIndex = 23;
            this.btnRestore.Text = "使用当前备份还原";
            this.btnRestore.UseVisualStyleBackColor = true;
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // lnkBakeup
            // 
            this.lnkBakeup.AutoSize = true;
            this.lnkBakeup.Location = new System.Drawing.Point(279, 91);
            this.lnkBakeup.Name = "lnkBakeup";
            this.lnkBakeup.Size = new System.Drawing.Size(77, 12);
            this.lnkBakeup.TabIndex = 22;
            this.lnkBakeup.TabStop = true;
            this.lnkBakeup.Text = "立即手动备份";
            this.lnkBakeup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkBakeup_LinkClicked);
            // 
            // lnkBrowserLoacalBak
            // 
            this.lnkBrowserLoacalBak.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkBrowserLoacalBak.AutoSize = true;
            this.lnkBrowserLoacalBak.Location = new System.Drawing.Point(91, 292);
            this.lnkBrowserLoacalBak.Name = "lnkBrowserLoacalBak";
            this.lnkBrowserLoacalBak.Size = new System.Drawing.Size(149, 12);
            this.lnkBrowserLoacalBak.TabIndex = 19;
            this.lnkBrowserLoacalBak.TabStop = true;
            this.lnkBrowserLoacalBak.Text = "选择本地备份文件进行还原";
            this.lnkBrowserLoacalBak.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkBrowserLoacalBak_LinkClicked);
            // 
            // lvBakList
            // 
            this.lvBakList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lvBakList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lvBakList.FullRowSelect = true;
            this.lvBakList.Location = new System.Drawing.Point(26, 116);
            this.lvBakList.MultiSelect = false;
            this.lvBakList.Name = "lvBakList";
            this.lvBakList.Size = new System.Drawing.Size(554, 165);
            this.lvBakList.TabIndex = 21;
            this.lvBakList.UseCompatibleStateImageBehavior = false;
            this.lvBakList.View = System.Windows.Forms.View.Details;
            this.lvBakList.SelectedIndexChanged += new System.EventHandler(this.lvBakList_SelectedIndexChanged);
            this.lvBakList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvBakList_MouseDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "备份文件";
            this.columnHeader1.Width = 400;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "文件大小";
            this.columnHeader2.Width = 100;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(24, 43);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(89, 12);
            this.label9.TabIndex = 9;
            this.label9.Text = "自动备份周期：";
            this.label9.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 91);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 9;
            this.label1.Text = "备份列表：";
            this.label1.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // btnSaveBakParam
            // 
            this.btnSaveBakParam.Location = new System.Drawing.Point(290, 38);
            this.btnSaveBakParam.Name = "btnSaveBakParam";
            this.btnSaveBakParam.Size = new System.Drawing.Size(47, 23);
            this.btnSaveBakParam.TabIndex = 6;
            this.btnSaveBakParam.Text = "保存";
            this.btnSaveBakParam.Click += new System.EventHandler(this.btnSaveBakParam_Click);
            // 
            // label10
            // 
            this.label10.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label10.AutoEllipsis = true;
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(24, 292);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(65, 12);
            this.label10.TabIndex = 18;
            this.label10.Text = "您也可以：";
            this.label10.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // btnRevert
            // 
            this.btnRevert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRevert.Location = new System.Drawing.Point(502, 281);
            this.btnRevert.Name = "btnRevert";
            this.btnRevert.Size = new System.Drawing.Size(78, 23);
            this.btnRevert.TabIndex = 3;
            this.btnRevert.Text = "执行还原";
            this.btnRevert.Visible = false;
            this.btnRevert.Click += new System.EventHandler(this.btnRevert_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.linkDataInitialize);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.chkPoint);
            this.groupBox3.Controls.Add(this.chkExamTime);
            this.groupBox3.Controls.Add(this.chkResult);
            this.groupBox3.Controls.Add(this.chkStudent);
            this.groupBox3.Controls.Add(this.chkExamInfo);
            this.groupBox3.Controls.Add(this.btnDataDelete);
            this.groupBox3.Controls.Add(this.chkPaperMode);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.groupBox3.Location = new System.Drawing.Point(3, 330);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(828, 124);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "数据清理";
            // 
            // linkDataInitialize
            // 
            this.linkDataInitialize.AutoSize = true;
            this.linkDataInitialize.Location = new System.Drawing.Point(286, 91);
            this.linkDataInitialize.Name = "linkDataInitialize";
            this.linkDataInitialize.Size = new System.Drawing.Size(89, 12);
            this.linkDataInitialize.TabIndex = 19;
            this.linkDataInitialize.TabStop = true;
            this.linkDataInitialize.Text = "进行系统初始化";
            this.linkDataInitialize.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDataInitialize_LinkClicked);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(35, 91);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(245, 12);
            this.label7.TabIndex = 18;
            this.label7.Text = "如果您想将系统恢复到安装时的状态，您可以";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(35, 33);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(389, 12);
            this.label8.TabIndex = 17;
            this.label8.Text = "您可以选择性的进行数据清空，但请注意，数据一旦被清空则无法恢复。";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkPoint
            // 
            this.chkPoint.AutoSize = true;
            this.chkPoint.Location = new System.Drawing.Point(508, 56);
            this.chkPoint.Name = "chkPoint";
            this.chkPoint.Size = new System.Drawing.Size(72, 16);
            this.chkPoint.TabIndex = 35;
            this.chkPoint.Text = "考点信息";
            this.chkPoint.Visible = false;
            // 
            // chkExamTime
            // 
            this.chkExamTime.AutoSize = true;
            this.chkExamTime.Location = new System.Drawing.Point(322, 57);
            this.chkExamTime.Name = "chkExamTime";
            this.chkExamTime.Size = new System.Drawing.Size(72, 16);
            this.chkExamTime.TabIndex = 33;
            this.chkExamTime.Text = "考次信息";
            this.chkExamTime.CheckedChanged += new System.EventHandler(this.chkStudent_CheckedChanged);
            // 
            // chkResult
            // 
            this.chkResult.AutoSize = true;
            this.chkResult.Location = new System.Drawing.Point(415, 57);
            this.chkResult.Name = "chkResult";
            this.chkResult.Size = new System.Drawing.Size(72, 16);
            this.chkResult.TabIndex = 31;
            this.chkResult.Text = "考试成绩";
            this.chkResult.CheckedChanged += new System.EventHandler(this.chkStudent_CheckedChanged);
            // 
            // chkStudent
            // 
            this.chkStudent.AutoSize = true;
            this.chkStudent.Location = new System.Drawing.Point(43, 57);
            this.chkStudent.Name = "chkStudent";
            this.chkStudent.Size = new System.Drawing.Size(72, 16);
            this.chkStudent.TabIndex = 23;
            this.chkStudent.Text = "考生信息";
            this.chkStudent.CheckedChanged += new System.EventHandler(this.chkStudent_CheckedChanged);
            // 
            // chkExamInfo
            // 
            this.chkExamInfo.AutoSize = true;
            this.chkExamInfo.Location = new System.Drawing.Point(229, 57);
            this.chkExamInfo.Name = "chkExamInfo";
            this.chkExamInfo.Size = new System.Drawing.Size(72, 16);
            this.chkExamInfo.TabIndex = 24;
            this.chkExamInfo.Text = "考试信息";
            this.chkExamInfo.CheckedChanged += new System.EventHandler(this.chkStudent_CheckedChanged);
            // 
            // btnDataDelete
            // 
            this.btnDataDelete.Enabled = false;
            this.btnDataDelete.Location = new System.Drawing.Point(592, 50);
            this.btnDataDelete.Name = "btnDataDelete";
            this.btnDataDelete.Size = new System.Drawing.Size(100, 23);
            this.btnDataDelete.TabIndex = 22;
            this.btnDataDelete.Text = "执行清理";
            this.btnDataDelete.Click += new System.EventHandler(this.btnDataDelete_Click);
            // 
            // chkPaperMode
            // 
            this.chkPaperMode.AutoSize = true;
            this.chkPaperMode.Location = new System.Drawing.Point(136, 57);
            this.chkPaperMode.Name = "chkPaperMode";
            this.chkPaperMode.Size = new System.Drawing.Size(72, 16);
            this.chkPaperMode.TabIndex = 26;
            this.chkPaperMode.Text = "试卷模板";
            this.chkPaperMode.CheckedChanged += new System.EventHandler(this.chkStudent_CheckedChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Controls.Add(this.groupBox7);
            this.tabPage1.Controls.Add(this.panel2);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(834, 457);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "基本信息";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnSetRole);
            this.groupBox2.Controls.Add(this.lvUser);
            this.groupBox2.Controls.Add(this.btnDel);
            this.groupBox2.Controls.Add(this.btnEdit);
            this.groupBox2.Controls.Add(this.btnAdd);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(3, 217);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(601, 237);
            this.groupBox2.TabIndex = 19;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "用户信息";
            // 
            // btnSetRole
            // 
            this.btnSetRole.Location = new System.Drawing.Point(397, 206);
            this.btnSetRole.Name = "btnSetRole";
            this.btnSetRole.Size = new System.Drawing.Size(75, 23);
            this.btnSetRole.TabIndex = 35;
            this.btnSetRole.Text = "角色设置";
            this.btnSetRole.UseVisualStyleBackColor = true;
            this.btnSetRole.Visible = false;
            // 
            // lvUser
            // 
            this.lvUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lvUser.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader6,
            this.columnHeader7,
            this.columnHeader8,
            this.columnHeader9});
            this.lvUser.FullRowSelect = true;
            this.lvUser.HideSelection = false;
            this.lvUser.Location = new System.Drawing.Point(42, 26);
            this.lvUser.Name = "lvUser";
            this.lvUser.Size = new System.Drawing.Size(349, 195);
            this.lvUser.TabIndex = 34;
            this.lvUser.UseCompatibleStateImageBehavior = false;
            this.lvUser.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "用户ID";
            this.columnHeader6.Width = 0;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "用户名";
            this.columnHeader7.Width = 180;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "角色";
            this.columnHeader8.Width = 100;
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "管辖组别";
            // 
            // btnDel
            // 
            this.btnDel.Location = new System.Drawing.Point(399, 86);
            this.btnDel.Name = "btnDel";
            this.btnDel.Size = new System.Drawing.Size(75, 23);
            this.btnDel.TabIndex = 33;
            this.btnDel.Text = "删除";
            this.btnDel.UseVisualStyleBackColor = true;
            this.btnDel.Click += new System.EventHandler(this.btnDel_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Location = new System.Drawing.Point(399, 56);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(75, 23);
            this.btnEdit.TabIndex = 32;
            this.btnEdit.Text = "修改";
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(399, 26);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(75, 23);
            this.btnAdd.TabIndex = 31;
            this.btnAdd.Text = "新增";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.chkUpdatePwd);
            this.groupBox7.Controls.Add(this.label5);
            this.groupBox7.Controls.Add(this.rdbSaveServer);
            this.groupBox7.Controls.Add(this.rdbSaveLocal);
            this.groupBox7.Controls.Add(this.label15);
            this.groupBox7.Controls.Add(this.btnSaveClientControl);
            this.groupBox7.Controls.Add(this.chkDownPaper);
            this.groupBox7.Controls.Add(this.chkShowPaper);
            this.groupBox7.Controls.Add(this.chkShowResult);
            this.groupBox7.Controls.Add(this.chkSelfReg);
            this.groupBox7.Controls.Add(this.label14);
            this.groupBox7.Controls.Add(this.label13);
            this.groupBox7.Controls.Add(this.label12);
            this.groupBox7.Controls.Add(this.lblSelfRegistStatus);
            this.groupBox7.Dock = System.Windows.Forms.DockStyle.Right;
            this.groupBox7.Location = new System.Drawing.Point(604, 217);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(227, 237);
            this.groupBox7.TabIndex = 21;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "考试终端控制";
            // 
            // chkUpdatePwd
            // 
            this.chkUpdatePwd.AutoSize = true;
            this.chkUpdatePwd.Location = new System.Drawing.Point(110, 61);
            this.chkUpdatePwd.Name = "chkUpdatePwd";
            this.chkUpdatePwd.Size = new System.Drawing.Size(48, 16);
            this.chkUpdatePwd.TabIndex = 45;
            this.chkUpdatePwd.Text = "关闭";
            this.chkUpdatePwd.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(20, 63);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(89, 12);
            this.label5.TabIndex = 44;
            this.label5.Text = "考生密码修改：";
            // 
            // rdbSaveServer
            // 
            this.rdbSaveServer.AutoSize = true;
            this.rdbSaveServer.Location = new System.Drawing.Point(109, 114);
            this.rdbSaveServer.Name = "rdbSaveServer";
            this.rdbSaveServer.Size = new System.Drawing.Size(59, 16);
            this.rdbSaveServer.TabIndex = 43;
            this.rdbSaveServer.TabStop = true;
            this.rdbSaveServer.Text = "服务器";
            this.rdbSaveServer.UseVisualStyleBackColor = true;
            // 
            // rdbSaveLocal
            // 
            this.rdbSaveLocal.AutoSize = true;
            this.rdbSaveLocal.Checked = true;
            this.rdbSaveLocal.Location = new System.Drawing.Point(109, 91);
            this.rdbSaveLocal.Name = "rdbSaveLocal";
            this.rdbSaveLocal.Size = new System.Drawing.Size(95, 16);
            this.rdbSaveLocal.TabIndex = 42;
            this.rdbSaveLocal.TabStop = true;
            this.rdbSaveLocal.Text = "考试终端本地";
            this.rdbSaveLocal.UseVisualStyleBackColor = true;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(20, 92);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(89, 12);
            this.label15.TabIndex = 41;
            this.label15.Text = "试卷临时保存：";
            // 
            // btnSaveClientControl
            // 
            this.btnSaveClientControl.Location = new System.Drawing.Point(67, 208);
            this.btnSaveClientControl.Name = "btnSaveClientControl";
            this.btnSaveClientControl.Size = new System.Drawing.Size(75, 23);
            this.btnSaveClientControl.TabIndex = 40;
            this.btnSaveClientControl.Text = "保存";
            this.btnSaveClientControl.Click += new System.EventHandler(this.btnSaveClientControl_Click);
            // 
            // chkDownPaper
            // 
            this.chkDownPaper.AutoSize = true;
            this.chkDownPaper.Enabled = false;
            this.chkDownPaper.Location = new System.Drawing.Point(202, 187);
            this.chkDownPaper.Name = "chkDownPaper";
            this.chkDownPaper.Size = new System.Drawing.Size(15, 14);
            this.chkDownPaper.TabIndex = 7;
            this.chkDownPaper.UseVisualStyleBackColor = true;
            this.chkDownPaper.Visible = false;
            // 
            // chkShowPaper
            // 
            this.chkShowPaper.AutoSize = true;
            this.chkShowPaper.Location = new System.Drawing.Point(160, 189);
            this.chkShowPaper.Name = "chkShowPaper";
            this.chkShowPaper.Size = new System.Drawing.Size(15, 14);
            this.chkShowPaper.TabIndex = 6;
            this.chkShowPaper.UseVisualStyleBackColor = true;
            this.chkShowPaper.Visible = false;
            this.chkShowPaper.CheckedChanged += new System.EventHandler(this.chkShowPaper_CheckedChanged);
            // 
            // chkShowResult
            // 
            this.chkShowResult.AutoSize = true;
            this.chkShowResult.Location = new System.Drawing.Point(181, 187);
            this.chkShowResult.Name = "chkShowResult";
            this.chkShowResult.Size = new System.Drawing.Size(15, 14);
            this.chkShowResult.TabIndex = 5;
            this.chkShowResult.UseVisualStyleBackColor = true;
            this.chkShowResult.Visible = false;
            // 
            // chkSelfReg
            // 
            this.chkSelfReg.AutoSize = true;
            this.chkSelfReg.Location = new System.Drawing.Point(110, 33);
            this.chkSelfReg.Name = "chkSelfReg";
            this.chkSelfReg.Size = new System.Drawing.Size(48, 16);
            this.chkSelfReg.TabIndex = 4;
            this.chkSelfReg.Text = "开启";
            this.chkSelfReg.UseVisualStyleBackColor = true;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(30, 172);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(65, 12);
            this.label14.TabIndex = 3;
            this.label14.Text = "下载答卷：";
            this.label14.Visible = false;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(30, 177);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(65, 12);
            this.label13.TabIndex = 2;
            this.label13.Text = "查看答卷：";
            this.label13.Visible = false;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(20, 189);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(125, 12);
            this.label12.TabIndex = 1;
            this.label12.Text = "交卷后立即反馈成绩：";
            this.label12.Visible = false;
            // 
            // lblSelfRegistStatus
            // 
            this.lblSelfRegistStatus.AutoSize = true;
            this.lblSelfRegistStatus.Location = new System.Drawing.Point(20, 34);
            this.lblSelfRegistStatus.Name = "lblSelfRegistStatus";
            this.lblSelfRegistStatus.Size = new System.Drawing.Size(89, 12);
            this.lblSelfRegistStatus.TabIndex = 0;
            this.lblSelfRegistStatus.Text = "考生注册通道：";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(3, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(828, 214);
            this.panel2.TabIndex = 20;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnSetImage);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.txtProdId);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.txtMaster);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.btnSavePointInfo);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.txtSchoolName);
            this.groupBox1.Controls.Add(this.txtPhone);
            this.groupBox1.Controls.Add(this.txtAddress);
            this.groupBox1.Controls.Add(this.label23);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(828, 214);
            this.groupBox1.TabIndex = 18;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "考点信息";
            // 
            // btnSetImage
            // 
            this.btnSetImage.Location = new System.Drawing.Point(711, 160);
            this.btnSetImage.Name = "btnSetImage";
            this.btnSetImage.Size = new System.Drawing.Size(86, 23);
            this.btnSetImage.TabIndex = 47;
            this.btnSetImage.Text = "设置封面...";
            this.btnSetImage.UseVisualStyleBackColor = true;
            this.btnSetImage.Click += new System.EventHandler(this.btnSetImage_Click);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(85, 51);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(65, 12);
            this.label17.TabIndex = 44;
            this.label17.Text = "考点代码：";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtProdId
            // 
            this.txtProdId.BackColor = System.Drawing.Color.White;
            this.txtProdId.Location = new System.Drawing.Point(156, 47);
            this.txtProdId.MaxLength = 60;
            this.txtProdId.Name = "txtProdId";
            this.txtProdId.ReadOnly = true;
            this.txtProdId.Size = new System.Drawing.Size(262, 21);
            this.txtProdId.TabIndex = 45;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(85, 115);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(65, 12);
            this.label16.TabIndex = 43;
            this.label16.Text = "负 责 人：";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtMaster
            // 
            this.txtMaster.BackColor = System.Drawing.Color.White;
            this.txtMaster.Location = new System.Drawing.Point(156, 111);
            this.txtMaster.MaxLength = 30;
            this.txtMaster.Name = "txtMaster";
            this.txtMaster.Size = new System.Drawing.Size(262, 21);
            this.txtMaster.TabIndex = 42;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(24, 59);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(42, 42);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 41;
            this.pictureBox1.TabStop = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(85, 23);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(257, 12);
            this.label6.TabIndex = 40;
            this.label6.Text = "在需要连接考试中心时，必须先填写考点信息。";
            // 
            // btnSavePointInfo
            // 
            this.btnSavePointInfo.Enabled = false;
            this.btnSavePointInfo.Location = new System.Drawing.Point(555, 160);
            this.btnSavePointInfo.Name = "btnSavePointInfo";
            this.btnSavePointInfo.Size = new System.Drawing.Size(75, 23);
            this.btnSavePointInfo.TabIndex = 39;
            this.btnSavePointInfo.Text = "保存";
            this.btnSavePointInfo.Click += new System.EventHandler(this.btnSavePointInfo_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(85, 147);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 17;
            this.label4.Text = "地    址：";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(85, 83);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 11;
            this.label2.Text = "考点名称：";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(85, 179);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 16;
            this.label3.Text = "联系电话：";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtSchoolName
            // 
            this.txtSchoolName.BackColor = System.Drawing.Color.White;
            this.txtSchoolName.Location = new System.Drawing.Point(156, 79);
            this.txtSchoolName.MaxLength = 60;
            this.txtSchoolName.Name = "txtSchoolName";
            this.txtSchoolName.Size = new System.Drawing.Size(262, 21);
            this.txtSchoolName.TabIndex = 13;
            this.txtSchoolName.TextChanged += new System.EventHandler(this.txtSchoolName_TextChanged);
            // 
            // txtPhone
            // 
            this.txtPhone.BackColor = System.Drawing.Color.White;
            this.txtPhone.Location = new System.Drawing.Point(156, 175);
            this.txtPhone.MaxLength = 30;
            this.txtPhone.Name = "txtPhone";
            this.txtPhone.Size = new System.Drawing.Size(262, 21);
            this.txtPhone.TabIndex = 15;
            // 
            // txtAddress
            // 
            this.txtAddress.BackColor = System.Drawing.Color.White;
            this.txtAddress.Location = new System.Drawing.Point(156, 143);
            this.txtAddress.MaxLength = 120;
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.Size = new System.Drawing.Size(262, 21);
            this.txtAddress.TabIndex = 14;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(420, 84);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(11, 12);
            this.label23.TabIndex = 46;
            this.label23.Text = "*";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 52);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(842, 483);
            this.tabControl1.TabIndex = 0;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mniRestore,
            this.mniDownBak,
            this.toolStripMenuItem1,
            this.miDelete});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(161, 76);
            // 
            // mniRestore
            // 
            this.mniRestore.Name = "mniRestore";
            this.mniRestore.Size = new System.Drawing.Size(160, 22);
            this.mniRestore.Text = "使用此备份还原";
            this.mniRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // mniDownBak
            // 
            this.mniDownBak.Name = "mniDownBak";
            this.mniDownBak.Size = new System.Drawing.Size(160, 22);
            this.mniDownBak.Text = "下载";
            this.mniDownBak.Click += new System.EventHandler(this.btnDwonBak_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(157, 6);
            // 
            // miDelete
            // 
            this.miDelete.Name = "miDelete";
            this.miDelete.Size = new System.Drawing.Size(160, 22);
            this.miDelete.Text = "删除";
            this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
            // 
            // FmSystemManage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(842, 535);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FmSystemManage";
            this.Text = "系统设置";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.tabControl2.ResumeLayout(false);
            this.tabPage6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvCenterExamList)).EndInit();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
