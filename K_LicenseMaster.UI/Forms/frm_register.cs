/*
 * Registration dialog that shows this machine's ID, takes a license key and offers a single trial,
 * with every license read and write going through LicenseManager. On load, GetTrialDaysRemaining
 * picks the trial area. A value of -1 means no trial yet, so the trial button appears. A positive
 * count shows the days left, and zero or less shows expired. A valid key or a started trial closes
 * the dialog with DialogResult.OK. The exit button ends the whole application instead of returning
 * a result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using K_LicenseMaster.Core;

namespace K_LicenseMaster.UI.Forms
{
    public partial class frm_register : Form
    {
        public frm_register()
        {
            InitializeComponent();
        }

        private void frm_register_Load(object sender, EventArgs e)
        {
            lbl_title.Text = "ลงทะเบียนโปรแกรม " + LicenseConfig.Current.ProductDisplayName;
            txc_machineId.Text = LicenseManager.GetMachineId();

            // The trial button and the info label share one spot, so each branch below leaves at
            // most one of them showing content.
            int daysLeft = LicenseManager.GetTrialDaysRemaining();
            if (daysLeft == -1)
            {
                // ยังไม่เคยเริ่ม trial
                bt_trial.Visible = true;
                bt_trial.Text = $"ทดลองใช้งาน {LicenseManager.TrialDays} วัน";
                lbl_trialInfo.Text = "";
            }
            else if (daysLeft > 0)
            {
                bt_trial.Visible = false;
                lbl_trialInfo.ForeColor = Color.DarkOrange;
                lbl_trialInfo.Text = $"กำลังทดลองใช้งาน : เหลือ {daysLeft} วัน";
            }
            else
            {
                bt_trial.Visible = false;
                lbl_trialInfo.ForeColor = Color.Red;
                lbl_trialInfo.Text = "หมดอายุทดลองใช้งานแล้ว กรุณาลงทะเบียน";
            }
        }

        private void bt_copy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(txc_machineId.Text);
            MessageBox.Show("คัดลอก Machine ID แล้ว", "แจ้งเตือน",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void bt_register_Click(object sender, EventArgs e)
        {
            // Trimming before the empty check makes a key of only spaces count as missing. The
            // text box already uppercases input.
            string key = txc_licenseKey.Text.Trim();
            if (string.IsNullOrEmpty(key))
            {
                lbl_status.ForeColor = Color.Red;
                lbl_status.Text = "กรุณากรอก License Key";
                return;
            }

            // The key is saved only after ValidateKey accepts it. A rejected key keeps the form
            // open with a red status line.
            if (LicenseManager.ValidateKey(key))
            {
                LicenseManager.SaveKey(key);
                MessageBox.Show("ลงทะเบียนสำเร็จ! กรุณาเปิดโปรแกรมใหม่",
                    "สำเร็จ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                lbl_status.ForeColor = Color.Red;
                lbl_status.Text = "License Key ไม่ถูกต้อง กรุณาตรวจสอบอีกครั้ง";
            }
        }

        private void bt_qr_Click(object sender, EventArgs e)
        {
            // The QR dialog is modal to this form and is disposed when it closes.
            using (var f = new frm_qr(txc_machineId.Text))
                f.ShowDialog(this);
        }

        private void bt_trial_Click(object sender, EventArgs e)
        {
            // A false result is reported as a trial already started, and the form stays open.
            if (LicenseManager.StartTrial())
            {
                MessageBox.Show($"เริ่มทดลองใช้งาน {LicenseManager.TrialDays} วันแล้ว", "ทดลองใช้งาน",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show("เคยเริ่มทดลองใช้งานแล้ว", "แจ้งเตือน",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void bt_cancel_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
    }
}
