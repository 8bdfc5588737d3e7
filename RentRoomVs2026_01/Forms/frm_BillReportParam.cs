/*
 * Shows a dialog for choosing a billing period, and also one bill when the report type is 1,
 * before a report is printed. The constructor builds the controls first and then loads the
 * periods. Setting the first period fires the period combo's change handler, which fills the bill
 * combo for that period. When the dialog closes with OK, OnFormClosing checks the choices and
 * copies them into SelectedYearMonth and SelectedBillAid. If a choice is missing, it keeps the
 * dialog open instead.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using RentRoomVs2026_01.Reports;

namespace RentRoomVs2026_01.Forms
{
    /// <summary>
    /// ฟอร์มเลือกงวดบิล / บิลก่อนพิมพ์รายงาน
    /// </summary>
    public class frm_BillReportParam : Form
    {
        /// <summary>
        /// Only the value 1 changes behaviour: it adds the bill row, makes the form taller, and
        /// makes a bill selection required on OK. Any other value gives a dialog with the period
        /// only.
        /// </summary>
        private readonly int _reportType;

        private Label lblYearMonth;
        private ComboBox cmbYearMonth;
        private Label lblBill;
        private ComboBox cmbBill;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// These are written only in OnFormClosing on an OK close. SelectedBillAid stays 0 unless
        /// the report type is 1.
        /// </summary>
        public string SelectedYearMonth { get; private set; }
        public int SelectedBillAid { get; private set; }

        public frm_BillReportParam(int reportType)
        {
            _reportType = reportType;
            BuildLayout();
            LoadYearMonths();
        }

        private void BuildLayout()
        {
            bool needsBill = _reportType == 1;
            // The extra 45 px of height makes room for the 38 px bill row.
            int formHeight = needsBill ? 185 : 140;

            Text = needsBill ? "เลือกบิลที่ต้องการพิมพ์" : "เลือกงวดบิล";
            Size = new Size(430, formHeight);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Font = new Font("Tahoma", 9F);

            // y is the top of the next row and advances 38 px per row. Labels sit 3 px lower so
            // their text lines up with the combo text. With a bill row, y goes 20 → 58 → 96 → 104,
            // so the buttons sit at 104. Without one, it goes 20 → 58 → 66.
            int y = 20;
            lblYearMonth = new Label { Text = "งวดบิล :", Location = new Point(20, y + 3), AutoSize = true };
            cmbYearMonth = new ComboBox
            {
                Location = new Point(110, y),
                Size = new Size(190, 25),
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            // This is wired before LoadYearMonths sets SelectedIndex, so the first period's bills
            // load during construction.
            cmbYearMonth.SelectedIndexChanged += CmbYearMonth_SelectedIndexChanged;
            Controls.Add(lblYearMonth);
            Controls.Add(cmbYearMonth);
            y += 38;

            // cmbBill stays null when no bill is needed, which is why the handlers test it.
            if (needsBill)
            {
                lblBill = new Label { Text = "บิล / ห้อง :", Location = new Point(20, y + 3), AutoSize = true };
                cmbBill = new ComboBox
                {
                    Location = new Point(110, y),
                    Size = new Size(285, 25),
                    DropDownStyle = ComboBoxStyle.DropDownList
                };
                Controls.Add(lblBill);
                Controls.Add(cmbBill);
                y += 38;
            }

            y += 8;
            btnOK = new Button
            {
                Text = "พิมพ์รายงาน",
                Location = new Point(110, y),
                Size = new Size(130, 32),
                DialogResult = DialogResult.OK,
                BackColor = Color.FromArgb(70, 130, 180),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };

            btnCancel = new Button
            {
                Text = "ยกเลิก",
                Location = new Point(250, y),
                Size = new Size(80, 32),
                DialogResult = DialogResult.Cancel
            };

            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        private void LoadYearMonths()
        {
            try
            {
                // Only the first column of each returned row is used, as display text.
                DataTable months = RoomRentalReportHelper.GetYearMonthList();
                cmbYearMonth.Items.Clear();
                foreach (DataRow row in months.Rows)
                    cmbYearMonth.Items.Add(row[0].ToString());

                // With no periods, nothing is selected, so pressing OK later shows the "choose a
                // period" warning.
                if (cmbYearMonth.Items.Count > 0)
                    cmbYearMonth.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // On failure the error is shown and the dialog still opens with an empty list.
                MessageBox.Show("โหลดข้อมูลงวดบิลไม่ได้ : " + ex.Message,
                    "ข้อผิดพลาด", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void CmbYearMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_reportType != 1 || cmbBill == null)
                return;

            if (cmbYearMonth.SelectedItem != null)
                LoadBills(cmbYearMonth.SelectedItem.ToString());
        }

        private void LoadBills(string yearMonth)
        {
            try
            {
                DataTable bills = RoomRentalReportHelper.GetBillListByPeriod(yearMonth);
                // The returned table must contain BillLabel and AID columns. SelectedValue then
                // yields the AID of the chosen row.
                cmbBill.DataSource = bills;
                cmbBill.DisplayMember = "BillLabel";
                cmbBill.ValueMember = "AID";
            }
            catch (Exception ex)
            {
                MessageBox.Show("โหลดรายการบิลไม่ได้ : " + ex.Message,
                    "ข้อผิดพลาด", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only an OK close is validated. Any other result closes the form without setting the
            // properties.
            if (DialogResult == DialogResult.OK)
            {
                if (cmbYearMonth.SelectedItem == null)
                {
                    MessageBox.Show("กรุณาเลือกงวดบิล", "แจ้งเตือน",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Cancelling the close keeps the dialog open so the user can pick a value.
                    e.Cancel = true;
                    return;
                }

                SelectedYearMonth = cmbYearMonth.SelectedItem.ToString();

                if (_reportType == 1)
                {
                    if (cmbBill == null || cmbBill.SelectedValue == null)
                    {
                        MessageBox.Show("กรุณาเลือกบิล", "แจ้งเตือน",
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        e.Cancel = true;
                        return;
                    }
                    // Convert.ToInt32 accepts whatever numeric type the AID column holds.
                    SelectedBillAid = Convert.ToInt32(cmbBill.SelectedValue);
                }
            }

            // The base call raises FormClosing for subscribers. It is reached only when the close
            // goes ahead.
            base.OnFormClosing(e);
        }
    }
}
