namespace Lorririx.NetExam.UI
{
    partial class FmStudentRegistry
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FmStudentRegistry));
            this.toolStrip1 = new System.Windows.Forms.MenuStrip();
            this.tBtnImport = new System.Windows.Forms.ToolStripButton();
            this.tBtnSave = new System.Windows.Forms.ToolStripButton();
            this.tBtnRedo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tBtnDel = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.bbtnBatchEdit = new System.Windows.Forms.ToolStripButton();
            this.bbtnImportPhoto = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tBtnOutport = new System.Windows.Forms.ToolStripButton();
            this.tBtnPrint = new System.Windows.Forms.ToolStripButton();
            this.cmbSearchKey = new System.Windows.Forms.ToolStripComboBox();
            this.btnSetGroup = new System.Windows.Forms.ToolStripButton();
            this.cmbGroup = new System.Windows.Forms.ToolStripComboBox();
            this.btnAudit = new System.Windows.Forms.ToolStripDropDownButton();
            this.btnAccept = new System.Windows.Forms.ToolStripMenuItem();
            this.btnRefuse = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.lblInfo = new System.Windows.Forms.ToolStripLabel();
            this.dgvStudent = new System.Windows.Forms.DataGridView();
            this.ColStudentNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColSex = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColCardId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColGroup = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColPost = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colPwd = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColStatus = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.btnDelPic = new System.Windows.Forms.Button();
            this.btnImportPic = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.btnCam = new System.Windows.Forms.Button();
            this.pnlDetail = new System.Windows.Forms.Panel();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.pnlPhoto = new System.Windows.Forms.Panel();
            this.picPhoto = new System.Windows.Forms.PictureBox();
            this.tsDetail = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.tsbCloseDetail = new System.Windows.Forms.ToolStripButton();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.ucMsg1 = new Lorririx.API.UI.ucMsg();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvStudent)).BeginInit();
            this.pnlDetail.SuspendLayout();
            this.pnlPhoto.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picPhoto)).BeginInit();
            this.tsDetail.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tBtnImport,
            this.tBtnSave,
            this.tBtnRedo,
            this.toolStripSeparator1,
            this.tBtnDel,
            this.toolStripSeparator3,
            this.bbtnBatchEdit,
            this.bbtnImportPhoto,
            this.toolStripSeparator4,
            this.tBtnOutport,
            this.tBtnPrint,
            this.cmbSearchKey,
            this.btnSetGroup,
            this.cmbGroup,
            this.btnAudit,
            this.toolStripLabel3,
            this.lblInfo});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.toolStrip1.ShowItemToolTips = true;
            this.toolStrip1.Size = new System.Drawing.Size(914, 41);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tBtnImport
            // 
            this.tBtnImport.Image = ((System.Drawing.Image)(resources.GetObject("tBtnImport.Image")));
            this.tBtnImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnImport.Margin = new System.Windows.Forms.Padding(2);
            this.tBtnImport.Name = "tBtnImport";
            this.tBtnImport.Size = new System.Drawing.Size(36, 37);
            this.tBtnImport.Text = "导入";
            this.tBtnImport.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnImport.ToolTipText = "导入现有电子数据";
            this.tBtnImport.Click += new System.EventHandler(this.tBtnImport_Click);
            // 
            // tBtnSave
            // 
            this.tBtnSave.Image = ((System.Drawing.Image)(resources.GetObject("tBtnSave.Image")));
            this.tBtnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnSave.Margin = new System.Windows.Forms.Padding(2);
            this.tBtnSave.Name = "tBtnSave";
            this.tBtnSave.Size = new System.Drawing.Size(36, 37);
            this.tBtnSave.Text = "保存";
            this.tBtnSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnSave.Click += new System.EventHandler(this.tBtnSave_Click);
            // 
            // tBtnRedo
            // 
            this.tBtnRedo.Image = ((System.Drawing.Image)(resources.GetObject("tBtnRedo.Image")));
            this.tBtnRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnRedo.Margin = new System.Windows.Forms.Padding(2);
            this.tBtnRedo.Name = "tBtnRedo";
            this.tBtnRedo.Size = new System.Drawing.Size(36, 37);
            this.tBtnRedo.Text = "撤销";
            this.tBtnRedo.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnRedo.ToolTipText = "撤消";
            this.tBtnRedo.Click += new System.EventHandler(this.tBtnRedo_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 41);
            // 
            // tBtnDel
            // 
            this.tBtnDel.Image = ((System.Drawing.Image)(resources.GetObject("tBtnDel.Image")));
            this.tBtnDel.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnDel.Margin = new System.Windows.Forms.Padding(2);
            this.tBtnDel.Name = "tBtnDel";
            this.tBtnDel.Size = new System.Drawing.Size(36, 37);
            this.tBtnDel.Text = "删除";
            this.tBtnDel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnDel.Click += new System.EventHandler(this.tBtnDel_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 41);
            // 
            // bbtnBatchEdit
            // 
            this.bbtnBatchEdit.Image = ((System.Drawing.Image)(resources.GetObject("bbtnBatchEdit.Image")));
            this.bbtnBatchEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bbtnBatchEdit.Margin = new System.Windows.Forms.Padding(2);
            this.bbtnBatchEdit.Name = "bbtnBatchEdit";
            this.bbtnBatchEdit.Size = new System.Drawing.Size(60, 37);
            this.bbtnBatchEdit.Text = "批量修改";
            this.bbtnBatchEdit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bbtnBatchEdit.ToolTipText = "批量修改";
            this.bbtnBatchEdit.Click += new System.EventHandler(this.bbtnBatchEdit_Click);
            // 
            // bbtnImportPhoto
            // 
            this.bbtnImportPhoto.Image = ((System.Drawing.Image)(resources.GetObject("bbtnImportPhoto.Image")));
            this.bbtnImportPhoto.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.bbtnImportPhoto.Margin = new System.Windows.Forms.Padding(2);
            this.bbtnImportPhoto.Name = "bbtnImportPhoto";
            this.bbtnImportPhoto.Size = new System.Drawing.Size(60, 37);
            this.bbtnImportPhoto.Text = "导入照片";
            this.bbtnImportPhoto.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.bbtnImportPhoto.ToolTipText = "批量导入照片";
            this.bbtnImportPhoto.Click += new System.EventHandler(this.bbtnImportPhoto_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 41);
            // 
            // tBtnOutport
            // 
            this.tBtnOutport.Image = ((System.Drawing.Image)(resources.GetObject("tBtnOutport.Image")));
            this.tBtnOutport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnOutport.Margin = new System.Windows.Forms.Padding(2);
            this.tBtnOutport.Name = "tBtnOutport";
            this.tBtnOutport.Size = new System.Drawing.Size(36, 37);
            this.tBtnOutport.Text = "导出";
            this.tBtnOutport.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnOutport.ToolTipText = "导出到Excel";
            this.tBtnOutport.Click += new System.EventHandler(this.tBtnOutport_Click);
            // 
            // tBtnPrint
            // 
            this.tBtnPrint.Image = ((System.Drawing.Image)(resources.GetObject("tBtnPrint.Image")));
            this.tBtnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tBtnPrint.Margin = new System.Windows.Forms.Padding(2);
            this.tBtnPrint.Name = "tBtnPrint";
            this.tBtnPrint.Size = new System.Drawing.Size(36, 37);
            this.tBtnPrint.Text = "打印";
            this.tBtnPrint.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tBtnPrint.ToolTipText = "打印";
            this.tBtnPrint.Click += new System.EventHandler(this.tBtnPrint_Click);
            // 
            // cmbSearchKey
            // 
            this.cmbSearchKey.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.cmbSearchKey.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.cmbSearchKey.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.HistoryList;
            this.cmbSearchKey.DropDownWidth = 121;
            this.cmbSearchKey.ForeColor = System.Drawing.Color.Gray;
            this.cmbSearchKey.Name = "cmbSearchKey";
            this.cmbSearchKey.Size = new System.Drawing.Size(100, 41);
            this.cmbSearchKey.Text = "(考号或姓名)";
            this.cmbSearchKey.Enter += new System.EventHandler(this.cmbSearchKey_Enter);
            this.cmbSearchKey.Leave += new System.EventHandler(this.cmbSearchKey_Leave);
            this.cmbSearchKey.TextChanged += new System.EventHandler(this.cmbSearchKey_TextChanged);
            // 
            // btnSetGroup
            // 
            this.btnSetGroup.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnSetGroup.Image = ((System.Drawing.Image)(resources.GetObject("btnSetGroup.Image")));
            this.btnSetGroup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSetGroup.Margin = new System.Windows.Forms.Padding(2);
            this.btnSetGroup.Name = "btnSetGroup";
            this.btnSetGroup.Size = new System.Drawing.Size(60, 37);
            this.btnSetGroup.Text = "设置组别";
            this.btnSetGroup.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnSetGroup.ToolTipText = "设置组别";
            this.btnSetGroup.Click += new System.EventHandler(this.btnSetGroup_Click);
            // 
            // cmbGroup
            // 
            this.cmbGroup.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.cmbGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbGroup.Name = "cmbGroup";
            this.cmbGroup.Size = new System.Drawing.Size(160, 41);
            this.cmbGroup.SelectedIndexChanged += new System.EventHandler(this.cmbGroup_SelectedIndexChanged);
            // 
            // btnAudit
            // 
            this.btnAudit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAccept,
            this.btnRefuse});
            this.btnAudit.Image = ((System.Drawing.Image)(resources.GetObject("btnAudit.Image")));
            this.btnAudit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnAudit.Name = "btnAudit";
            this.btnAudit.Size = new System.Drawing.Size(45, 38);
            this.btnAudit.Text = "审核";
            this.btnAudit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // btnAccept
            // 
            this.btnAccept.Image = ((System.Drawing.Image)(resources.GetObject("btnAccept.Image")));
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(136, 22);
            this.btnAccept.Text = "审核通过";
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // btnRefuse
            // 
            this.btnRefuse.Image = ((System.Drawing.Image)(resources.GetObject("btnRefuse.Image")));
            this.btnRefuse.Name = "btnRefuse";
            this.btnRefuse.Size = new System.Drawing.Size(136, 22);
            this.btnRefuse.Text = "审核不通过";
            this.btnRefuse.Click += new System.EventHandler(this.btnRefuse_Click);
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(489, 38);
            this.toolStripLabel3.Text = "注意：未审核通过的考生(红色字体)无法安排考试。将excel直接拖入表格可实现快速导入。";
            // 
            // lblInfo
            // 
            this.lblInfo.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(35, 38);
            this.lblInfo.Text = "组别:";
            // 
            // dgvStudent
            // 
            this.dgvStudent.AllowDrop = true;
            this.dgvStudent.AllowUserToDeleteRows = false;
            this.dgvStudent.AllowUserToOrderColumns = true;
            this.dgvStudent.BackgroundColor = System.Drawing.Color.White;
            this.dgvStudent.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColStudentNo,
            this.ColName,
            this.ColSex,
            this.ColCardId,
            this.ColGroup,
            this.ColPost,
            this.colPwd,
            this.ColStatus});
            this.dgvStudent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvStudent.Location = new System.Drawing.Point(0, 41);
            this.dgvStudent.Name = "dgvStudent";
            this.dgvStudent.RowTemplate.Height = 23;
            this.dgvStudent.Size = new System.Drawing.Size(691, 479);
            this.dgvStudent.TabIndex = 0;
            this.dgvStudent.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dgvStudent_DataBindingComplete);
            this.dgvStudent.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgvStudent_DataError);
            this.dgvStudent.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dgvStudent_RowPostPaint);
            this.dgvStudent.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgvStudent_RowsAdded);
            this.dgvStudent.SelectionChanged += new System.EventHandler(this.dgvStudent_SelectionChanged);
            this.dgvStudent.DragDrop += new System.Windows.Forms.DragEventHandler(this.dgvStudent_DragDrop);
            this.dgvStudent.DragEnter += new System.Windows.Forms.DragEventHandler(this.dgvStudent_DragEnter);
            // 
            // ColStudentNo
            // 
            this.ColStudentNo.DataPropertyName = "StudentId";
            this.ColStudentNo.HeaderText = "考号";
            this.ColStudentNo.Name = "ColStudentNo";
            // 
            // ColName
            // 
            this.ColName.DataPropertyName = "Name";
            this.ColName.HeaderText = "姓名";
            this.ColName.Name = "ColName";
            // 
            // ColSex
            // 
            this.ColSex.DataPropertyName = "Sex";
            this.ColSex.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.ColSex.HeaderText = "性别";
            this.ColSex.Items.AddRange(new object[] {
            "男",
            "女"});
            this.ColSex.Name = "ColSex";
            this.ColSex.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColSex.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ColSex.Width = 50;
            // 
            // ColCardId
            // 
            this.ColCardId.DataPropertyName = "CardId";
            this.ColCardId.HeaderText = "身份证号";
            this.ColCardId.Name = "ColCardId";
            this.ColCardId.Width = 160;
            // 
            // ColGroup
            // 
            this.ColGroup.DataPropertyName = "GroupId";
            this.ColGroup.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.ColGroup.HeaderText = "组别";
            this.ColGroup.Name = "ColGroup";
            this.ColGroup.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColGroup.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ColGroup.Width = 120;
            // 
            // ColPost
            // 
            this.ColPost.DataPropertyName = "Post";
            this.ColPost.HeaderText = "部门";
            this.ColPost.Name = "ColPost";
            // 
            // colPwd
            // 
            this.colPwd.DataPropertyName = "ExamneeId";
            this.colPwd.HeaderText = "登录密码";
            this.colPwd.Name = "colPwd";
            // 
            // ColStatus
            // 
            this.ColStatus.DataPropertyName = "OnlineState";
            this.ColStatus.FalseValue = "0";
            this.ColStatus.HeaderText = "审核状态";
            this.ColStatus.IndeterminateValue = "null";
            this.ColStatus.Name = "ColStatus";
            this.ColStatus.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColStatus.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.ColStatus.TrueValue = "1";
            // 
            // btnDelPic
            // 
            this.btnDelPic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelPic.BackColor = System.Drawing.SystemColors.Control;
            this.btnDelPic.Image = ((System.Drawing.Image)(resources.GetObject("btnDelPic.Image")));
            this.btnDelPic.Location = new System.Drawing.Point(191, 60);
            this.btnDelPic.Name = "btnDelPic";
            this.btnDelPic.Size = new System.Drawing.Size(25, 25);
            this.btnDelPic.TabIndex = 37;
            this.toolTip1.SetToolTip(this.btnDelPic, "清除照片");
            this.btnDelPic.UseVisualStyleBackColor = false;
            this.btnDelPic.Click += new System.EventHandler(this.btnDelPic_Click);
            // 
            // btnImportPic
            // 
            this.btnImportPic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnImportPic.BackColor = System.Drawing.SystemColors.Control;
            this.btnImportPic.Image = ((System.Drawing.Image)(resources.GetObject("btnImportPic.Image")));
            this.btnImportPic.Location = new System.Drawing.Point(191, 32);
            this.btnImportPic.Name = "btnImportPic";
            this.btnImportPic.Size = new System.Drawing.Size(25, 25);
            this.btnImportPic.TabIndex = 19;
            this.toolTip1.SetToolTip(this.btnImportPic, "选择照片文件");
            this.btnImportPic.UseVisualStyleBackColor = false;
            this.btnImportPic.Click += new System.EventHandler(this.btnImportPic_Click);
            // 
            // btnCam
            // 
            this.btnCam.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCam.Image = ((System.Drawing.Image)(resources.GetObject("btnCam.Image")));
            this.btnCam.Location = new System.Drawing.Point(191, 3);
            this.btnCam.Name = "btnCam";
            this.btnCam.Size = new System.Drawing.Size(25, 25);
            this.btnCam.TabIndex = 1;
            this.toolTip1.SetToolTip(this.btnCam, "视频拍照");
            this.btnCam.UseVisualStyleBackColor = true;
            this.btnCam.Click += new System.EventHandler(this.btnVideoCatch_Click);
            // 
            // pnlDetail
            // 
            this.pnlDetail.Controls.Add(this.propertyGrid1);
            this.pnlDetail.Controls.Add(this.pnlPhoto);
            this.pnlDetail.Controls.Add(this.tsDetail);
            this.pnlDetail.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlDetail.Location = new System.Drawing.Point(694, 41);
            this.pnlDetail.Name = "pnlDetail";
            this.pnlDetail.Size = new System.Drawing.Size(220, 479);
            this.pnlDetail.TabIndex = 58;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.HelpVisible = false;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 175);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.propertyGrid1.Size = new System.Drawing.Size(220, 304);
            this.propertyGrid1.TabIndex = 2;
            this.propertyGrid1.ToolbarVisible = false;
            this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid1_PropertyValueChanged);
            // 
            // pnlPhoto
            // 
            this.pnlPhoto.Controls.Add(this.btnCam);
            this.pnlPhoto.Controls.Add(this.btnDelPic);
            this.pnlPhoto.Controls.Add(this.btnImportPic);
            this.pnlPhoto.Controls.Add(this.picPhoto);
            this.pnlPhoto.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlPhoto.Location = new System.Drawing.Point(0, 25);
            this.pnlPhoto.Name = "pnlPhoto";
            this.pnlPhoto.Size = new System.Drawing.Size(220, 150);
            this.pnlPhoto.TabIndex = 1;
            // 
            // picPhoto
            // 
            this.picPhoto.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.picPhoto.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.picPhoto.Location = new System.Drawing.Point(48, 1);
            this.picPhoto.Name = "picPhoto";
            this.picPhoto.Size = new System.Drawing.Size(126, 148);
            this.picPhoto.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picPhoto.TabIndex = 0;
            this.picPhoto.TabStop = false;
            // 
            // tsDetail
            // 
            this.tsDetail.BackColor = System.Drawing.SystemColors.ControlDark;
            this.tsDetail.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.tsbCloseDetail});
            this.tsDetail.Location = new System.Drawing.Point(0, 0);
            this.tsDetail.Name = "tsDetail";
            this.tsDetail.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.tsDetail.Size = new System.Drawing.Size(220, 25);
            this.tsDetail.TabIndex = 0;
            this.tsDetail.Text = "toolStrip1";
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.ForeColor = System.Drawing.Color.White;
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(80, 22);
            this.toolStripLabel1.Text = "考生详细信息";
            // 
            // tsbCloseDetail
            // 
            this.tsbCloseDetail.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbCloseDetail.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tsbCloseDetail.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbCloseDetail.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbCloseDetail.Name = "tsbCloseDetail";
            this.tsbCloseDetail.Size = new System.Drawing.Size(23, 22);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(691, 41);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 479);
            this.splitter1.TabIndex = 59;
            this.splitter1.TabStop = false;
            // 
            // ucMsg1
            // 
            this.ucMsg1.BackColor = System.Drawing.SystemColors.Info;
            this.ucMsg1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ucMsg1.Location = new System.Drawing.Point(269, 262);
            this.ucMsg1.Name = "ucMsg1";
            this.ucMsg1.Size = new System.Drawing.Size(271, 46);
            this.ucMsg1.TabIndex = 60;
            this.ucMsg1.Visible = false;
            // 
            // FmStudentRegistry
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(914, 520);
            this.Controls.Add(this.ucMsg1);
            this.Controls.Add(this.dgvStudent);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.pnlDetail);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FmStudentRegistry";
            this.Text = "FmStudentRegistry";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvStudent)).EndInit();
            this.pnlDetail.ResumeLayout(false);
            this.pnlDetail.PerformLayout();
            this.pnlPhoto.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picPhoto)).EndInit();
            this.tsDetail.ResumeLayout(false);
            this.tsDetail.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tBtnImport;
        private System.Windows.Forms.ToolStripButton tBtnDel;
        private System.Windows.Forms.ToolStripButton tBtnOutport;
        private System.Windows.Forms.ToolStripButton tBtnPrint;
        private System.Windows.Forms.DataGridView dgvStudent;
        private System.Windows.Forms.Button btnDelPic;
        private System.Windows.Forms.Button btnImportPic;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.ToolStripComboBox cmbSearchKey;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel pnlDetail;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.Panel pnlPhoto;
        private System.Windows.Forms.Button btnCam;
        private System.Windows.Forms.PictureBox picPhoto;
        public System.Windows.Forms.ToolStrip tsDetail;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripButton tsbCloseDetail;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ToolStripButton tBtnSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tBtnRedo;
        private System.Windows.Forms.ToolStripComboBox cmbGroup;
        private System.Windows.Forms.ToolStripButton btnSetGroup;
        private System.Windows.Forms.ToolStripButton bbtnBatchEdit;
        private System.Windows.Forms.ToolStripButton bbtnImportPhoto;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripLabel lblInfo;
        private System.Windows.Forms.ToolStripDropDownButton btnAudit;
        private System.Windows.Forms.ToolStripMenuItem btnAccept;
        private System.Windows.Forms.ToolStripMenuItem btnRefuse;
        private API.UI.ucMsg ucMsg1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColStudentNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColName;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColSex;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColCardId;
        private System.Windows.Forms.DataGridViewComboBoxColumn ColGroup;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColPost;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPwd;
        private System.Windows.Forms.DataGridViewCheckBoxColumn ColStatus;

    }
}
