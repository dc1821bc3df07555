/*
 * Settings window for the backup service: it loads DbBackupS3.xml from the application folder into
 * three tabs (database connection and table list, Amazon S3 keys, bucket and generation count,
 * weekly schedule), checks the input, writes the file back and restarts the Windows service.
 * Loading runs once from the Load event through GetXml, and saving runs only from the setup link
 * in the order InputCheck, confirmation, SetXml, ControlService. No state is shared beyond the
 * controls themselves, since each load and save builds its own XmlConfig. The table list can also
 * be filled from a picker dialog that reads tables through a DSN/UID/PWD connection string.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;
using DbBackupS3.BackupJob;
using ValdeFen.Data;
using System.Text;
using ITLib.Db;
namespace DbBackupS3.DbBackupS3Setting
{
	/// <summary>
	/// <span class="en">Main form</span>
	/// <span class="ja">メインフォーム</span>
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Container for non-control components; imlButton is created with it, so Dispose releases
		/// the image list through it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TabControl tabMain;
		private System.Windows.Forms.TabPage tpgAboutDB;
		private System.Windows.Forms.Label lblTableList;
		private System.Windows.Forms.DataGridView grvTableList;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtUserId;
		private System.Windows.Forms.Label lblUserId;
		private System.Windows.Forms.TextBox txtDSN;
		private System.Windows.Forms.Label lblDSN;
		private System.Windows.Forms.TabPage tpgAboutAWS;
		private System.Windows.Forms.ImageList imlButton;
		private System.Windows.Forms.LinkLabel lnkSetup;
		private System.Windows.Forms.LinkLabel lnkCancel;
		private System.Windows.Forms.Label lblMemoDelete;
		private System.Windows.Forms.LinkLabel lnkSelectFromDs;
		private System.Windows.Forms.DataGridViewTextBoxColumn colTableId;
		private System.Windows.Forms.TextBox txtSecretAccessKey;
		private System.Windows.Forms.Label lblSecretAccessKey;
		private System.Windows.Forms.TextBox txtAccessKey;
		private System.Windows.Forms.Label lblAccessKey;
		private System.Windows.Forms.Label lblGeneration;
		private System.Windows.Forms.TextBox txtBucket;
		private System.Windows.Forms.Label lblBucket;
		private System.Windows.Forms.TabPage tpgAboutSchedule;
		private System.Windows.Forms.CheckBox chkSchedule;
		private System.Windows.Forms.GroupBox grbSchedule;
		private System.Windows.Forms.CheckBox chkSaturday;
		private System.Windows.Forms.CheckBox chkFriday;
		private System.Windows.Forms.CheckBox chkThursday;
		private System.Windows.Forms.CheckBox chkWednesday;
		private System.Windows.Forms.CheckBox chkTuesday;
		private System.Windows.Forms.CheckBox chkMonday;
		private System.Windows.Forms.CheckBox chkSunday;
		private System.Windows.Forms.Label lblMinute;
		private System.Windows.Forms.Label lblHour;
		private System.Windows.Forms.NumericUpDown nudMinute;
		private System.Windows.Forms.NumericUpDown nudHour;
		/// <summary>
		/// Designer range is 0 to 99; the label beside it marks 0 as unlimited.
		/// </summary>
		private System.Windows.Forms.NumericUpDown nudGeneration;
		/// <summary>クリーンアップ
		/// 稼働中のリソースを全てクリーンアップします
		/// </summary>
		/// <param name="disposing">
		/// マネージ リソースは破棄する場合 true、破棄しない場合は false
		/// </param>
		protected override void Dispose( bool disposing )
		{
			// Only the managed pass releases components; the finalizer pass skips it and goes
			// straight to the base class.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
        #region Windows フォーム デザイナで生成されたコード
		/// <summary>
        /// デザイナ サポートに必要
		/// このメソッドの内容をコード エディタで変更しないでください
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tpgAboutDB = new System.Windows.Forms.TabPage();
            this.lblMemoDelete = new System.Windows.Forms.Label();
            this.lnkSelectFromDs = new System.Windows.Forms.LinkLabel();
            this.lblTableList = new System.Windows.Forms.Label();
            this.grvTableList = new System.Windows.Forms.DataGridView();
            this.colTableId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtUserId = new System.Windows.Forms.TextBox();
            this.lblUserId = new System.Windows.Forms.Label();
            this.txtDSN = new System.Windows.Forms.TextBox();
            this.lblDSN = new System.Windows.Forms.Label();
            this.tpgAboutAWS = new System.Windows.Forms.TabPage();
            this.nudGeneration = new System.Windows.Forms.NumericUpDown();
            this.txtBucket = new System.Windows.Forms.TextBox();
            this.lblBucket = new System.Windows.Forms.Label();
            this.lblGeneration = new System.Windows.Forms.Label();
            this.txtSecretAccessKey = new System.Windows.Forms.TextBox();
            this.lblSecretAccessKey = new System.Windows.Forms.Label();
            this.txtAccessKey = new System.Windows.Forms.TextBox();
            this.lblAccessKey = new System.Windows.Forms.Label();
            this.tpgAboutSchedule = new System.Windows.Forms.TabPage();
            this.grbSchedule = new System.Windows.Forms.GroupBox();
            this.lblMinute = new System.Windows.Forms.Label();
            this.lblHour = new System.Windows.Forms.Label();
            this.nudMinute = new System.Windows.Forms.NumericUpDown();
            this.nudHour = new System.Windows.Forms.NumericUpDown();
            this.chkSaturday = new System.Windows.Forms.CheckBox();
            this.chkFriday = new System.Windows.Forms.CheckBox();
            this.chkThursday = new System.Windows.Forms.CheckBox();
            this.chkWednesday = new System.Windows.Forms.CheckBox();
            this.chkTuesday = new System.Windows.Forms.CheckBox();
            this.chkMonday = new System.Windows.Forms.CheckBox();
            this.chkSunday = new System.Windows.Forms.CheckBox();
            this.chkSchedule = new System.Windows.Forms.CheckBox();
            this.imlButton = new System.Windows.Forms.ImageList(this.components);
            this.lnkSetup = new System.Windows.Forms.LinkLabel();
            this.lnkCancel = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            this.tabMain.SuspendLayout();
            this.tpgAboutDB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvTableList)).BeginInit();
            this.tpgAboutAWS.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudGeneration)).BeginInit();
            this.tpgAboutSchedule.SuspendLayout();
            this.grbSchedule.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudMinute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHour)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(22, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(188, 38);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.Transparent;
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(482, 48);
            this.panel1.TabIndex = 0;
            // 
            // tabMain
            // 
            this.tabMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabMain.Controls.Add(this.tpgAboutDB);
            this.tabMain.Controls.Add(this.tpgAboutAWS);
            this.tabMain.Controls.Add(this.tpgAboutSchedule);
            this.tabMain.Location = new System.Drawing.Point(12, 61);
            this.tabMain.Name = "tabMain";
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(458, 274);
            this.tabMain.TabIndex = 1;
            // 
            // tpgAboutDB
            // 
            this.tpgAboutDB.Controls.Add(this.lblMemoDelete);
            this.tpgAboutDB.Controls.Add(this.lnkSelectFromDs);
            this.tpgAboutDB.Controls.Add(this.lblTableList);
            this.tpgAboutDB.Controls.Add(this.grvTableList);
            this.tpgAboutDB.Controls.Add(this.txtPassword);
            this.tpgAboutDB.Controls.Add(this.lblPassword);
            this.tpgAboutDB.Controls.Add(this.txtUserId);
            this.tpgAboutDB.Controls.Add(this.lblUserId);
            this.tpgAboutDB.Controls.Add(this.txtDSN);
            this.tpgAboutDB.Controls.Add(this.lblDSN);
            this.tpgAboutDB.Location = new System.Drawing.Point(4, 21);
            this.tpgAboutDB.Name = "tpgAboutDB";
            this.tpgAboutDB.Padding = new System.Windows.Forms.Padding(3);
            this.tpgAboutDB.Size = new System.Drawing.Size(450, 249);
            this.tpgAboutDB.TabIndex = 0;
            this.tpgAboutDB.Text = "データベース 設定";
            this.tpgAboutDB.UseVisualStyleBackColor = true;
            // 
            // lblMemoDelete
            // 
            this.lblMemoDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMemoDelete.Location = new System.Drawing.Point(324, 223);
            this.lblMemoDelete.Name = "lblMemoDelete";
            this.lblMemoDelete.Size = new System.Drawing.Size(112, 12);
            this.lblMemoDelete.TabIndex = 9;
            this.lblMemoDelete.Text = "削除は[delete]キー";
            this.lblMemoDelete.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lnkSelectFromDs
            // 
            this.lnkSelectFromDs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkSelectFromDs.AutoSize = true;
            this.lnkSelectFromDs.Location = new System.Drawing.Point(92, 223);
            this.lnkSelectFromDs.Name = "lnkSelectFromDs";
            this.lnkSelectFromDs.Size = new System.Drawing.Size(126, 12);
            this.lnkSelectFromDs.TabIndex = 8;
            this.lnkSelectFromDs.TabStop = true;
            this.lnkSelectFromDs.Text = "上記データソースより選択";
            this.lnkSelectFromDs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSelectFromDs_LinkClicked);
            // 
            // lblTableList
            // 
            this.lblTableList.Location = new System.Drawing.Point(13, 89);
            this.lblTableList.Name = "lblTableList";
            this.lblTableList.Size = new System.Drawing.Size(73, 16);
            this.lblTableList.TabIndex = 6;
            this.lblTableList.Text = "対象テーブル";
            this.lblTableList.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grvTableList
            // 
            this.grvTableList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grvTableList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grvTableList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colTableId});
            this.grvTableList.Location = new System.Drawing.Point(92, 89);
            this.grvTableList.MultiSelect = false;
            this.grvTableList.Name = "grvTableList";
            this.grvTableList.RowHeadersWidth = 25;
            this.grvTableList.RowTemplate.Height = 21;
            this.grvTableList.Size = new System.Drawing.Size(344, 127);
            this.grvTableList.TabIndex = 7;
            // 
            // colTableId
            // 
            this.colTableId.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colTableId.DataPropertyName = "TableId";
            this.colTableId.HeaderText = "テーブルID";
            this.colTableId.Name = "colTableId";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(92, 64);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(150, 19);
            this.txtPassword.TabIndex = 6;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(13, 65);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(73, 16);
            this.lblPassword.TabIndex = 4;
            this.lblPassword.Text = "パスワード";
            this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtUserId
            // 
            this.txtUserId.Location = new System.Drawing.Point(92, 39);
            this.txtUserId.Name = "txtUserId";
            this.txtUserId.Size = new System.Drawing.Size(150, 19);
            this.txtUserId.TabIndex = 3;
            // 
            // lblUserId
            // 
            this.lblUserId.Location = new System.Drawing.Point(13, 40);
            this.lblUserId.Name = "lblUserId";
            this.lblUserId.Size = new System.Drawing.Size(73, 16);
            this.lblUserId.TabIndex = 2;
            this.lblUserId.Text = "ユーザー";
            this.lblUserId.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtDSN
            // 
            this.txtDSN.Location = new System.Drawing.Point(92, 14);
            this.txtDSN.Name = "txtDSN";
            this.txtDSN.Size = new System.Drawing.Size(150, 19);
            this.txtDSN.TabIndex = 1;
            this.txtDSN.TextChanged += new System.EventHandler(this.txtDSN_TextChanged);
            // 
            // lblDSN
            // 
            this.lblDSN.Location = new System.Drawing.Point(13, 15);
            this.lblDSN.Name = "lblDSN";
            this.lblDSN.Size = new System.Drawing.Size(73, 16);
            this.lblDSN.TabIndex = 0;
            this.lblDSN.Text = "データソース名";
            this.lblDSN.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tpgAboutAWS
            // 
            this.tpgAboutAWS.Controls.Add(this.nudGeneration);
            this.tpgAboutAWS.Controls.Add(this.txtBucket);
            this.tpgAboutAWS.Controls.Add(this.lblBucket);
            this.tpgAboutAWS.Controls.Add(this.lblGeneration);
            this.tpgAboutAWS.Controls.Add(this.txtSecretAccessKey);
            this.tpgAboutAWS.Controls.Add(this.lblSecretAccessKey);
            this.tpgAboutAWS.Controls.Add(this.txtAccessKey);
            this.tpgAboutAWS.Controls.Add(this.lblAccessKey);
            this.tpgAboutAWS.Location = new System.Drawing.Point(4, 21);
            this.tpgAboutAWS.Name = "tpgAboutAWS";
            this.tpgAboutAWS.Padding = new System.Windows.Forms.Padding(3);
            this.tpgAboutAWS.Size = new System.Drawing.Size(450, 249);
            this.tpgAboutAWS.TabIndex = 1;
            this.tpgAboutAWS.Text = "Amazon Web Service 設定";
            this.tpgAboutAWS.UseVisualStyleBackColor = true;
            // 
            // nudGeneration
            // 
            this.nudGeneration.Location = new System.Drawing.Point(124, 102);
            this.nudGeneration.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.nudGeneration.Name = "nudGeneration";
            this.nudGeneration.Size = new System.Drawing.Size(36, 19);
            this.nudGeneration.TabIndex = 6;
            this.nudGeneration.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // txtBucket
            // 
            this.txtBucket.Location = new System.Drawing.Point(125, 76);
            this.txtBucket.Name = "txtBucket";
            this.txtBucket.Size = new System.Drawing.Size(150, 19);
            this.txtBucket.TabIndex = 5;
            // 
            // lblBucket
            // 
            this.lblBucket.Location = new System.Drawing.Point(14, 77);
            this.lblBucket.Name = "lblBucket";
            this.lblBucket.Size = new System.Drawing.Size(110, 16);
            this.lblBucket.TabIndex = 4;
            this.lblBucket.Text = "バケット名";
            this.lblBucket.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblGeneration
            // 
            this.lblGeneration.AutoSize = true;
            this.lblGeneration.Location = new System.Drawing.Point(168, 104);
            this.lblGeneration.Name = "lblGeneration";
            this.lblGeneration.Size = new System.Drawing.Size(226, 12);
            this.lblGeneration.TabIndex = 7;
            this.lblGeneration.Text = "世代前まで「Amazon S3」に保存 （0：無制限）";
            this.lblGeneration.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtSecretAccessKey
            // 
            this.txtSecretAccessKey.Location = new System.Drawing.Point(124, 39);
            this.txtSecretAccessKey.Name = "txtSecretAccessKey";
            this.txtSecretAccessKey.Size = new System.Drawing.Size(311, 19);
            this.txtSecretAccessKey.TabIndex = 3;
            this.txtSecretAccessKey.UseSystemPasswordChar = true;
            // 
            // lblSecretAccessKey
            // 
            this.lblSecretAccessKey.Location = new System.Drawing.Point(13, 40);
            this.lblSecretAccessKey.Name = "lblSecretAccessKey";
            this.lblSecretAccessKey.Size = new System.Drawing.Size(110, 16);
            this.lblSecretAccessKey.TabIndex = 2;
            this.lblSecretAccessKey.Text = "Secret Access Key";
            this.lblSecretAccessKey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtAccessKey
            // 
            this.txtAccessKey.Location = new System.Drawing.Point(124, 14);
            this.txtAccessKey.Name = "txtAccessKey";
            this.txtAccessKey.Size = new System.Drawing.Size(311, 19);
            this.txtAccessKey.TabIndex = 1;
            this.txtAccessKey.UseSystemPasswordChar = true;
            // 
            // lblAccessKey
            // 
            this.lblAccessKey.Location = new System.Drawing.Point(13, 15);
            this.lblAccessKey.Name = "lblAccessKey";
            this.lblAccessKey.Size = new System.Drawing.Size(110, 16);
            this.lblAccessKey.TabIndex = 0;
            this.lblAccessKey.Text = "Access Key";
            this.lblAccessKey.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tpgAboutSchedule
            // 
            this.tpgAboutSchedule.Controls.Add(this.grbSchedule);
            this.tpgAboutSchedule.Controls.Add(this.chkSchedule);
            this.tpgAboutSchedule.Location = new System.Drawing.Point(4, 21);
            this.tpgAboutSchedule.Name = "tpgAboutSchedule";
            this.tpgAboutSchedule.Size = new System.Drawing.Size(450, 249);
            this.tpgAboutSchedule.TabIndex = 2;
            this.tpgAboutSchedule.Text = "スケジュール 設定";
            this.tpgAboutSchedule.UseVisualStyleBackColor = true;
            // 
            // grbSchedule
            // 
            this.grbSchedule.Controls.Add(this.lblMinute);
            this.grbSchedule.Controls.Add(this.lblHour);
            this.grbSchedule.Controls.Add(this.nudMinute);
            this.grbSchedule.Controls.Add(this.nudHour);
            this.grbSchedule.Controls.Add(this.chkSaturday);
            this.grbSchedule.Controls.Add(this.chkFriday);
            this.grbSchedule.Controls.Add(this.chkThursday);
            this.grbSchedule.Controls.Add(this.chkWednesday);
            this.grbSchedule.Controls.Add(this.chkTuesday);
            this.grbSchedule.Controls.Add(this.chkMonday);
            this.grbSchedule.Controls.Add(this.chkSunday);
            this.grbSchedule.Enabled = false;
            this.grbSchedule.Location = new System.Drawing.Point(13, 37);
            this.grbSchedule.Name = "grbSchedule";
            this.grbSchedule.Size = new System.Drawing.Size(423, 77);
            this.grbSchedule.TabIndex = 1;
            this.grbSchedule.TabStop = false;
            // 
            // lblMinute
            // 
            this.lblMinute.AutoSize = true;
            this.lblMinute.Location = new System.Drawing.Point(110, 46);
            this.lblMinute.Name = "lblMinute";
            this.lblMinute.Size = new System.Drawing.Size(17, 12);
            this.lblMinute.TabIndex = 9;
            this.lblMinute.Text = "分";
            // 
            // lblHour
            // 
            this.lblHour.AutoSize = true;
            this.lblHour.Location = new System.Drawing.Point(53, 46);
            this.lblHour.Name = "lblHour";
            this.lblHour.Size = new System.Drawing.Size(17, 12);
            this.lblHour.TabIndex = 8;
            this.lblHour.Text = "時";
            // 
            // nudMinute
            // 
            this.nudMinute.Location = new System.Drawing.Point(72, 44);
            this.nudMinute.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
            this.nudMinute.Name = "nudMinute";
            this.nudMinute.Size = new System.Drawing.Size(36, 19);
            this.nudMinute.TabIndex = 13;
            this.nudMinute.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // nudHour
            // 
            this.nudHour.Location = new System.Drawing.Point(15, 44);
            this.nudHour.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.nudHour.Name = "nudHour";
            this.nudHour.Size = new System.Drawing.Size(36, 19);
            this.nudHour.TabIndex = 7;
            this.nudHour.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // chkSaturday
            // 
            this.chkSaturday.AutoSize = true;
            this.chkSaturday.Location = new System.Drawing.Point(267, 18);
            this.chkSaturday.Name = "chkSaturday";
            this.chkSaturday.Size = new System.Drawing.Size(36, 16);
            this.chkSaturday.TabIndex = 6;
            this.chkSaturday.Text = "土";
            this.chkSaturday.UseVisualStyleBackColor = true;
            // 
            // chkFriday
            // 
            this.chkFriday.AutoSize = true;
            this.chkFriday.Location = new System.Drawing.Point(225, 18);
            this.chkFriday.Name = "chkFriday";
            this.chkFriday.Size = new System.Drawing.Size(36, 16);
            this.chkFriday.TabIndex = 5;
            this.chkFriday.Text = "金";
            this.chkFriday.UseVisualStyleBackColor = true;
            // 
            // chkThursday
            // 
            this.chkThursday.AutoSize = true;
            this.chkThursday.Location = new System.Drawing.Point(183, 18);
            this.chkThursday.Name = "chkThursday";
            this.chkThursday.Size = new System.Drawing.Size(36, 16);
            this.chkThursday.TabIndex = 4;
            this.chkThursday.Text = "木";
            this.chkThursday.UseVisualStyleBackColor = true;
            // 
            // chkWednesday
            // 
            this.chkWednesday.AutoSize = true;
            this.chkWednesday.Location = new System.Drawing.Point(141, 18);
            this.chkWednesday.Name = "chkWednesday";
            this.chkWednesday.Size = new System.Drawing.Size(36, 16);
            this.chkWednesday.TabIndex = 3;
            this.chkWednesday.Text = "水";
            this.chkWednesday.UseVisualStyleBackColor = true;
            // 
            // chkTuesday
            // 
            this.chkTuesday.AutoSize = true;
            this.chkTuesday.Location = new System.Drawing.Point(99, 18);
            this.chkTuesday.Name = "chkTuesday";
            this.chkTuesday.Size = new System.Drawing.Size(36, 16);
            this.chkTuesday.TabIndex = 2;
            this.chkTuesday.Text = "火";
            this.chkTuesday.UseVisualStyleBackColor = true;
            // 
            // chkMonday
            // 
            this.chkMonday.AutoSize = true;
            this.chkMonday.Location = new System.Drawing.Point(57, 18);
            this.chkMonday.Name = "chkMonday";
            this.chkMonday.Size = new System.Drawing.Size(36, 16);
            this.chkMonday.TabIndex = 1;
            this.chkMonday.Text = "月";
            this.chkMonday.UseVisualStyleBackColor = true;
            // 
            // chkSunday
            // 
            this.chkSunday.AutoSize = true;
            this.chkSunday.Location = new System.Drawing.Point(15, 18);
            this.chkSunday.Name = "chkSunday";
            this.chkSunday.Size = new System.Drawing.Size(36, 16);
            this.chkSunday.TabIndex = 0;
            this.chkSunday.Text = "日";
            this.chkSunday.UseVisualStyleBackColor = true;
            // 
            // chkSchedule
            // 
            this.chkSchedule.AutoSize = true;
            this.chkSchedule.Location = new System.Drawing.Point(13, 15);
            this.chkSchedule.Name = "chkSchedule";
            this.chkSchedule.Size = new System.Drawing.Size(192, 16);
            this.chkSchedule.TabIndex = 0;
            this.chkSchedule.Text = "バックアップをスケジュールで起動する";
            this.chkSchedule.UseVisualStyleBackColor = true;
            this.chkSchedule.CheckedChanged += new System.EventHandler(this.chkSchedule_CheckedChanged);
            // 
            // imlButton
            // 
            this.imlButton.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlButton.ImageStream")));
            this.imlButton.TransparentColor = System.Drawing.Color.Transparent;
            this.imlButton.Images.SetKeyName(0, "bckButton.gif");
            this.imlButton.Images.SetKeyName(1, "bckButton_e.gif");
            // 
            // lnkSetup
            // 
            this.lnkSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lnkSetup.BackColor = System.Drawing.Color.Transparent;
            this.lnkSetup.ImageKey = "bckButton.gif";
            this.lnkSetup.ImageList = this.imlButton;
            this.lnkSetup.LinkColor = System.Drawing.SystemColors.ControlText;
            this.lnkSetup.Location = new System.Drawing.Point(12, 345);
            this.lnkSetup.Name = "lnkSetup";
            this.lnkSetup.Size = new System.Drawing.Size(100, 28);
            this.lnkSetup.TabIndex = 2;
            this.lnkSetup.TabStop = true;
            this.lnkSetup.Text = "設定";
            this.lnkSetup.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lnkSetup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSetup_LinkClicked);
            // 
            // lnkCancel
            // 
            this.lnkCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkCancel.BackColor = System.Drawing.Color.Transparent;
            this.lnkCancel.ImageKey = "bckButton_e.gif";
            this.lnkCancel.ImageList = this.imlButton;
            this.lnkCancel.LinkColor = System.Drawing.SystemColors.ControlText;
            this.lnkCancel.Location = new System.Drawing.Point(370, 345);
            this.lnkCancel.Name = "lnkCancel";
            this.lnkCancel.Size = new System.Drawing.Size(100, 28);
            this.lnkCancel.TabIndex = 3;
            this.lnkCancel.TabStop = true;
            this.lnkCancel.Text = "キャンセル";
            this.lnkCancel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lnkCancel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCancel_LinkClicked);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(482, 382);
            this.Controls.Add(this.lnkSetup);
            this.Controls.Add(this.lnkCancel);
            this.Controls.Add(this.tabMain);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DB Backup S3 設定";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.tabMain.ResumeLayout(false);
            this.tpgAboutDB.ResumeLayout(false);
            this.tpgAboutDB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grvTableList)).EndInit();
            this.tpgAboutAWS.ResumeLayout(false);
            this.tpgAboutAWS.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudGeneration)).EndInit();
            this.tpgAboutSchedule.ResumeLayout(false);
            this.tpgAboutSchedule.PerformLayout();
            this.grbSchedule.ResumeLayout(false);
            this.grbSchedule.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudMinute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHour)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>コンストラクション
		/// </summary>
		public MainForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		#region コントロールイベント
		/// <summary>
		/// Any exception from GetXml is discarded, so fields assigned before the failure keep their
		/// loaded values and the rest keep designer defaults.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				GetXml();
			}
			catch{}
		}

		/// <summary>
		/// Any change to the data source name drops the current table list and binds a freshly
		/// initialised table, because tables chosen for one source need not exist in another.
		/// </summary>
		private void txtDSN_TextChanged(object sender, System.EventArgs e)
		{
			XmlConfig myXmlConfig = new XmlConfig();
			myXmlConfig.InitXml();
			grvTableList.DataSource = myXmlConfig.XmlTable;
		}

		private void lnkSelectFromDs_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// For example DSN "sales" and user "backup" give "DSN=sales;UID=backup;PWD="
				// followed by the password text.
				StringBuilder sbBuffer = new StringBuilder();
				sbBuffer.Append("DSN=");
				sbBuffer.Append(StringUtils.Parse(txtDSN.Text));
				sbBuffer.Append(";UID=");
				sbBuffer.Append(StringUtils.Parse(txtUserId.Text));
				sbBuffer.Append(";PWD=");
				sbBuffer.Append(StringUtils.Parse(txtPassword.Text));

				SubFormTableSelect myForm = new SubFormTableSelect();
				if(!myForm.SetDefault(sbBuffer.ToString()))
				{
					MessageBox.Show("データソースよりテーブルは取得できませんでした", "警告", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				// The current list goes to the dialog before it opens; the cast requires the grid
				// to be bound to a DataTable, which every assignment in this form supplies from
				// XmlTable or the dialog.
				if(grvTableList.DataSource != null)
					myForm.SetCheckedTable((System.Data.DataTable)grvTableList.DataSource);

				// Cancelling the dialog leaves the existing list untouched; only OK replaces the
				// grid binding.
				if(myForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;

				grvTableList.DataSource = myForm.GetCheckedTable();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);	
			}
		}

		private void chkSchedule_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkSchedule.Checked)
			{
				grbSchedule.Enabled = true;
			}
			else
			{
				// Clearing days and time while disabled keeps hidden values from surviving a later
				// re-check; SetXml ignores them anyway when the box is off.
				grbSchedule.Enabled = false;
				chkSunday.Checked = false;
				chkMonday.Checked = false;
				chkTuesday.Checked = false;
				chkWednesday.Checked = false;
				chkThursday.Checked = false;
				chkFriday.Checked = false;
				chkSaturday.Checked = false;
				nudHour.Value = 0;
				nudMinute.Value = 0;
			}
		}

		private void lnkSetup_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Validation and confirmation come first so nothing is written unless both pass.
			if(!InputCheck())
				return;

			if(MessageBox.Show("よろしいですか？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				return;

			try
			{
				// The form is disabled because the save and the service restart block this thread,
				// for up to 30 seconds per wait.
				this.Enabled = false;
				SetXml();
				// A failed restart only warns: the file is already written, so the success message
				// and Close still follow.
				if(!ControlService())
					MessageBox.Show("「Db Backup S3 Service」の再起動が失敗しました", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				MessageBox.Show("設定は成功しました", "確認", MessageBoxButtons.OK, MessageBoxIcon.Information);
				Close();
			}
			catch(Exception exp)
			{
				// On a save failure the form stays open with the user's input intact; finally
				// re-enables it in every path.
				MessageBox.Show(exp.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				this.Enabled = true;
			}
		}

		private void lnkCancel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Close();
		}
		#endregion

		#region プライベートメソッド
		private void GetXml()
		{
			tabMain.SelectedIndex = 0;
			XmlConfig myXmlConfig = new XmlConfig();
			// Reads the same path SetXml writes; Rows[0] throws if the main table has no row,
			// which the Load handler absorbs.
			myXmlConfig.GetXml(Application.StartupPath + @"\DbBackupS3.xml");

			System.Data.DataRow myRow = myXmlConfig.XmlMain.Rows[0];
			// Setting the DSN text fires txtDSN_TextChanged and rebinds the grid to an empty
			// config, which is why the loaded table list is bound only at the end.
			txtDSN.Text = StringUtils.Parse(myRow["DataSource"]);
			txtUserId.Text = StringUtils.Parse(myRow["UserId"]);
			txtPassword.Text = StringUtils.Parse(myRow["Password"]);
			txtAccessKey.Text = StringUtils.Parse(myRow["AccessKeyId"]);
			txtSecretAccessKey.Text = StringUtils.Parse(myRow["SecretAccessKeyId"]);
			txtBucket.Text = StringUtils.Parse(myRow["Bucket"]);
			// NumericUpDown rejects values outside 0 to 99 with an exception, ending the load at
			// this point.
			nudGeneration.Value = NumberUtils.ParseInt(myRow["Generation"]);

			// Every schedule control is reset before the flags are read, so only values with a
			// stored flag of 1 end up checked.
			chkSchedule.Checked = false;
			chkSunday.Checked = false;
			chkMonday.Checked = false;
			chkTuesday.Checked = false;
			chkWednesday.Checked = false;
			chkThursday.Checked = false;
			chkFriday.Checked = false;
			chkSaturday.Checked = false;
			nudHour.Value = 0;
			nudMinute.Value = 0;
			if(NumberUtils.ParseInt(myRow["Schedule"]) == 1)
			{
				chkSchedule.Checked = true;
				if(NumberUtils.ParseInt(myRow["Sunday"]) == 1)
					chkSunday.Checked = true;
				if(NumberUtils.ParseInt(myRow["Monday"]) == 1)
					chkMonday.Checked = true;
				if(NumberUtils.ParseInt(myRow["Tuesday"]) == 1)
					chkTuesday.Checked = true;
				if(NumberUtils.ParseInt(myRow["Wednesday"]) == 1)
					chkWednesday.Checked = true;
				if(NumberUtils.ParseInt(myRow["Thursday"]) == 1)
					chkThursday.Checked = true;
				if(NumberUtils.ParseInt(myRow["Friday"]) == 1)
					chkFriday.Checked = true;
				if(NumberUtils.ParseInt(myRow["Saturday"]) == 1)
					chkSaturday.Checked = true;
				// Hour and Minute are read only when Schedule is 1; SetXml stores -1 otherwise,
				// which nudHour and nudMinute would refuse.
				nudHour.Value = NumberUtils.ParseInt(myRow["Hour"]);
				nudMinute.Value = NumberUtils.ParseInt(myRow["Minute"]);
			}

			grvTableList.DataSource = myXmlConfig.XmlTable;
		}

		/// <summary>
		/// Fields are checked in tab order; on failure the tab holding the field is selected and
		/// the field focused. Password and bucket may be empty.
		/// </summary>
		private bool InputCheck()
		{
			if(string.IsNullOrEmpty(txtDSN.Text))
			{
				tabMain.SelectedIndex = 0;
				MessageBox.Show(lblDSN.Text + "が正しく入力されていません", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtDSN.Focus();
				return false;
			}
			if(string.IsNullOrEmpty(txtUserId.Text))
			{
				tabMain.SelectedIndex = 0;
				MessageBox.Show(lblUserId.Text + "が正しく入力されていません", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtUserId.Focus();
				return false;
			}
			// The grid keeps a placeholder row for new entries, so a count of 1 means no table has
			// been entered.
			if(grvTableList.Rows.Count <= 1)
			{
				tabMain.SelectedIndex = 0;
				MessageBox.Show(lblTableList.Text + "が正しく入力されていません", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				grvTableList.Focus();
				return false;
			}

			if(string.IsNullOrEmpty(txtAccessKey.Text))
			{
				tabMain.SelectedIndex = 1;
				MessageBox.Show(lblAccessKey.Text + "が正しく入力されていません", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtAccessKey.Focus();
				return false;
			}
			if(string.IsNullOrEmpty(txtSecretAccessKey.Text))
			{
				tabMain.SelectedIndex = 1;
				MessageBox.Show(lblSecretAccessKey.Text + "が正しく入力されていません", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				txtSecretAccessKey.Focus();
				return false;
			}
			return true;
		}

		private void SetXml()
		{
			// A fresh config is built rather than editing the loaded one, so the saved file holds
			// only what the form now shows.
			XmlConfig myXmlConfig = new XmlConfig();
			myXmlConfig.InitXml();

			System.Data.DataRow myRow = myXmlConfig.XmlMain.NewRow();
			// The verbatim literal is one double-quote character, and the separator below is the
			// two characters backslash and t, not a tab.
			myRow["Quotation"] = @"""";
			myRow["ColSeparator"] = @"\t";
			myRow["DataSource"] = StringUtils.Parse(txtDSN.Text);
			myRow["UserId"] = StringUtils.Parse(txtUserId.Text);
			myRow["Password"] = StringUtils.Parse(txtPassword.Text);
			myRow["AccessKeyId"] = StringUtils.Parse(txtAccessKey.Text);
			myRow["SecretAccessKeyId"] = StringUtils.Parse(txtSecretAccessKey.Text);
			myRow["Bucket"] = StringUtils.Parse(txtBucket.Text);
			myRow["Generation"] = NumberUtils.ParseInt(nudGeneration.Value);
			myRow["Schedule"] = 0;
			myRow["Sunday"] = 0;
			myRow["Monday"] = 0;
			myRow["Tuesday"] = 0;
			myRow["Wednesday"] = 0;
			myRow["Thursday"] = 0;
			myRow["Friday"] = 0;
			myRow["Saturday"] = 0;
			// With scheduling off, every day is 0 and both time fields are -1; with it on, for
			// example Monday at 2:30 stores Schedule 1, Monday 1 and Hour 2, Minute 30.
			myRow["Hour"] = -1;
			myRow["Minute"] = -1;
			if(chkSchedule.Checked)
			{
				myRow["Schedule"] = 1;
				if(chkSunday.Checked)
					myRow["Sunday"] = 1;
				if(chkMonday.Checked)
					myRow["Monday"] = 1;
				if(chkTuesday.Checked)
					myRow["Tuesday"] = 1;
				if(chkWednesday.Checked)
					myRow["Wednesday"] = 1;
				if(chkThursday.Checked)
					myRow["Thursday"] = 1;
				if(chkFriday.Checked)
					myRow["Friday"] = 1;
				if(chkSaturday.Checked)
					myRow["Saturday"] = 1;
				myRow["Hour"] = nudHour.Value;
				myRow["Minute"] = nudMinute.Value;
			}
			myXmlConfig.XmlMain.Rows.Add(myRow);

			foreach(System.Windows.Forms.DataGridViewRow myGridRow in grvTableList.Rows)
			{
				// The placeholder row for new entries is skipped so it never becomes an empty
				// table entry.
				if(myGridRow.IsNewRow == false)
				{
					myRow = myXmlConfig.XmlTable.NewRow();
					myRow["TableId"] = StringUtils.Parse(myGridRow.Cells["colTableId"].Value);
					myXmlConfig.XmlTable.Rows.Add(myRow);
				}
			}

			myXmlConfig.SetXml(Application.StartupPath + @"\DbBackupS3.xml");
		}

		/// <summary>
		/// サービスを再起動します
		/// </summary>
		private bool ControlService()
		{
			try
			{
    			// Targets the service by this exact name on the local machine, given as ".".
    			using (System.ServiceProcess.ServiceController ctrl1 = 
            		new System.ServiceProcess.ServiceController(@"Db Backup S3 Service",
                	"."))
				{
					// A stopped service is just started; a running one must reach Stopped before
					// Start is called.
					if(ctrl1.Status == ServiceControllerStatus.Running && ctrl1.CanStop)
			        {
						ctrl1.Stop();
                		// WaitForStatus blocks this thread until the status is reached, or throws
                		// after 30 seconds, and this method returns false.
                		ctrl1.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
					}
					ctrl1.Start();
                	ctrl1.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));
				}
				return true;
			}
			catch
			{
				// Any failure, such as a missing service, refused access or a timeout, becomes
				// false and the caller shows a warning.
				return false;
			}
		}
		#endregion
	}
}
