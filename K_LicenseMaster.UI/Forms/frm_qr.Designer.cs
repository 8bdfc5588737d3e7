namespace K_LicenseMaster.UI.Forms
{
    partial class frm_qr
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lbl_title;
        private System.Windows.Forms.PictureBox pic_qr;
        private System.Windows.Forms.Label lbl_value;
        private System.Windows.Forms.Label lbl_hint;
        private System.Windows.Forms.Button bt_close;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            // The QR bitmap made at load is not disposed with the picture box.
            if (disposing && pic_qr.Image != null) pic_qr.Image.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbl_title = new System.Windows.Forms.Label();
            this.pic_qr = new System.Windows.Forms.PictureBox();
            this.lbl_value = new System.Windows.Forms.Label();
            this.lbl_hint = new System.Windows.Forms.Label();
            this.bt_close = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pic_qr)).BeginInit();
            this.SuspendLayout();

            // lbl_title
            this.lbl_title.Location = new System.Drawing.Point(0, 10);
            this.lbl_title.Size = new System.Drawing.Size(300, 26);
            this.lbl_title.Text = "QR Code — รหัสเครื่อง";
            this.lbl_title.Font = new System.Drawing.Font("Tahoma", 12f, System.Drawing.FontStyle.Bold);
            this.lbl_title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // pic_qr
            this.pic_qr.Location = new System.Drawing.Point(25, 45);
            this.pic_qr.Size = new System.Drawing.Size(250, 250);
            this.pic_qr.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pic_qr.BackColor = System.Drawing.Color.White;
            this.pic_qr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pic_qr.Name = "pic_qr";

            // lbl_value
            this.lbl_value.Location = new System.Drawing.Point(0, 305);
            this.lbl_value.Size = new System.Drawing.Size(300, 24);
            this.lbl_value.Text = "";
            this.lbl_value.Font = new System.Drawing.Font("Courier New", 11f, System.Drawing.FontStyle.Bold);
            this.lbl_value.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_value.Name = "lbl_value";

            // lbl_hint
            this.lbl_hint.Location = new System.Drawing.Point(0, 330);
            this.lbl_hint.Size = new System.Drawing.Size(300, 20);
            this.lbl_hint.Text = "ถ่ายภาพ QR นี้ส่งให้ผู้ดูแลระบบ";
            this.lbl_hint.Font = new System.Drawing.Font("Tahoma", 9f);
            this.lbl_hint.ForeColor = System.Drawing.Color.Gray;
            this.lbl_hint.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lbl_hint.Name = "lbl_hint";

            // bt_close
            this.bt_close.Location = new System.Drawing.Point(100, 360);
            this.bt_close.Size = new System.Drawing.Size(100, 30);
            this.bt_close.Text = "ปิด";
            this.bt_close.Font = new System.Drawing.Font("Tahoma", 10f);
            this.bt_close.Name = "bt_close";
            this.bt_close.Click += new System.EventHandler(this.bt_close_Click);

            // frm_qr
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 405);
            this.Controls.Add(this.lbl_title);
            this.Controls.Add(this.pic_qr);
            this.Controls.Add(this.lbl_value);
            this.Controls.Add(this.lbl_hint);
            this.Controls.Add(this.bt_close);
            this.Font = new System.Drawing.Font("Tahoma", 10f);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_qr";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "QR Code รหัสเครื่อง";
            this.Load += new System.EventHandler(this.frm_qr_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pic_qr)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
