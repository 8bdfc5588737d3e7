/*
 * Lets the user switch the phone meter-sync API on or off, set its port, and see the URLs and a QR
 * code a phone uses to reach it. The constructor builds a settings group, a mobile group and five
 * action buttons. Load positions the buttons against the client area, copies the saved enabled
 * flag and port, and calls RefreshMobileSection. RefreshMobileSection shows one of three states:
 * disabled, enabled but not running, and running. Only the running state lists each local IPv4 URL
 * in the combo through PopulateQrUrlCombo, and that combo's selection drives the QR image and the
 * copy button. Save writes settings through MeterApiSettings, while the restart button stops and
 * possibly starts MeterApiHost.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RentRoomVs2026_01.Api;

namespace RentRoomVs2026_01.Forms
{
    /// <summary>
    /// ตั้งค่าการเปิดใช้ Sync มิเตอร์มือถือ พอร์ต API และแสดง URL / QR สำหรับเข้าใช้งานบนมือถือ
    /// </summary>
    public class frm_MeterSyncSettings : Form
    {
        /// <summary>
        /// The checkbox state, not the saved flag, decides which state RefreshMobileSection shows.
        /// It has no change handler, so the section updates only on load, save or restart.
        /// </summary>
        private readonly CheckBox _chkEnabled;
        /// <summary>
        /// The saved port must lie within 1024–65535, since NumericUpDown rejects a Value outside
        /// Minimum–Maximum.
        /// </summary>
        private readonly NumericUpDown _numPort;
        private readonly Label _lblUrl;
        private readonly Label _lblShortUrl;
        private readonly Label _lblAllUrls;
        private readonly ComboBox _cboQrUrl;
        private readonly PictureBox _picQr;
        private readonly Label _lblApiStatus;
        private readonly GroupBox _grpSettings;
        private readonly GroupBox _grpMobile;
        private readonly Button _btnSave;
        private readonly Button _btnClose;
        private readonly Button _btnCopyUrl;
        private readonly Button _btnCopyAllUrls;
        private readonly Button _btnRestartApi;
        /// <summary>
        /// This is true only while PopulateQrUrlCombo refills the combo, so the QR is not reloaded
        /// once for each item added.
        /// </summary>
        private bool _suppressQrSelectionChange;

        public frm_MeterSyncSettings()
        {
            Text = "ตั้งค่า Sync มิเตอร์มือถือ";
            Size = new Size(560, 740);
            MinimumSize = new Size(560, 740);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Font = new Font("Tahoma", 9F);

            _grpSettings = new GroupBox
            {
                Text = "การใช้งาน",
                Location = new Point(12, 12),
                Size = new Size(536, 150)
            };

            _chkEnabled = new CheckBox
            {
                Text = "เปิดใช้งาน Sync มิเตอร์มือถือ (Wi-Fi)",
                Location = new Point(16, 28),
                AutoSize = true
            };

            Label lblPort = new Label
            {
                Text = "พอร์ต API :",
                Location = new Point(16, 62),
                AutoSize = true
            };

            _numPort = new NumericUpDown
            {
                Location = new Point(110, 58),
                Size = new Size(90, 25),
                Minimum = 1024,
                Maximum = 65535,
                Value = MeterApiSettings.Port
            };

            Label lblHint = new Label
            {
                Text = "ค่าเริ่มต้น 9080 — เปลี่ยนแล้วต้องกดบันทึกและเปิด API ใหม่",
                Location = new Point(16, 92),
                Size = new Size(500, 36),
                ForeColor = Color.DimGray
            };

            _grpSettings.Controls.Add(_chkEnabled);
            _grpSettings.Controls.Add(lblPort);
            _grpSettings.Controls.Add(_numPort);
            _grpSettings.Controls.Add(lblHint);

            _grpMobile = new GroupBox
            {
                Text = "เข้าใช้งานบนมือถือ",
                Location = new Point(12, 168),
                Size = new Size(536, 380)
            };

            // The content reaches y 504 (the tip label at 464 plus 40), beyond the panel's 352 px
            // height, so AutoScroll gives the panel a scrollbar.
            Panel pnlMobile = new Panel
            {
                Location = new Point(10, 20),
                Size = new Size(516, 352),
                AutoScroll = true,
                BorderStyle = BorderStyle.None
            };

            _lblApiStatus = new Label
            {
                Location = new Point(8, 4),
                Size = new Size(480, 36),
                AutoSize = false,
                ForeColor = Color.DarkRed
            };

            _lblUrl = new Label
            {
                Location = new Point(8, 44),
                Size = new Size(480, 40),
                AutoSize = false,
                Text = "URL:"
            };

            _lblShortUrl = new Label
            {
                Location = new Point(8, 88),
                Size = new Size(480, 36),
                AutoSize = false,
                ForeColor = Color.DimGray,
                Text = "URL สั้น:"
            };

            _lblAllUrls = new Label
            {
                Location = new Point(8, 128),
                Size = new Size(480, 72),
                AutoSize = false,
                ForeColor = Color.DimGray,
                Text = "URL ทุก IP บนเครื่อง:"
            };

            Label lblQrSelect = new Label
            {
                Text = "เลือกลิงก์สำหรับ QR :",
                Location = new Point(8, 204),
                AutoSize = true
            };

            _cboQrUrl = new ComboBox
            {
                Location = new Point(8, 224),
                Size = new Size(480, 25),
                DropDownStyle = ComboBoxStyle.DropDownList
            };
            _cboQrUrl.SelectedIndexChanged += CboQrUrl_SelectedIndexChanged;

            // Zoom scales the 240×240 image requested in LoadQrCode down into this 150 px box.
            _picQr = new PictureBox
            {
                Location = new Point(165, 260),
                Size = new Size(150, 150),
                SizeMode = PictureBoxSizeMode.Zoom,
                BorderStyle = BorderStyle.FixedSingle
            };

            Label lblQrHint = new Label
            {
                Text = "สแกน QR ด้วยกล้องมือถือ (Wi-Fi เดียวกับคอม)\r\n" +
                       "หรือพิมพ์ URL สั้นในเบราว์เซอร์มือถือ",
                Location = new Point(8, 418),
                Size = new Size(480, 40),
                AutoSize = false,
                ForeColor = Color.DimGray
            };

            Label lblTip = new Label
            {
                Text = "เคล็ดลับ: เปิดหน้านี้แล้วกด \"เพิ่มไปหน้าจอหลัก\" บนมือถือ\r\n" +
                       "เพื่อเข้าใช้งานครั้งต่อไปได้ง่ายขึ้น",
                Location = new Point(8, 464),
                Size = new Size(480, 40),
                AutoSize = false,
                ForeColor = Color.DimGray
            };

            pnlMobile.Controls.Add(_lblApiStatus);
            pnlMobile.Controls.Add(_lblUrl);
            pnlMobile.Controls.Add(_lblShortUrl);
            pnlMobile.Controls.Add(_lblAllUrls);
            pnlMobile.Controls.Add(lblQrSelect);
            pnlMobile.Controls.Add(_cboQrUrl);
            pnlMobile.Controls.Add(_picQr);
            pnlMobile.Controls.Add(lblQrHint);
            pnlMobile.Controls.Add(lblTip);
            _grpMobile.Controls.Add(pnlMobile);

            // The action buttons get no Location here. LayoutBottomButtons places them in Load.
            _btnCopyUrl = new Button
            {
                Text = "คัดลอก URL",
                Size = new Size(105, 32)
            };
            _btnCopyUrl.Click += BtnCopyUrl_Click;

            _btnCopyAllUrls = new Button
            {
                Text = "คัดลอกทุก IP",
                Size = new Size(105, 32)
            };
            _btnCopyAllUrls.Click += BtnCopyAllUrls_Click;

            _btnRestartApi = new Button
            {
                Text = "เปิด API ใหม่",
                Size = new Size(110, 32)
            };
            _btnRestartApi.Click += BtnRestartApi_Click;

            _btnSave = new Button
            {
                Text = "บันทึก",
                Size = new Size(88, 32),
                DialogResult = DialogResult.None
            };
            _btnSave.Click += BtnSave_Click;

            _btnClose = new Button
            {
                Text = "ปิด",
                Size = new Size(88, 32),
                DialogResult = DialogResult.Cancel
            };

            Controls.Add(_grpSettings);
            Controls.Add(_grpMobile);
            Controls.Add(_btnCopyUrl);
            Controls.Add(_btnCopyAllUrls);
            Controls.Add(_btnRestartApi);
            Controls.Add(_btnSave);
            Controls.Add(_btnClose);
            CancelButton = _btnClose;

            Load += Frm_MeterSyncSettings_Load;
        }

        private void Frm_MeterSyncSettings_Load(object sender, EventArgs e)
        {
            LayoutBottomButtons();
            _chkEnabled.Checked = MeterApiSettings.IsEnabled;
            _numPort.Value = MeterApiSettings.Port;
            RefreshMobileSection();
        }

        private void LayoutBottomButtons()
        {
            // The bottom row keeps a 12 px margin under a 32 px button, and the upper row sits
            // another 32 + 8 px above it. With a client height of 700, bottomRowY is 656,
            // upperRowY is 616, and the mobile group ends at 606, giving it a height of 606 − 168
            // = 438.
            int bottomRowY = ClientSize.Height - 12 - 32;
            int upperRowY = bottomRowY - 32 - 8;
            int mobileBottom = upperRowY - 10;

            // The group is resized only if it would be taller than 200 px; otherwise it keeps its
            // 380 px default.
            if (mobileBottom > _grpMobile.Top + 200)
                _grpMobile.Height = mobileBottom - _grpMobile.Top;

            // This leaves a 12 px margin on each side.
            int groupWidth = ClientSize.Width - 24;
            _grpSettings.Width = groupWidth;
            _grpMobile.Width = groupWidth;

            int closeWidth = _btnClose.Width;
            int saveWidth = _btnSave.Width;
            // Close is right-aligned and Save sits 8 px to its left. The left-hand buttons start
            // at x 12, 125 and 238 (105 px widths, 8 px gaps).
            _btnSave.Location = new Point(ClientSize.Width - 12 - closeWidth - 8 - saveWidth, bottomRowY);
            _btnClose.Location = new Point(ClientSize.Width - 12 - closeWidth, bottomRowY);

            _btnCopyUrl.Location = new Point(12, upperRowY);
            _btnCopyAllUrls.Location = new Point(12 + _btnCopyUrl.Width + 8, upperRowY);
            _btnRestartApi.Location = new Point(12 + _btnCopyUrl.Width + 8 + _btnCopyAllUrls.Width + 8, upperRowY);
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // This stores the checkbox, the port and the IP of the chosen QR entry, or the
                // saved one when none is listed. Saving does not restart the host; that only
                // happens through the restart button.
                MeterApiSettings.Save(_chkEnabled.Checked, (int)_numPort.Value, GetSelectedQrIp());
                MessageBox.Show("บันทึกการตั้งค่าแล้ว", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                RefreshMobileSection();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BtnRestartApi_Click(object sender, EventArgs e)
        {
            // Stop runs first so a newly saved port or IP takes effect. Start depends on the saved
            // flag, not the checkbox, so an unsaved tick does not start the host. The refresh
            // afterwards shows whether the host actually came up.
            MeterApiHost.Stop();
            if (MeterApiSettings.IsEnabled)
            {
                try
                {
                    MeterApiHost.Start();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(MeterApiHost.GetFullExceptionMessage(ex), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            RefreshMobileSection();
        }

        private void BtnCopyUrl_Click(object sender, EventArgs e)
        {
            // The URL falls back to MeterApiHost.MobilePageUrl when nothing is selected. The guard
            // avoids handing Clipboard.SetText a null or empty string, which it rejects.
            string url = GetSelectedQrUrl();
            if (string.IsNullOrWhiteSpace(url))
                return;

            Clipboard.SetText(url);
            MessageBox.Show("คัดลอก URL แล้ว", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void BtnCopyAllUrls_Click(object sender, EventArgs e)
        {
            // The full multi-line list of every IP's URL is copied as one text.
            string urls = MeterApiHost.GetAllMobilePageUrlsText();
            if (string.IsNullOrWhiteSpace(urls))
                return;

            Clipboard.SetText(urls);
            MessageBox.Show("คัดลอก URL ทุก IP แล้ว", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void CboQrUrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_suppressQrSelectionChange)
                return;

            UpdateQrFromSelection();
        }

        private string GetSelectedQrUrl()
        {
            // The as-cast gives null when nothing is selected or the combo is empty.
            QrUrlChoice choice = _cboQrUrl.SelectedItem as QrUrlChoice;
            if (choice != null && !string.IsNullOrWhiteSpace(choice.Url))
                return choice.Url;

            return MeterApiHost.MobilePageUrl;
        }

        private string GetSelectedQrIp()
        {
            QrUrlChoice choice = _cboQrUrl.SelectedItem as QrUrlChoice;
            if (choice != null && !string.IsNullOrWhiteSpace(choice.IpAddress))
                return choice.IpAddress;

            // With no choice listed (sync disabled or the host stopped), the saved IP is kept.
            return MeterApiSettings.QrIpAddress;
        }

        private void PopulateQrUrlCombo()
        {
            _suppressQrSelectionChange = true;
            _cboQrUrl.Items.Clear();

            IList<LocalIpInfo> addresses = MeterApiHost.GetAllLocalIPv4Addresses();
            string savedIp = MeterApiSettings.QrIpAddress;
            // The recommended address is the saved IP when there is one, otherwise the first
            // primary address, or null if no address is primary.
            string recommendedIp = string.IsNullOrWhiteSpace(savedIp)
                ? addresses.FirstOrDefault(x => x.IsPrimary)?.Address
                : savedIp;

            // savedIndex stays −1 when the saved IP is not among the current addresses.
            // primaryIndex starts at 0 and ends as the last primary entry. For example, with
            // addresses [A virtual, B primary, C] and nothing saved, B is recommended, gets the
            // star label and is selected at index 1.
            int savedIndex = -1;
            int primaryIndex = 0;
            for (int i = 0; i < addresses.Count; i++)
            {
                LocalIpInfo info = addresses[i];
                string url = MeterApiHost.GetMobilePageUrlForIp(info.Address);
                string label = url;

                if (info.IsPrimary)
                    primaryIndex = i;

                // The recommended marker takes precedence, so an address gets at most one suffix.
                if (!string.IsNullOrWhiteSpace(recommendedIp) && info.Address == recommendedIp)
                    label += " ★แนะนำ";
                else if (info.IsVirtual)
                    label += " (virtual)";

                // The label with its suffix is only displayed. The URL and IP are kept unmarked
                // for copying, the QR code and saving.
                _cboQrUrl.Items.Add(new QrUrlChoice(label, url, info.Address));

                if (!string.IsNullOrWhiteSpace(savedIp) && info.Address == savedIp)
                    savedIndex = i;
            }

            // Setting SelectedIndex fires the change handler, but the flag is still set, so the QR
            // loads just once, through the explicit call after the flag is cleared.
            if (_cboQrUrl.Items.Count > 0)
                _cboQrUrl.SelectedIndex = savedIndex >= 0 ? savedIndex : primaryIndex;

            _suppressQrSelectionChange = false;
            UpdateQrFromSelection();
        }

        private void UpdateQrFromSelection()
        {
            // With neither a chosen nor a host URL, the picture is cleared.
            string url = GetSelectedQrUrl();
            if (!string.IsNullOrWhiteSpace(url))
            {
                LoadQrCode(url);
                return;
            }

            _picQr.Image = null;
        }

        private void RefreshMobileSection()
        {
            // This branch is the disabled state: every URL label is reset and the combo, QR and
            // all three action buttons are turned off.
            if (!_chkEnabled.Checked)
            {
                _lblApiStatus.Text = "สถานะ: ปิดใช้งาน — เปิด checkbox ด้านบนแล้วกดบันทึก";
                _lblApiStatus.ForeColor = Color.DimGray;
                _lblUrl.Text = "URL: (ยังไม่เปิดใช้งาน)";
                _lblShortUrl.Text = "URL สั้น: -";
                _lblAllUrls.Text = "URL ทุก IP บนเครื่อง: -";
                _cboQrUrl.Items.Clear();
                _cboQrUrl.Enabled = false;
                _picQr.Image = null;
                _btnCopyUrl.Enabled = false;
                _btnCopyAllUrls.Enabled = false;
                _btnRestartApi.Enabled = false;
                return;
            }

            _btnRestartApi.Enabled = true;
            // The combo is usable only while the host runs, since only then is it filled.
            _cboQrUrl.Enabled = MeterApiHost.IsRunning;

            if (MeterApiHost.IsRunning)
            {
                _lblApiStatus.Text = "สถานะ: API เปิดอยู่ — มือถือเชื่อมต่อได้เมื่ออยู่ Wi-Fi เดียวกัน";
                _lblApiStatus.ForeColor = Color.DarkGreen;

                string url = MeterApiHost.MobilePageUrl;
                // Trimming the trailing slash keeps the appended "/m" from producing a double
                // slash.
                string baseUrl = MeterApiHost.BaseUrl.TrimEnd('/');
                _lblUrl.Text = "URL ที่ใช้แสดง (ตามที่บันทึก):\r\n" + url;
                _lblShortUrl.Text = "URL สั้น:\r\n" + baseUrl + "\r\n" + baseUrl + "/m";
                _lblAllUrls.Text = "URL ทุก IP บนเครื่อง (★ = แนะนำ, virtual = มือถืออาจเข้าไม่ได้):\r\n" +
                    MeterApiHost.GetAllMobilePageUrlsText().Replace(Environment.NewLine, "\r\n");
                // Called on every refresh while running, so the combo reflects the addresses
                // present at that moment.
                PopulateQrUrlCombo();
                _btnCopyUrl.Enabled = true;
                _btnCopyAllUrls.Enabled = true;
                return;
            }

            // This is the enabled-but-not-running state. Restart stays enabled here so the user
            // can start the host.
            _lblApiStatus.Text = "สถานะ: เปิดใช้งานแล้ว แต่ API ยังไม่ทำงาน — กด \"เปิด API ใหม่\"";
            _lblApiStatus.ForeColor = Color.DarkOrange;
            _lblUrl.Text = "URL: กด \"เปิด API ใหม่\" ก่อน";
            _lblShortUrl.Text = "URL สั้น: -";
            _lblAllUrls.Text = "URL ทุก IP บนเครื่อง: -";
            _cboQrUrl.Items.Clear();
            _cboQrUrl.Enabled = false;
            _picQr.Image = null;
            _btnCopyUrl.Enabled = false;
            _btnCopyAllUrls.Enabled = false;
        }

        private void LoadQrCode(string url)
        {
            try
            {
                // The URL is escaped so its own query characters stay inside the data parameter.
                // The image is fetched synchronously from the QR service that App.config's
                // QrServiceUrl names (the public one when it names none), which blocks the UI
                // while it loads.
                string qrUrl = (ConfigurationManager.AppSettings["QrServiceUrl"] ?? "https://api.qrserver.com/v1/create-qr-code/") + "?size=240x240&data=" + Uri.EscapeDataString(url);
                _picQr.Load(qrUrl);
            }
            catch
            {
                // Any failure, such as no network or a bad response, just leaves the QR box empty.
                _picQr.Image = null;
            }
        }

        /// <summary>
        /// This is a combo item. ToString returns Label, so the combo shows the marked text while
        /// Url and IpAddress carry the plain values.
        /// </summary>
        private sealed class QrUrlChoice
        {
            public string Label { get; }
            public string Url { get; }
            public string IpAddress { get; }

            public QrUrlChoice(string label, string url, string ipAddress)
            {
                Label = label;
                Url = url;
                IpAddress = ipAddress;
            }

            public override string ToString()
            {
                return Label;
            }
        }
    }
}
