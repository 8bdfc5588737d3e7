namespace RentRoomVs2026_01.Forms
{
    partial class frm_main
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frm_main));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.data_0_toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.data_1_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.data_2_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.data_3_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.data_4_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.data_5_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.data_6_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.report_0_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.report_1_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.report_2_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.report_3_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.report_4_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorBill = new System.Windows.Forms.ToolStripSeparator();
            this.rpt_bill1_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rpt_bill2_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rpt_bill3_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setting_0_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setting_1_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setting_2_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setting_3_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.data_1_toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.data_2_toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.data_3_toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.data_4_toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.data_5_toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.setting_1_toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lbl_servername = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lbl_level = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lbl_loginBy = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel9 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lbl_databaseName = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lbl_version = new System.Windows.Forms.ToolStripStatusLabel();
            this.bts_save = new System.Windows.Forms.ToolStripStatusLabel();
            this.bts_delete = new System.Windows.Forms.ToolStripStatusLabel();
            this.bts_weight = new System.Windows.Forms.ToolStripStatusLabel();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.data_0_toolStripMenuItem1,
            this.report_0_ToolStripMenuItem,
            this.setting_0_ToolStripMenuItem,
            this.toolStripMenuItem1});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1165, 24);
            this.menuStrip1.TabIndex = 8;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // data_0_toolStripMenuItem1
            // 
            this.data_0_toolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.data_1_ToolStripMenuItem,
            this.data_2_ToolStripMenuItem,
            this.data_3_ToolStripMenuItem,
            this.data_4_ToolStripMenuItem,
            this.toolStripSeparator1,
            this.data_5_ToolStripMenuItem,
            this.data_6_ToolStripMenuItem});
            this.data_0_toolStripMenuItem1.Name = "data_0_toolStripMenuItem1";
            this.data_0_toolStripMenuItem1.Size = new System.Drawing.Size(75, 20);
            this.data_0_toolStripMenuItem1.Text = "จัดการข้อมูล";
            // 
            // data_1_ToolStripMenuItem
            // 
            this.data_1_ToolStripMenuItem.Name = "data_1_ToolStripMenuItem";
            this.data_1_ToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.data_1_ToolStripMenuItem.Text = "ห้องพัก";
            this.data_1_ToolStripMenuItem.Click += new System.EventHandler(this.data_1_ToolStripMenuItem_Click);
            // 
            // data_2_ToolStripMenuItem
            // 
            this.data_2_ToolStripMenuItem.Name = "data_2_ToolStripMenuItem";
            this.data_2_ToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.data_2_ToolStripMenuItem.Text = "ประเภทห้อง";
            this.data_2_ToolStripMenuItem.Click += new System.EventHandler(this.data_2_ToolStripMenuItem_Click);
            // 
            // data_3_ToolStripMenuItem
            // 
            this.data_3_ToolStripMenuItem.Name = "data_3_ToolStripMenuItem";
            this.data_3_ToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.data_3_ToolStripMenuItem.Text = "ผู้เช่า";
            this.data_3_ToolStripMenuItem.Click += new System.EventHandler(this.data_3_ToolStripMenuItem_Click);
            // 
            // data_4_ToolStripMenuItem
            // 
            this.data_4_ToolStripMenuItem.Name = "data_4_ToolStripMenuItem";
            this.data_4_ToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.data_4_ToolStripMenuItem.Text = "สัญญาเช่า";
            this.data_4_ToolStripMenuItem.Click += new System.EventHandler(this.data_4_ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(128, 6);
            // 
            // data_5_ToolStripMenuItem
            // 
            this.data_5_ToolStripMenuItem.Name = "data_5_ToolStripMenuItem";
            this.data_5_ToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.data_5_ToolStripMenuItem.Text = "บิล/ค่าใช้ชีพ";
            this.data_5_ToolStripMenuItem.Click += new System.EventHandler(this.data_5_ToolStripMenuItem_Click);
            // 
            // data_6_ToolStripMenuItem
            // 
            this.data_6_ToolStripMenuItem.Name = "data_6_ToolStripMenuItem";
            this.data_6_ToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.data_6_ToolStripMenuItem.Text = "ผู้ใช้งาน";
            this.data_6_ToolStripMenuItem.Click += new System.EventHandler(this.data_6_ToolStripMenuItem_Click);
            // 
            // report_0_ToolStripMenuItem
            // 
            this.report_0_ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.report_1_ToolStripMenuItem,
            this.report_2_ToolStripMenuItem,
            this.toolStripSeparator3,
            this.report_3_ToolStripMenuItem,
            this.report_4_ToolStripMenuItem,
            this.toolStripSeparatorBill,
            this.rpt_bill1_ToolStripMenuItem,
            this.rpt_bill2_ToolStripMenuItem,
            this.rpt_bill3_ToolStripMenuItem});
            this.report_0_ToolStripMenuItem.Name = "report_0_ToolStripMenuItem";
            this.report_0_ToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.report_0_ToolStripMenuItem.Text = "รายงาน";
            // 
            // report_1_ToolStripMenuItem
            // 
            this.report_1_ToolStripMenuItem.Name = "report_1_ToolStripMenuItem";
            this.report_1_ToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.report_1_ToolStripMenuItem.Text = "รายงานผู้เช่า";
            // 
            // report_2_ToolStripMenuItem
            // 
            this.report_2_ToolStripMenuItem.Name = "report_2_ToolStripMenuItem";
            this.report_2_ToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.report_2_ToolStripMenuItem.Text = "ดูภาพจากการชั่ง";
            this.report_2_ToolStripMenuItem.Visible = false;
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(182, 6);
            this.toolStripSeparator3.Visible = false;
            // 
            // report_3_ToolStripMenuItem
            // 
            this.report_3_ToolStripMenuItem.Name = "report_3_ToolStripMenuItem";
            this.report_3_ToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.report_3_ToolStripMenuItem.Text = "สรุปรายงานรถค้างชั่ง";
            this.report_3_ToolStripMenuItem.Visible = false;
            // 
            // report_4_ToolStripMenuItem
            // 
            this.report_4_ToolStripMenuItem.Name = "report_4_ToolStripMenuItem";
            this.report_4_ToolStripMenuItem.Size = new System.Drawing.Size(185, 22);
            this.report_4_ToolStripMenuItem.Text = "สรุปรายงานรถชั่งครบแล้ว";
            this.report_4_ToolStripMenuItem.Visible = false;
            // 
            // toolStripSeparatorBill
            // 
            this.toolStripSeparatorBill.Name = "toolStripSeparatorBill";
            this.toolStripSeparatorBill.Size = new System.Drawing.Size(182, 6);
            // 
            // rpt_bill1_ToolStripMenuItem
            // 
            this.rpt_bill1_ToolStripMenuItem.Name = "rpt_bill1_ToolStripMenuItem";
            this.rpt_bill1_ToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
            this.rpt_bill1_ToolStripMenuItem.Text = "ใบแจ้งหนี้/บิลรายห้อง";
            // 
            // rpt_bill2_ToolStripMenuItem
            // 
            this.rpt_bill2_ToolStripMenuItem.Name = "rpt_bill2_ToolStripMenuItem";
            this.rpt_bill2_ToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
            this.rpt_bill2_ToolStripMenuItem.Text = "รายงานสรุปบิลทุกห้อง (ตามงวด)";
            // 
            // rpt_bill3_ToolStripMenuItem
            // 
            this.rpt_bill3_ToolStripMenuItem.Name = "rpt_bill3_ToolStripMenuItem";
            this.rpt_bill3_ToolStripMenuItem.Size = new System.Drawing.Size(220, 22);
            this.rpt_bill3_ToolStripMenuItem.Text = "รายงานสรุปรายรับรายจ่าย";
            // 
            // setting_0_ToolStripMenuItem
            // 
            this.setting_0_ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.setting_1_ToolStripMenuItem,
            this.setting_2_ToolStripMenuItem,
            this.setting_3_ToolStripMenuItem,
            this.toolStripSeparator2});
            this.setting_0_ToolStripMenuItem.Name = "setting_0_ToolStripMenuItem";
            this.setting_0_ToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
            this.setting_0_ToolStripMenuItem.Text = "ตั้งค่าระบบ";
            // 
            // setting_1_ToolStripMenuItem
            // 
            this.setting_1_ToolStripMenuItem.Name = "setting_1_ToolStripMenuItem";
            this.setting_1_ToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.setting_1_ToolStripMenuItem.Text = "อัตราค่าใช้ชีพ";
            this.setting_1_ToolStripMenuItem.Click += new System.EventHandler(this.setting_1_ToolStripMenuItem_Click);
            // 
            // setting_2_ToolStripMenuItem
            // 
            this.setting_2_ToolStripMenuItem.Name = "setting_2_ToolStripMenuItem";
            this.setting_2_ToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.setting_2_ToolStripMenuItem.Text = "ออกจากระบบ";
            this.setting_2_ToolStripMenuItem.Click += new System.EventHandler(this.setting_2_ToolStripMenuItem_Click);
            // 
            // setting_3_ToolStripMenuItem
            // 
            this.setting_3_ToolStripMenuItem.Name = "setting_3_ToolStripMenuItem";
            this.setting_3_ToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.setting_3_ToolStripMenuItem.Text = "ออกจากโปรแกรม";
            this.setting_3_ToolStripMenuItem.Click += new System.EventHandler(this.setting_3_ToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(177, 6);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(94, 20);
            this.toolStripMenuItem1.Text = "เกี่ยวกับโปรแกรม";
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.data_1_toolStripButton1,
            this.data_2_toolStripButton1,
            this.data_3_toolStripButton1,
            this.data_4_toolStripButton1,
            this.data_5_toolStripButton1,
            this.setting_1_toolStripButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 24);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1165, 25);
            this.toolStrip1.TabIndex = 9;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // data_1_toolStripButton1
            // 
            this.data_1_toolStripButton1.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.data_1_toolStripButton1.ForeColor = System.Drawing.Color.Navy;
            this.data_1_toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.data_1_toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.data_1_toolStripButton1.Name = "data_1_toolStripButton1";
            this.data_1_toolStripButton1.Size = new System.Drawing.Size(47, 22);
            this.data_1_toolStripButton1.Text = "ห้องพัก";
            this.data_1_toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // data_2_toolStripButton1
            // 
            this.data_2_toolStripButton1.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.data_2_toolStripButton1.ForeColor = System.Drawing.Color.Navy;
            this.data_2_toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.data_2_toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.data_2_toolStripButton1.Name = "data_2_toolStripButton1";
            this.data_2_toolStripButton1.Size = new System.Drawing.Size(69, 22);
            this.data_2_toolStripButton1.Text = "ประเภทห้อง";
            this.data_2_toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // data_3_toolStripButton1
            // 
            this.data_3_toolStripButton1.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.data_3_toolStripButton1.ForeColor = System.Drawing.Color.Navy;
            this.data_3_toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.data_3_toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.data_3_toolStripButton1.Name = "data_3_toolStripButton1";
            this.data_3_toolStripButton1.Size = new System.Drawing.Size(38, 22);
            this.data_3_toolStripButton1.Text = "ผู้เช่า";
            this.data_3_toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // data_4_toolStripButton1
            // 
            this.data_4_toolStripButton1.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.data_4_toolStripButton1.ForeColor = System.Drawing.Color.Navy;
            this.data_4_toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.data_4_toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.data_4_toolStripButton1.Name = "data_4_toolStripButton1";
            this.data_4_toolStripButton1.Size = new System.Drawing.Size(65, 22);
            this.data_4_toolStripButton1.Text = "สัญญาเช่า";
            this.data_4_toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // data_5_toolStripButton1
            // 
            this.data_5_toolStripButton1.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.data_5_toolStripButton1.ForeColor = System.Drawing.Color.Navy;
            this.data_5_toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.data_5_toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.data_5_toolStripButton1.Name = "data_5_toolStripButton1";
            this.data_5_toolStripButton1.Size = new System.Drawing.Size(74, 22);
            this.data_5_toolStripButton1.Text = "บิลค่าใช้จ่าย";
            this.data_5_toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // setting_1_toolStripButton1
            // 
            this.setting_1_toolStripButton1.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.setting_1_toolStripButton1.ForeColor = System.Drawing.Color.Navy;
            this.setting_1_toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.setting_1_toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.setting_1_toolStripButton1.Name = "setting_1_toolStripButton1";
            this.setting_1_toolStripButton1.Size = new System.Drawing.Size(87, 22);
            this.setting_1_toolStripButton1.Text = "อัตราค่าใช้จ่าย";
            this.setting_1_toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.lbl_servername,
            this.toolStripStatusLabel3,
            this.lbl_level,
            this.toolStripStatusLabel2,
            this.lbl_loginBy,
            this.toolStripStatusLabel9,
            this.lbl_databaseName,
            this.toolStripStatusLabel4,
            this.lbl_version,
            this.bts_save,
            this.bts_delete,
            this.bts_weight});
            this.statusStrip1.Location = new System.Drawing.Point(0, 551);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1165, 22);
            this.statusStrip1.TabIndex = 10;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(45, 17);
            this.toolStripStatusLabel1.Text = "Server :";
            // 
            // lbl_servername
            // 
            this.lbl_servername.Name = "lbl_servername";
            this.lbl_servername.Size = new System.Drawing.Size(52, 17);
            this.lbl_servername.Text = "---------";
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(40, 17);
            this.toolStripStatusLabel3.Text = "Level :";
            // 
            // lbl_level
            // 
            this.lbl_level.Name = "lbl_level";
            this.lbl_level.Size = new System.Drawing.Size(52, 17);
            this.lbl_level.Text = "---------";
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(59, 17);
            this.toolStripStatusLabel2.Text = "Login By :";
            // 
            // lbl_loginBy
            // 
            this.lbl_loginBy.Name = "lbl_loginBy";
            this.lbl_loginBy.Size = new System.Drawing.Size(52, 17);
            this.lbl_loginBy.Text = "---------";
            // 
            // toolStripStatusLabel9
            // 
            this.toolStripStatusLabel9.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.toolStripStatusLabel9.Name = "toolStripStatusLabel9";
            this.toolStripStatusLabel9.Size = new System.Drawing.Size(61, 17);
            this.toolStripStatusLabel9.Text = "Database :";
            // 
            // lbl_databaseName
            // 
            this.lbl_databaseName.Name = "lbl_databaseName";
            this.lbl_databaseName.Size = new System.Drawing.Size(52, 17);
            this.lbl_databaseName.Text = "---------";
            // 
            // toolStripStatusLabel4
            // 
            this.toolStripStatusLabel4.Name = "toolStripStatusLabel4";
            this.toolStripStatusLabel4.Size = new System.Drawing.Size(546, 17);
            this.toolStripStatusLabel4.Spring = true;
            // 
            // lbl_version
            // 
            this.lbl_version.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lbl_version.ForeColor = System.Drawing.Color.Teal;
            this.lbl_version.Name = "lbl_version";
            this.lbl_version.Size = new System.Drawing.Size(63, 17);
            this.lbl_version.Text = "lbl_version";
            this.lbl_version.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // bts_save
            // 
            this.bts_save.ForeColor = System.Drawing.Color.Blue;
            this.bts_save.Name = "bts_save";
            this.bts_save.Size = new System.Drawing.Size(33, 17);
            this.bts_save.Text = "SAVE";
            // 
            // bts_delete
            // 
            this.bts_delete.ForeColor = System.Drawing.Color.Red;
            this.bts_delete.Name = "bts_delete";
            this.bts_delete.Size = new System.Drawing.Size(45, 17);
            this.bts_delete.Text = "DELETE";
            // 
            // bts_weight
            // 
            this.bts_weight.Name = "bts_weight";
            this.bts_weight.Size = new System.Drawing.Size(50, 17);
            this.bts_weight.Text = "WEIGHT";
            // 
            // frm_main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gray;
            this.ClientSize = new System.Drawing.Size(1165, 573);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = LoadMainFormIcon(resources);
            this.IsMdiContainer = true;
            this.Name = "frm_main";
            this.Text = "เมนูหลัก";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_main_FormClosing);
            this.Load += new System.EventHandler(this.frm_main_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem data_0_toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem data_1_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem data_2_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem data_3_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem data_4_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem data_5_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem data_6_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem report_0_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem report_1_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem report_2_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem report_3_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem report_4_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorBill;
        private System.Windows.Forms.ToolStripMenuItem rpt_bill1_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rpt_bill2_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem rpt_bill3_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setting_0_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setting_1_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setting_2_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setting_3_ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton data_1_toolStripButton1;
        private System.Windows.Forms.ToolStripButton data_2_toolStripButton1;
        private System.Windows.Forms.ToolStripButton data_3_toolStripButton1;
        private System.Windows.Forms.ToolStripButton data_4_toolStripButton1;
        private System.Windows.Forms.ToolStripButton data_5_toolStripButton1;
        private System.Windows.Forms.ToolStripButton setting_1_toolStripButton1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripStatusLabel lbl_servername;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private System.Windows.Forms.ToolStripStatusLabel lbl_level;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private System.Windows.Forms.ToolStripStatusLabel lbl_loginBy;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel9;
        private System.Windows.Forms.ToolStripStatusLabel lbl_databaseName;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel4;
        private System.Windows.Forms.ToolStripStatusLabel lbl_version;
        private System.Windows.Forms.ToolStripStatusLabel bts_save;
        private System.Windows.Forms.ToolStripStatusLabel bts_delete;
        private System.Windows.Forms.ToolStripStatusLabel bts_weight;
    }
}
