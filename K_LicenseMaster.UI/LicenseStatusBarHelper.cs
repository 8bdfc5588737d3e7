/*
 * Rebuilds one license label on a status strip. Any item with the given name is removed and a new
 * label is added, so repeated calls keep a single label instead of stacking them. With the bypass
 * flag set, bypassText is shown in green and LicenseManager is never read.
 */
using System.Drawing;
using System.Windows.Forms;
using K_LicenseMaster.Core;

namespace K_LicenseMaster.UI
{
    public static class LicenseStatusBarHelper
    {
        public static void Update(StatusStrip statusStrip, string itemName = "lbl_licenseStatus",
            bool bypassLicense = false, string bypassText = "  ผู้ดูแลระบบ (ไม่จำกัด License)  ")
        {
            if (statusStrip == null) return;

            var existing = statusStrip.Items[itemName];
            if (existing != null) statusStrip.Items.Remove(existing);

            var lbl = new ToolStripStatusLabel
            {
                Name = itemName,
                BorderSides = ToolStripStatusLabelBorderSides.Left,
                Font = new Font("Tahoma", 8.5f, FontStyle.Bold)
            };

            if (bypassLicense)
            {
                lbl.Text = bypassText;
                lbl.ForeColor = Color.Green;
            }
            else
            {
                var info = LicenseManager.GetStatus();
                if (info.Status == LicenseManager.LicenseStatus.Licensed)
                {
                    lbl.Text = "  ลงทะเบียนแล้ว  ";
                    lbl.ForeColor = Color.Green;
                }
                else if (info.Status == LicenseManager.LicenseStatus.Trial)
                {
                    lbl.Text = $"  ทดลองใช้งาน : เหลือ {info.DaysLeft} วัน  ";
                    // Three days or fewer turns the trial text red. For example, DaysLeft 3 gives
                    // red and 4 gives dark orange.
                    lbl.ForeColor = info.DaysLeft <= 3 ? Color.Red : Color.DarkOrange;
                }
                else
                {
                    // Every status other than Licensed or Trial is shown as expired.
                    lbl.Text = "  หมดอายุ License  ";
                    lbl.ForeColor = Color.Red;
                }
            }

            // The label is appended, so after a replace it moves to the last position on the
            // strip.
            statusStrip.Items.Add(lbl);
        }
    }
}
