/*
 * A fixed-size modal login dialog. On load it fills the name box with
 * UserAuthentication.GetAllUsernames, selects the first name and puts the cursor in the password
 * box. Login, or Enter, checks the pair with UserAuthentication.Authenticate. On success the
 * dialog closes with OK; on failure it shows the message and selects the password for retyping.
 * Cancel, or Escape, closes it with Cancel, which makes Program.Main end the program.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RentRoomVs2026_01.Core;

namespace RentRoomVs2026_01.Forms
{
    /// <summary>
    /// เข้าสู่ระบบ: เลือกชื่อผู้ใช้ กรอกรหัสผ่าน — ยกเลิกแล้วปิดโปรแกรม
    /// </summary>
    public class frm_login : Form
    {
        private readonly ComboBox cmb_username;
        private readonly TextBox txc_password;
        private readonly Button bt_login;
        private readonly Button bt_cancel;

        public frm_login()
        {
            Name = "frm_login";
            Text = "เข้าสู่ระบบ - ระบบจัดการการเช่าห้อง";
            Font = new Font("Tahoma", 10f);
            ClientSize = new Size(380, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;

            Controls.Add(new Label { Text = "ชื่อผู้ใช้ :", Location = new Point(24, 30), AutoSize = true });
            // DropDown style lets a name be typed that is not in the list; the box's trimmed text
            // is what gets checked.
            cmb_username = new ComboBox { Name = "cmb_username", Location = new Point(130, 26), Width = 220, DropDownStyle = ComboBoxStyle.DropDown };
            Controls.Add(new Label { Text = "รหัสผ่าน :", Location = new Point(24, 74), AutoSize = true });
            txc_password = new TextBox { Name = "txc_password", Location = new Point(130, 70), Width = 220, UseSystemPasswordChar = true };
            bt_login = new Button { Name = "bt_login", Text = "เข้าสู่ระบบ", Location = new Point(130, 130), Size = new Size(105, 34) };
            // The Cancel DialogResult closes the modal dialog with no click handler.
            bt_cancel = new Button { Name = "bt_cancel", Text = "ยกเลิก", Location = new Point(245, 130), Size = new Size(105, 34), DialogResult = DialogResult.Cancel };
            bt_login.Click += bt_login_Click;
            Controls.AddRange(new Control[] { cmb_username, txc_password, bt_login, bt_cancel });
            AcceptButton = bt_login;
            CancelButton = bt_cancel;
            Load += frm_login_Load;
        }

        private void frm_login_Load(object sender, EventArgs e)
        {
            cmb_username.Items.AddRange(UserAuthentication.GetAllUsernames().ToArray());
            // With no users the box stays empty and a name must be typed.
            if (cmb_username.Items.Count > 0)
                cmb_username.SelectedIndex = 0;
            txc_password.Select();
        }

        private void bt_login_Click(object sender, EventArgs e)
        {
            string errorMessage;
            if (UserAuthentication.Authenticate(cmb_username.Text.Trim(), txc_password.Text, out errorMessage))
            {
                // Program.Main opens the main form only when the dialog returns OK.
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            cs_accessories.ShowWarning(errorMessage, Text);
            txc_password.SelectAll();
            txc_password.Focus();
        }
    }
}
