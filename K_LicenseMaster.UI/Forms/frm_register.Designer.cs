namespace K_LicenseMaster.UI.Forms
{
    partial class frm_register
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lbl_title;
        private System.Windows.Forms.Label lbl_machineId;
        private System.Windows.Forms.TextBox txc_machineId;
        private System.Windows.Forms.Button bt_copy;
        private System.Windows.Forms.Label lbl_key;
        private System.Windows.Forms.TextBox txc_licenseKey;
        private System.Windows.Forms.Button bt_register;
        private System.Windows.Forms.Button bt_cancel;
        private System.Windows.Forms.Button bt_trial;
        private System.Windows.Forms.Label lbl_trialInfo;
        private System.Windows.Forms.Button bt_qr;
        private System.Windows.Forms.Label lbl_status;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbl_title = new System.Windows.Forms.Label();
            this.lbl_machineId = new System.Windows.Forms.Label();
            this.txc_machineId = new System.Windows.Forms.TextBox();
            this.bt_copy = new System.Windows.Forms.Button();
            this.lbl_key = new System.Windows.Forms.Label();
            this.txc_licenseKey = new System.Windows.Forms.TextBox();
            this.bt_register = new System.Windows.Forms.Button();
            this.bt_cancel = new System.Windows.Forms.Button();
            this.bt_trial = new System.Windows.Forms.Button();
            this.lbl_trialInfo = new System.Windows.Forms.Label();
            this.bt_qr = new System.Windows.Forms.Button();
            this.lbl_status = new System.Windows.Forms.Label();
            this.SuspendLayout();

            // lbl_title
            this.lbl_title.Location = new System.Drawing.Point(0, 15);
            this.lbl_title.Size = new System.Drawing.Size(460, 26);
            this.lbl_title.Text = "ลงทะเบียนโปรแกรม";
            this.lbl_title.Font = new System.Drawing.Font("Tahoma", 13f, System.Drawing.FontStyle.Bold);
            this.lbl_title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // lbl_machineId
            this.lbl_machineId.AutoSize = true;
            this.lbl_machineId.Location = new System.Drawing.Point(20, 55);
            this.lbl_machineId.Text = "รหัสเครื่อง (Machine ID) :";
            this.lbl_machineId.Font = new System.Drawing.Font("Tahoma", 10f);

            // txc_machineId
            this.txc_machineId.Location = new System.Drawing.Point(20, 75);
            this.txc_machineId.Size = new System.Drawing.Size(300, 26);
            this.txc_machineId.ReadOnly = true;
            this.txc_machineId.Font = new System.Drawing.Font("Courier New", 12f, System.Drawing.FontStyle.Bold);
            this.txc_machineId.BackColor = System.Drawing.Color.LightYellow;
            this.txc_machineId.Name = "txc_machineId";
            this.txc_machineId.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;

            // bt_copy
            this.bt_copy.Location = new System.Drawing.Point(330, 74);
            this.bt_copy.Size = new System.Drawing.Size(50, 28);
            this.bt_copy.Text = "คัดลอก";
            this.bt_copy.Font = new System.Drawing.Font("Tahoma", 9f);
            this.bt_copy.Name = "bt_copy";
            this.bt_copy.Click += new System.EventHandler(this.bt_copy_Click);

            // bt_qr
            this.bt_qr.Location = new System.Drawing.Point(388, 74);
            this.bt_qr.Size = new System.Drawing.Size(52, 28);
            this.bt_qr.Text = "QR";
            this.bt_qr.Font = new System.Drawing.Font("Tahoma", 9f, System.Drawing.FontStyle.Bold);
            this.bt_qr.BackColor = System.Drawing.Color.DimGray;
            this.bt_qr.ForeColor = System.Drawing.Color.White;
            this.bt_qr.Name = "bt_qr";
            this.bt_qr.Click += new System.EventHandler(this.bt_qr_Click);

            // lbl_key
            this.lbl_key.AutoSize = true;
            this.lbl_key.Location = new System.Drawing.Point(20, 115);
            this.lbl_key.Text = "License Key :";
            this.lbl_key.Font = new System.Drawing.Font("Tahoma", 10f);

            // txc_licenseKey
            this.txc_licenseKey.Location = new System.Drawing.Point(20, 135);
            this.txc_licenseKey.Size = new System.Drawing.Size(300, 26);
            this.txc_licenseKey.Font = new System.Drawing.Font("Courier New", 12f);
            this.txc_licenseKey.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txc_licenseKey.Name = "txc_licenseKey";
            this.txc_licenseKey.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;

            // bt_register
            this.bt_register.Location = new System.Drawing.Point(20, 175);
            this.bt_register.Size = new System.Drawing.Size(140, 34);
            this.bt_register.Text = "ลงทะเบียน";
            this.bt_register.Font = new System.Drawing.Font("Tahoma", 10f, System.Drawing.FontStyle.Bold);
            this.bt_register.BackColor = System.Drawing.Color.SteelBlue;
            this.bt_register.ForeColor = System.Drawing.Color.White;
            this.bt_register.Name = "bt_register";
            this.bt_register.Click += new System.EventHandler(this.bt_register_Click);

            // bt_cancel
            this.bt_cancel.Location = new System.Drawing.Point(295, 175);
            this.bt_cancel.Size = new System.Drawing.Size(140, 34);
            this.bt_cancel.Text = "ออกจากโปรแกรม";
            this.bt_cancel.Font = new System.Drawing.Font("Tahoma", 9f);
            this.bt_cancel.Name = "bt_cancel";
            this.bt_cancel.Click += new System.EventHandler(this.bt_cancel_Click);

            // --- Trial controls ---
            // bt_trial
            this.bt_trial.Location = new System.Drawing.Point(20, 220);
            this.bt_trial.Size = new System.Drawing.Size(420, 36);
            this.bt_trial.Text = "ทดลองใช้งาน 15 วัน";
            this.bt_trial.Font = new System.Drawing.Font("Tahoma", 11f, System.Drawing.FontStyle.Bold);
            this.bt_trial.BackColor = System.Drawing.Color.ForestGreen;
            this.bt_trial.ForeColor = System.Drawing.Color.White;
            this.bt_trial.Name = "bt_trial";
            this.bt_trial.Visible = false;
            this.bt_trial.Click += new System.EventHandler(this.bt_trial_Click);

            // lbl_trialInfo
            this.lbl_trialInfo.Location = new System.Drawing.Point(20, 220);
            this.lbl_trialInfo.Size = new System.Drawing.Size(420, 36);
            this.lbl_trialInfo.Text = "";
            this.lbl_trialInfo.Font = new System.Drawing.Font("Tahoma", 10f, System.Drawing.FontStyle.Bold);
            this.lbl_trialInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_trialInfo.Name = "lbl_trialInfo";

            // lbl_status
            this.lbl_status.Location = new System.Drawing.Point(20, 265);
            this.lbl_status.Size = new System.Drawing.Size(420, 22);
            this.lbl_status.Text = "";
            this.lbl_status.Font = new System.Drawing.Font("Tahoma", 9f);
            this.lbl_status.Name = "lbl_status";

            // frm_register
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 300);
            this.Controls.Add(this.lbl_title);
            this.Controls.Add(this.lbl_machineId);
            this.Controls.Add(this.txc_machineId);
            this.Controls.Add(this.bt_copy);
            this.Controls.Add(this.lbl_key);
            this.Controls.Add(this.txc_licenseKey);
            this.Controls.Add(this.bt_register);
            this.Controls.Add(this.bt_cancel);
            this.Controls.Add(this.bt_trial);
            this.Controls.Add(this.lbl_trialInfo);
            this.Controls.Add(this.bt_qr);
            this.Controls.Add(this.lbl_status);
            this.Font = new System.Drawing.Font("Tahoma", 10f);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_register";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ลงทะเบียนโปรแกรม";
            this.Load += new System.EventHandler(this.frm_register_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
