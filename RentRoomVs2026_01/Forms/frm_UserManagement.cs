/*
 * Builds in code a user administration screen: a grid of all users fills the left, an editor panel
 * for a new user sits on the right, and a blue header runs across the top. The grid is bound to
 * UserAuthentication.GetAllUsers when the form loads and again after each successful add. The add
 * button passes the trimmed fields, the level and the two checkboxes to
 * UserAuthentication.AddUser. A failure shows its message and keeps the inputs; a success clears
 * the text fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RentRoomVs2026_01.Core;

namespace RentRoomVs2026_01.Forms
{
    /// <summary>
    /// จัดการผู้ใช้ (ผู้ดูแลระบบ): รายชื่อผู้ใช้ทั้งหมด และเพิ่มผู้ใช้ใหม่
    /// </summary>
    public class frm_UserManagement : Form
    {
        private readonly DataGridView dgv_users;
        private readonly TextBox txc_username;
        private readonly TextBox txc_password;
        private readonly TextBox txc_fullName;
        private readonly ComboBox cmb_level;
        private readonly TextBox txc_email;
        private readonly TextBox txc_phone;
        private readonly CheckBox chk_canSave;
        private readonly CheckBox chk_canDelete;
        private readonly Button bt_add;

        public frm_UserManagement()
        {
            Name = "frm_UserManagement";
            Text = "จัดการผู้ใช้งาน";
            RoomRentalUiTheme.ApplyBaseFormStyle(this);

            // The editor panel is a fixed 320 pixels wide on the right; the grid takes whatever
            // width is left.
            var editor = new Panel { Dock = DockStyle.Right, Width = 320, BackColor = RoomRentalUiTheme.SurfaceWhite, Padding = new Padding(12) };
            // AutoSize lets the table grow one row per AddRow call. The first column is a fixed
            // 100 pixels for labels, and the inputs take the rest.
            var table = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, AutoSize = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            txc_username = new TextBox { Dock = DockStyle.Fill };
            txc_password = new TextBox { Dock = DockStyle.Fill, UseSystemPasswordChar = true };
            txc_fullName = new TextBox { Dock = DockStyle.Fill };
            // DropDownList allows only USER or ADMIN, and the selected text is what AddUser
            // receives as the level.
            cmb_level = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
            cmb_level.Items.AddRange(new object[] { "USER", "ADMIN" });
            cmb_level.SelectedIndex = 0;
            txc_email = new TextBox { Dock = DockStyle.Fill };
            txc_phone = new TextBox { Dock = DockStyle.Fill };
            // New users get save rights by default and no delete rights unless ticked.
            chk_canSave = new CheckBox { Text = "สิทธิ์บันทึก", AutoSize = true, Checked = true };
            chk_canDelete = new CheckBox { Text = "สิทธิ์ลบ", AutoSize = true };
            AddRow(table, "ชื่อผู้ใช้ *", txc_username);
            AddRow(table, "รหัสผ่าน *", txc_password);
            AddRow(table, "ชื่อ-นามสกุล", txc_fullName);
            AddRow(table, "ระดับผู้ใช้", cmb_level);
            AddRow(table, "อีเมล", txc_email);
            AddRow(table, "เบอร์โทร", txc_phone);
            // The empty label keeps each checkbox in the input column, lined up with the text
            // boxes.
            AddRow(table, "", chk_canSave);
            AddRow(table, "", chk_canDelete);

            bt_add = new Button { Text = "เพิ่มผู้ใช้", Dock = DockStyle.Top, Height = 34 };
            RoomRentalUiTheme.ApplyToolbarButtonStyle(bt_add, RoomRentalUiTheme.SuccessButtonColor);
            bt_add.Click += bt_add_Click;

            // Controls docked Top are laid out from the last added, so the title takes the top
            // edge, the table goes under it and the button under the table.
            editor.Controls.Add(bt_add);
            editor.Controls.Add(table);
            editor.Controls.Add(RoomRentalUiTheme.CreateSectionTitle("เพิ่มผู้ใช้ใหม่"));

            dgv_users = new DataGridView { Dock = DockStyle.Fill, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells, RowHeadersVisible = false };
            RoomRentalUiTheme.ApplyGridStyle(dgv_users, RoomRentalUiTheme.HeaderBlue, RoomRentalUiTheme.EntitySelectionColor);

            // The header is 70 pixels high. Its title, added last, docks first at the top (46
            // pixels), and the description fills the remaining 24.
            var header = new Panel { Dock = DockStyle.Top, Height = 70, BackColor = RoomRentalUiTheme.HeaderBlue };
            header.Controls.Add(RoomRentalUiTheme.CreateHeaderDescription("รายชื่อผู้ใช้ทั้งหมด และเพิ่มผู้ใช้ใหม่พร้อมกำหนดสิทธิ์"));
            header.Controls.Add(RoomRentalUiTheme.CreateHeaderTitle(Text));

            // The header is added last, so it docks first and spans the full width above both the
            // editor and the grid. The grid fills only what remains.
            Controls.Add(dgv_users);
            Controls.Add(editor);
            Controls.Add(header);
            // Users are loaded on Load, after the constructor has built every control.
            Load += (s, e) => LoadUsers();
        }

        private static void AddRow(TableLayoutPanel table, string label, Control input)
        {
            // RowCount serves as the next free row index and is then increased. The first call
            // fills row 0 and leaves RowCount at 1.
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
            table.Controls.Add(input, 1, table.RowCount);
            table.RowCount++;
        }

        private void LoadUsers()
        {
            // Each call replaces the grid's rows and generated columns with a fresh list.
            dgv_users.DataSource = UserAuthentication.GetAllUsers();
        }

        private void bt_add_Click(object sender, EventArgs e)
        {
            string errorMessage;
            // The password is passed untrimmed, so leading or trailing spaces are part of it;
            // every other text field is trimmed.
            if (!UserAuthentication.AddUser(txc_username.Text.Trim(), txc_password.Text, txc_fullName.Text.Trim(),
                cmb_level.Text, txc_email.Text.Trim(), txc_phone.Text.Trim(), chk_canSave.Checked, chk_canDelete.Checked, out errorMessage))
            {
                // AddUser may fail without a message, so a generic one is shown instead.
                cs_accessories.ShowWarning(string.IsNullOrWhiteSpace(errorMessage) ? "เพิ่มผู้ใช้ไม่สำเร็จ" : errorMessage, Text);
                return;
            }

            cs_accessories.ShowSave_OK(Text);
            // The level and the two checkboxes keep their values for the next user.
            txc_username.Clear();
            txc_password.Clear();
            txc_fullName.Clear();
            txc_email.Clear();
            txc_phone.Clear();
            LoadUsers();
        }
    }
}
