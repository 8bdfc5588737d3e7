/*
 * Edits the business and owner details that serve as the header on printed bills and documents.
 * The constructor builds five text boxes inside a group box. The Load event fills them from
 * BusinessInfoService.Load, and Save passes a new BusinessInfo built from the boxes to
 * BusinessInfoService.Save. Saving keeps the dialog open, and Close or Esc dismisses it without
 * saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RentRoomVs2026_01.Forms
{
    /// <summary>
    /// บันทึกข้อมูลหอพัก/ผู้ประกอบการ สำหรับหัวกระดาษบิลและเอกสารที่พิมพ์
    /// </summary>
    public class frm_BusinessSettings : Form
    {
        /// <summary>
        /// These five boxes are the form's only state. Each is created once in the constructor and
        /// read back only on save.
        /// </summary>
        private readonly TextBox _txtBusinessName;
        private readonly TextBox _txtOwnerName;
        private readonly TextBox _txtAddress;
        private readonly TextBox _txtPhone;
        private readonly TextBox _txtTaxId;

        public frm_BusinessSettings()
        {
            Text = "ข้อมูลผู้ประกอบการ / หอพัก";
            Size = new Size(520, 420);
            // The fixed border together with a minimum size equal to the size keeps the dialog at
            // 520×420.
            MinimumSize = new Size(520, 420);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Font = new Font("Tahoma", 9F);

            GroupBox grp = new GroupBox
            {
                Text = "ใช้แสดงเป็นหัวกระดาษบิลและเอกสาร",
                Location = new Point(12, 12),
                Size = new Size(484, 300)
            };

            // Each label sits 20 px above its box, and rows start 50 px apart (28, 78, 128).
            // Because the address box is 56 px tall, the next row starts at 212.
            Label lblBiz = new Label { Text = "ชื่อหอพัก / ธุรกิจ :", Location = new Point(16, 28), AutoSize = true };
            _txtBusinessName = new TextBox { Location = new Point(16, 48), Width = 448 };

            Label lblOwner = new Label { Text = "ชื่อผู้ประกอบการ :", Location = new Point(16, 78), AutoSize = true };
            _txtOwnerName = new TextBox { Location = new Point(16, 98), Width = 448 };

            Label lblAddress = new Label { Text = "ที่อยู่ :", Location = new Point(16, 128), AutoSize = true };
            _txtAddress = new TextBox
            {
                Location = new Point(16, 148),
                Width = 448,
                Height = 56,
                Multiline = true,
                ScrollBars = ScrollBars.Vertical
            };

            Label lblPhone = new Label { Text = "เบอร์โทร :", Location = new Point(16, 212), AutoSize = true };
            _txtPhone = new TextBox { Location = new Point(16, 232), Width = 200 };

            // The tax ID shares the phone's row, starting at x 240 to the right of the 200 px
            // phone box.
            Label lblTax = new Label { Text = "เลขผู้เสียภาษี :", Location = new Point(240, 212), AutoSize = true };
            _txtTaxId = new TextBox { Location = new Point(240, 232), Width = 224 };

            Label lblNote = new Label
            {
                Text = "ชื่อหอพัก/ธุรกิจจะแสดงแทนข้อความ \"ระบบบริหารจัดการห้องเช่า\" บนใบแจ้งหนี้",
                Location = new Point(16, 268),
                Size = new Size(448, 32),
                ForeColor = Color.Gray
            };

            grp.Controls.Add(lblBiz);
            grp.Controls.Add(_txtBusinessName);
            grp.Controls.Add(lblOwner);
            grp.Controls.Add(_txtOwnerName);
            grp.Controls.Add(lblAddress);
            grp.Controls.Add(_txtAddress);
            grp.Controls.Add(lblPhone);
            grp.Controls.Add(_txtPhone);
            grp.Controls.Add(lblTax);
            grp.Controls.Add(_txtTaxId);
            grp.Controls.Add(lblNote);

            // Save has no DialogResult, so clicking it does not close the form. Close carries
            // Cancel and is the CancelButton, so Esc closes the form too.
            Button btnSave = new Button { Text = "บันทึก", Location = new Point(288, 330), Width = 100, Height = 32 };
            btnSave.Click += BtnSave_Click;

            Button btnClose = new Button
            {
                Text = "ปิด",
                Location = new Point(396, 330),
                Width = 100,
                Height = 32,
                DialogResult = DialogResult.Cancel
            };

            Controls.Add(grp);
            Controls.Add(btnSave);
            Controls.Add(btnClose);
            CancelButton = btnClose;

            // The Load handler runs once per form instance before it is first shown, so each new
            // dialog reads the values stored at that moment.
            Load += Frm_BusinessSettings_Load;
        }

        private void Frm_BusinessSettings_Load(object sender, EventArgs e)
        {
            BusinessInfo info = BusinessInfoService.Load();
            // A missing stored value shows as a blank box instead of failing.
            _txtBusinessName.Text = info.BusinessName ?? string.Empty;
            _txtOwnerName.Text = info.OwnerName ?? string.Empty;
            _txtAddress.Text = info.Address ?? string.Empty;
            _txtPhone.Text = info.Phone ?? string.Empty;
            _txtTaxId.Text = info.TaxId ?? string.Empty;
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Values are saved exactly as typed, with no trimming or checks, so blank boxes
                // save empty strings.
                BusinessInfoService.Save(new BusinessInfo
                {
                    BusinessName = _txtBusinessName.Text,
                    OwnerName = _txtOwnerName.Text,
                    Address = _txtAddress.Text,
                    Phone = _txtPhone.Text,
                    TaxId = _txtTaxId.Text
                });

                MessageBox.Show("บันทึกข้อมูลเรียบร้อยแล้ว", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Any error from Save is shown as a message. The typed values stay in the boxes,
                // so the user can retry.
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
