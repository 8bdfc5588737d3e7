/*
 * Runs the maximized MDI main window of the rental program. Load finishes the menu, toolbar and
 * status bar in code, fills the status labels from the Program session values, applies the meter
 * sync settings, and then disables ADMIN-only items for other levels. Every MDI child opened here
 * goes through Showfrom, which reuses an open child with the same Name, while parameter screens
 * and settings open as modal dialogs. The meter API is restarted on each settings change and
 * stopped on logout and on a confirmed close. _exitConfirmed is the shared flag that lets those
 * two paths close the window without asking twice.
 */
using RentRoomVs2026_01.Api;
using RentRoomVs2026_01.Core;
using RentRoomVs2026_01.Reports;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

namespace RentRoomVs2026_01.Forms
{
    public partial class frm_main : Form
    {
        /// <summary>
        /// Created in ConfigureNavigationUi and appended as the last status strip item, after
        /// bts_weight. Until Load runs it is null, which is why UpdateMeterApiStatus checks it
        /// first.
        /// </summary>
        private ToolStripStatusLabel lbl_meterApi;
        /// <summary>
        /// Set by Logout and by a confirmed close. While true, frm_main_FormClosing returns at once
        /// and never shows its prompt.
        /// </summary>
        private bool _exitConfirmed;

        /// <summary>
        /// Only the designer layout is built here. Menu restructuring, event wiring and permission
        /// changes all wait for the Load event.
        /// </summary>
        public frm_main()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called from InitializeComponent while the form is still being built. It tries the
        /// embedded resource first, then post-office.ico next to the executable, and returns null
        /// when neither yields an icon.
        /// </summary>
        private static System.Drawing.Icon LoadMainFormIcon(ComponentResourceManager resources)
        {
            try
            {
                // Any failure reading the resource is swallowed, including a missing manifest
                // resource, so control falls through to the file lookup.
                var icon = resources.GetObject("$this.Icon") as System.Drawing.Icon;
                if (icon != null)
                    return icon;
            }
            catch (MissingManifestResourceException)
            {
            }
            catch (Exception)
            {
            }

            // The file is only read when it exists in AppDomain.CurrentDomain.BaseDirectory. An
            // unreadable or invalid icon file is also swallowed, which leads to the null return.
            try
            {
                string iconPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "post-office.ico");
                if (File.Exists(iconPath))
                    return new System.Drawing.Icon(iconPath);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// The order matters. ConfigureNavigationUi must run before the permission block, because
        /// that block looks for the "Sync มิเตอร์" submenu that ConfigureNavigationUi inserts. Any
        /// exception stops the remaining steps and is reported under the "frm_main_Load" caption.
        /// </summary>
        private void frm_main_Load(object sender, EventArgs e)
        {
            try
            {
                ConfigureNavigationUi();
                // The same call with the same arguments is repeated after the license registration
                // dialog closes.
                K_LicenseMaster.UI.LicenseStatusBarHelper.Update(statusStrip1, "lbl_licenseStatus",
                    false, "  ผู้ดูแลระบบ (ไม่จำกัด License)  ");

                if (lbl_servername != null) lbl_servername.Text = Program.DB_serverName;
                if (lbl_loginBy != null) lbl_loginBy.Text = Program.User_Name;
                if (lbl_level != null) lbl_level.Text = Program.User_Level;
                if (lbl_databaseName != null) lbl_databaseName.Text = Program.DB_name;
                if (lbl_version != null) lbl_version.Text = cs_accessories.GetVersionProgram();

                // This is paired with the unsubscribe in Logout. ApplyMeterApiFromSettings is then
                // called once directly, so the current setting takes effect without waiting for a
                // change event.
                MeterApiSettings.SettingsChanged += MeterApiSettings_SettingsChanged;
                ApplyMeterApiFromSettings();

                // จำกัดสิทธิ์ตามระดับผู้ใช้
                if (Program.User_Level != "ADMIN")
                {
                    // The level test is an ordinal, case-sensitive equality with "ADMIN", so a
                    // level of "admin" takes this restricted branch.
                    if (data_1_ToolStripMenuItem != null) data_1_ToolStripMenuItem.Enabled = false;
                    if (data_2_ToolStripMenuItem != null) data_2_ToolStripMenuItem.Enabled = false;
                    if (data_6_ToolStripMenuItem != null) data_6_ToolStripMenuItem.Enabled = false;
                    if (setting_1_ToolStripMenuItem != null) setting_1_ToolStripMenuItem.Enabled = false;
                    if (setting_3_ToolStripMenuItem != null) setting_3_ToolStripMenuItem.Enabled = false;
                    if (setting_0_ToolStripMenuItem != null)
                    {
                        // Only the direct children of the settings menu are scanned. Separators
                        // fail the "as ToolStripMenuItem" cast and are skipped. Matching by the
                        // text substring finds the runtime "Sync มิเตอร์มือถือ" submenu; the
                        // business settings and license items do not match, so they stay enabled.
                        foreach (object item in setting_0_ToolStripMenuItem.DropDownItems)
                        {
                            var menuItem = item as ToolStripMenuItem;
                            if (menuItem != null && menuItem.Text.IndexOf("Sync มิเตอร์", StringComparison.Ordinal) >= 0)
                                menuItem.Enabled = false;
                        }
                    }

                    if (data_1_toolStripButton1 != null) data_1_toolStripButton1.Enabled = false;
                    if (data_2_toolStripButton1 != null) data_2_toolStripButton1.Enabled = false;
                    if (setting_1_toolStripButton1 != null) setting_1_toolStripButton1.Enabled = false;

                    // The suffix shows the strongest missing right. With CanSave=false and
                    // CanDelete=false it is the read-only text; with CanSave=false and
                    // CanDelete=true it is the no-save text; with both true it stays empty.
                    string permSuffix = "";
                    if (!Program.User_CanSave && !Program.User_CanDelete)
                        permSuffix = " [อ่านอย่างเดียว]";
                    else if (!Program.User_CanSave)
                        permSuffix = " [ไม่มีสิทธิ์บันทึก]";
                    else if (!Program.User_CanDelete)
                        permSuffix = " [ไม่มีสิทธิ์ลบ]";
                    this.Text = "ระบบจัดการการเช่าห้อง - " + Program.User_Name + " (" + Program.User_Level + ")" + permSuffix;
                }

                // แสดงระดับผู้ใช้ใน title bar
                if (Program.User_Level == "ADMIN")
                {
                    // ADMIN gets the same title without any permission suffix. The two level tests
                    // are mutually exclusive, so exactly one title assignment runs.
                    this.Text = "ระบบจัดการการเช่าห้อง - " + Program.User_Name + " (" + Program.User_Level + ")";
                }
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "frm_main_Load");
            }
        }

        private void ConfigureNavigationUi()
        {
            // These replace the English captions set in the designer with Thai ones.
            toolStripStatusLabel1.Text = "เซิร์ฟเวอร์ :";
            toolStripStatusLabel2.Text = "ผู้ใช้งาน :";
            toolStripStatusLabel3.Text = "ระดับผู้ใช้ :";
            toolStripStatusLabel9.Text = "ฐานข้อมูล :";

            // These three status labels are built in the designer but are always hidden here.
            bts_save.Visible = false;
            bts_delete.Visible = false;
            bts_weight.Visible = false;

            data_1_toolStripButton1.Text = "ห้องพัก";
            data_2_toolStripButton1.Text = "ประเภทห้อง";
            data_3_toolStripButton1.Text = "ผู้เช่า";
            data_4_toolStripButton1.Text = "สัญญาเช่า";
            data_5_toolStripButton1.Text = "บิลค่าใช้จ่าย";
            setting_1_toolStripButton1.Text = "อัตราค่าใช้จ่าย";

            // Each handler is removed before it is added, so every button keeps exactly one
            // subscription even if this method runs more than once. The toolbar buttons reuse the
            // menu item handlers, and the designer does not wire these buttons itself.
            data_1_toolStripButton1.Click -= data_1_ToolStripMenuItem_Click;
            data_2_toolStripButton1.Click -= data_2_ToolStripMenuItem_Click;
            data_3_toolStripButton1.Click -= data_3_ToolStripMenuItem_Click;
            data_4_toolStripButton1.Click -= data_4_ToolStripMenuItem_Click;
            data_5_toolStripButton1.Click -= data_5_ToolStripMenuItem_Click;
            setting_1_toolStripButton1.Click -= setting_1_ToolStripMenuItem_Click;

            data_1_toolStripButton1.Click += data_1_ToolStripMenuItem_Click;
            data_2_toolStripButton1.Click += data_2_ToolStripMenuItem_Click;
            data_3_toolStripButton1.Click += data_3_ToolStripMenuItem_Click;
            data_4_toolStripButton1.Click += data_4_ToolStripMenuItem_Click;
            data_5_toolStripButton1.Click += data_5_ToolStripMenuItem_Click;
            setting_1_toolStripButton1.Click += setting_1_ToolStripMenuItem_Click;

            // The designer gave these items other captions and hid report_2, report_3, report_4
            // and toolStripSeparator3; here they are renamed and made visible.
            report_1_ToolStripMenuItem.Text = "รายงานผู้เช่าพร้อมห้อง";
            report_2_ToolStripMenuItem.Text = "รายงานห้องว่าง";
            report_3_ToolStripMenuItem.Text = "รายงานสัญญาเช่า";
            report_4_ToolStripMenuItem.Text = "รายงานค้างชำระ";
            report_2_ToolStripMenuItem.Visible = true;
            report_3_ToolStripMenuItem.Visible = true;
            report_4_ToolStripMenuItem.Visible = true;
            toolStripSeparator3.Visible = true;

            rpt_bill1_ToolStripMenuItem.Text = "ใบแจ้งหนี้/บิลรายห้อง";
            rpt_bill2_ToolStripMenuItem.Text = "รายงานสรุปบิลทุกห้อง (ตามงวด)";
            rpt_bill3_ToolStripMenuItem.Text = "รายงานสรุปรายรับรายจ่าย";
            toolStripSeparatorBill.Visible = true;

            // The designer does not wire Click for the report items or the about item. As with the
            // toolbar, unsubscribing first prevents a handler from being attached twice.
            report_1_ToolStripMenuItem.Click -= report_1_ToolStripMenuItem_Click;
            report_2_ToolStripMenuItem.Click -= report_2_ToolStripMenuItem_Click;
            report_3_ToolStripMenuItem.Click -= report_3_ToolStripMenuItem_Click;
            report_4_ToolStripMenuItem.Click -= report_4_ToolStripMenuItem_Click;
            toolStripMenuItem1.Click -= toolStripMenuItem1_Click;
            rpt_bill1_ToolStripMenuItem.Click -= rpt_bill1_ToolStripMenuItem_Click;
            rpt_bill2_ToolStripMenuItem.Click -= rpt_bill2_ToolStripMenuItem_Click;
            rpt_bill3_ToolStripMenuItem.Click -= rpt_bill3_ToolStripMenuItem_Click;

            report_1_ToolStripMenuItem.Click += report_1_ToolStripMenuItem_Click;
            report_2_ToolStripMenuItem.Click += report_2_ToolStripMenuItem_Click;
            report_3_ToolStripMenuItem.Click += report_3_ToolStripMenuItem_Click;
            report_4_ToolStripMenuItem.Click += report_4_ToolStripMenuItem_Click;
            toolStripMenuItem1.Click += toolStripMenuItem1_Click;
            rpt_bill1_ToolStripMenuItem.Click += rpt_bill1_ToolStripMenuItem_Click;
            rpt_bill2_ToolStripMenuItem.Click += rpt_bill2_ToolStripMenuItem_Click;
            rpt_bill3_ToolStripMenuItem.Click += rpt_bill3_ToolStripMenuItem_Click;

            // The submenu exists only in code, not in the designer. Its text must keep containing
            // "Sync มิเตอร์", because the non-ADMIN block in frm_main_Load finds it that way to
            // disable it.
            var meterSyncMenu = new ToolStripMenuItem("Sync มิเตอร์มือถือ");
            var meterSyncSettingsItem = new ToolStripMenuItem("ตั้งค่า Sync...");
            meterSyncSettingsItem.Click += meterSyncSettingsMenuItem_Click;
            var mobileQrItem = new ToolStripMenuItem("URL / QR สำหรับมือถือ");
            mobileQrItem.Click += mobileMeterMenuItem_Click;
            var restartApiItem = new ToolStripMenuItem("เปิด API ใหม่");
            restartApiItem.Click += restartMeterApiMenuItem_Click;
            meterSyncMenu.DropDownItems.Add(meterSyncSettingsItem);
            meterSyncMenu.DropDownItems.Add(mobileQrItem);
            meterSyncMenu.DropDownItems.Add(restartApiItem);

            var licenseRegisterItem = new ToolStripMenuItem("ลงทะเบียน License");
            licenseRegisterItem.Click += licenseRegisterMenuItem_Click;
            var businessSettingsItem = new ToolStripMenuItem("ข้อมูลผู้ประกอบการ / หอพัก");
            businessSettingsItem.Click += businessSettingsMenuItem_Click;
            var openProgramItem = new ToolStripMenuItem("เปิดโฟลเดอร์โปรแกรม");
            openProgramItem.Click += openProgramFolderMenuItem_Click;
            if (setting_0_ToolStripMenuItem != null)
            {
                // Inserting at 0, 1 and 2 places the sync submenu, a separator and business
                // settings ahead of the designer items. The final order is: sync submenu,
                // separator, business settings, setting_1, setting_2, setting_3,
                // toolStripSeparator2, program folder, separator, license registration.
                setting_0_ToolStripMenuItem.DropDownItems.Insert(0, meterSyncMenu);
                setting_0_ToolStripMenuItem.DropDownItems.Insert(1, new ToolStripSeparator());
                setting_0_ToolStripMenuItem.DropDownItems.Insert(2, businessSettingsItem);
                setting_0_ToolStripMenuItem.DropDownItems.Add(openProgramItem);
                setting_0_ToolStripMenuItem.DropDownItems.Add(new ToolStripSeparator());
                setting_0_ToolStripMenuItem.DropDownItems.Add(licenseRegisterItem);
            }

            // The label starts gray with the disabled text, which matches UpdateMeterApiStatus's
            // disabled branch, until ApplyMeterApiFromSettings updates it.
            lbl_meterApi = new ToolStripStatusLabel { ForeColor = System.Drawing.Color.Gray, Text = "Sync มิเตอร์: ปิดใช้งาน" };
            if (statusStrip1 != null)
                statusStrip1.Items.Add(lbl_meterApi);
        }

        private void MeterApiSettings_SettingsChanged(object sender, EventArgs e)
        {
            // Fires for every settings change while this window is subscribed, so the listener
            // follows the new values without the user restarting anything.
            ApplyMeterApiFromSettings();
        }

        private void ApplyMeterApiFromSettings()
        {
            // The host is stopped first, so a change of settings always restarts the listener
            // rather than leaving the old one running. When the feature is disabled, only the
            // status label is refreshed.
            MeterApiHost.Stop();
            if (MeterApiSettings.IsEnabled)
                StartMeterApiServer();
            else
                UpdateMeterApiStatus();
        }

        private void licenseRegisterMenuItem_Click(object sender, EventArgs e)
        {
            using (var frm = new K_LicenseMaster.UI.Forms.frm_register())
                frm.ShowDialog(this);
            // The dialog is modal, so this refresh runs only after it closes.
            K_LicenseMaster.UI.LicenseStatusBarHelper.Update(statusStrip1, "lbl_licenseStatus",
                false, "  ผู้ดูแลระบบ (ไม่จำกัด License)  ");
        }

        private void businessSettingsMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The level is checked inside the handler, because this item is not disabled for
                // non-ADMIN users in frm_main_Load.
                if (Program.User_Level != "ADMIN")
                {
                    MessageBox.Show("เฉพาะผู้ดูแลระบบเท่านั้นที่สามารถแก้ไขข้อมูลผู้ประกอบการ", "ข้อมูล",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                using (var frm = new frm_BusinessSettings())
                    frm.ShowDialog(this);
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "businessSettingsMenuItem_Click");
            }
        }

        private void openProgramFolderMenuItem_Click(object sender, EventArgs e)
        {
            AppPathHelper.TryOpenProgramLocation(this);
        }

        private void meterSyncSettingsMenuItem_Click(object sender, EventArgs e)
        {
            // The label is refreshed after the dialog closes. Any restart caused by changed
            // settings arrives through MeterApiSettings_SettingsChanged.
            using (var frm = new frm_MeterSyncSettings())
                frm.ShowDialog(this);

            UpdateMeterApiStatus();
        }

        private void UpdateMeterApiStatus()
        {
            if (lbl_meterApi == null)
                return;

            // There are four display states. Disabled is gray. Running is dark green with the URL.
            // Enabled with a recorded LastError is red. Enabled with no error is orange, meaning
            // waiting to start.
            if (!MeterApiSettings.IsEnabled)
            {
                lbl_meterApi.ForeColor = System.Drawing.Color.Gray;
                lbl_meterApi.Text = "Sync มิเตอร์: ปิดใช้งาน";
                lbl_meterApi.ToolTipText = string.Empty;
                return;
            }

            if (MeterApiHost.IsRunning)
            {
                lbl_meterApi.ForeColor = System.Drawing.Color.DarkGreen;
                // Counts the local IPv4 addresses that are not primary. For example, three
                // addresses with one primary add " (+2 IP)" after the URL; the tooltip lists all
                // the URLs.
                int extraCount = MeterApiHost.GetAllLocalIPv4Addresses().Count(x => !x.IsPrimary);
                string text = "Sync มิเตอร์: เปิด — " + MeterApiHost.MobilePageUrl;
                if (extraCount > 0)
                    text += $" (+{extraCount} IP)";
                lbl_meterApi.Text = text;
                lbl_meterApi.ToolTipText = MeterApiHost.GetAllMobilePageUrlsText();
            }
            else if (!string.IsNullOrWhiteSpace(MeterApiHost.LastError))
            {
                // This branch and the orange branch leave ToolTipText unchanged.
                lbl_meterApi.ForeColor = System.Drawing.Color.Red;
                lbl_meterApi.Text = "Sync มิเตอร์: เปิด (API ไม่ทำงาน) — ตั้งค่า > Sync มิเตอร์ > เปิด API ใหม่";
            }
            else
            {
                lbl_meterApi.ForeColor = System.Drawing.Color.DarkOrange;
                lbl_meterApi.Text = "Sync มิเตอร์: เปิด (รอเริ่ม API)";
            }
        }

        /// <summary>
        /// Returns without starting when the feature is disabled, so callers can call this method
        /// without checking the setting first. A caller that announces the success itself passes
        /// false, so a successful retry is not announced twice.
        /// </summary>
        private void StartMeterApiServer(bool announceRetrySuccess = true)
        {
            // An enabled check also sits in ApplyMeterApiFromSettings, but
            // restartMeterApiMenuItem_Click and any other caller rely on this one.
            if (!MeterApiSettings.IsEnabled)
            {
                UpdateMeterApiStatus();
                return;
            }

            try
            {
                MeterApiHost.Start();
                UpdateMeterApiStatus();
            }
            catch (Exception ex)
            {
                // The label is refreshed before any message box opens, so the status bar already
                // shows the failed state while the user reads the dialog.
                UpdateMeterApiStatus();
                string fullMessage = MeterApiHost.GetFullExceptionMessage(ex);
                // The full message, which includes inner exceptions, is searched for an
                // access-denied text in English or Thai. The outer message alone is searched for
                // the platform-permission and netsh urlacl hints. Any one match offers the
                // automatic permission setup.
                bool isNetshDenied =
                    fullMessage.IndexOf("Access is denied", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    fullMessage.IndexOf("การเข้าถึงถูกปฏิเสธ", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    (ex.Message ?? string.Empty).IndexOf("Windows ไม่อนุญาต", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    (ex.Message ?? string.Empty).IndexOf("netsh http add urlacl", StringComparison.OrdinalIgnoreCase) >= 0;

                if (isNetshDenied)
                {
                    var answer = MessageBox.Show(
                        (string.IsNullOrWhiteSpace(ex.Message) ? fullMessage : ex.Message) +
                        "\n\nต้องการตั้งค่าสิทธิ์พอร์ตและ Firewall อัตโนมัติหรือไม่?\n(Windows จะถามยืนยัน Administrator)",
                        "Meter API",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning);

                    if (answer == DialogResult.Yes)
                    {
                        // Both calls pass request: true, which, per the prompt text, triggers a
                        // Windows administrator confirmation. Their results are not checked; the
                        // Start call below is the test of success.
                        MeterApiHost.TryRegisterUrlAcl(request: true);
                        MeterApiHost.TryEnsureFirewallRule(request: true);
                        try
                        {
                            // Only one retry is made. A second failure is reported with the full
                            // retry exception text.
                            MeterApiHost.Start();
                            UpdateMeterApiStatus();
                            if (announceRetrySuccess)
                                MessageBox.Show(
                                    "เปิด API จดมิเตอร์สำเร็จ\n\n" + MeterApiHost.MobilePageUrl,
                                    "Meter API",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                        }
                        catch (Exception retryEx)
                        {
                            UpdateMeterApiStatus();
                            cs_accessories.ShowError(
                                "ตั้งค่าสิทธิ์แล้ว แต่ยังเปิด API ไม่ได้: " + MeterApiHost.GetFullExceptionMessage(retryEx),
                                "Meter API");
                        }
                        // This return keeps the generic error below from also showing after an
                        // attempted retry. If the user answered No, control falls through to that
                        // generic error instead.
                        return;
                    }
                }

                // The outer message is shown when it is not blank; otherwise the full message
                // built from inner exceptions is used.
                cs_accessories.ShowError("ไม่สามารถเปิด API จดมิเตอร์ได้: " + (string.IsNullOrWhiteSpace(ex.Message) ? fullMessage : ex.Message), "Meter API");
            }
        }

        private void restartMeterApiMenuItem_Click(object sender, EventArgs e)
        {
            if (!MeterApiSettings.IsEnabled)
            {
                MessageBox.Show(
                    "ยังไม่ได้เปิดใช้งาน Sync มิเตอร์\n\nไปที่ ตั้งค่าระบบ > Sync มิเตอร์มือถือ > ตั้งค่า Sync...",
                    "Sync มิเตอร์มือถือ",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            // This is an explicit stop then start, even when the API is already running. Passing
            // false suppresses StartMeterApiServer's own success box, so the single message below
            // covers both a first-try success and a success after the permission retry.
            MeterApiHost.Stop();
            StartMeterApiServer(announceRetrySuccess: false);

            // When the start failed, the error has already been shown inside StartMeterApiServer,
            // so nothing more is shown here.
            if (MeterApiHost.IsRunning)
                MessageBox.Show(
                    "เปิด API จดมิเตอร์สำเร็จ\n\n" + MeterApiHost.MobilePageUrl + "\n\nเปิด URL นี้บนมือถือ (Wi-Fi เดียวกับคอม)",
                    "จดมิเตอร์มือถือ",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
        }

        private void mobileMeterMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike the settings item, this entry refuses to open the sync dialog while the
                // feature is disabled, and points the user to the settings path instead.
                if (!MeterApiSettings.IsEnabled)
                {
                    MessageBox.Show(
                        "ยังไม่ได้เปิดใช้งาน Sync มิเตอร์\n\nไปที่ ตั้งค่าระบบ > Sync มิเตอร์มือถือ > ตั้งค่า Sync...",
                        "Sync มิเตอร์มือถือ",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    return;
                }

                using (var frm = new frm_MeterSyncSettings())
                    frm.ShowDialog(this);

                UpdateMeterApiStatus();
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "Sync มิเตอร์มือถือ");
            }
        }

        private void OpenDataBrowser(string formKey, string title, string description, Func<DataTable> dataLoader)
        {
            // dataLoader is passed on without being called. The browser opens maximized as an MDI
            // child through Showfrom.
            Showfrom(
                new frm_DataBrowser(formKey, title, description, dataLoader),
                TypFrom.Full,
                this);
        }

        private void OpenEntityManager(Form form)
        {
            // Every entity manager opens maximized. A second request for a manager whose Name is
            // already open activates the existing one.
            Showfrom(form, TypFrom.Full, this);
        }

        /// <summary>
        /// After confirmation, the session is cleared and the form closes without asking to close
        /// the program; Program.Main then shows the login again. The meter API is stopped and this
        /// window stops following its settings; the next main window starts both again.
        /// </summary>
        public void Logout()
        {
            try
            {
                // Answering No leaves the session, the subscription and the API untouched.
                if (MessageBox.Show("ต้องการออกจากระบบใช่หรือไม่?", "ยืนยัน", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    UserAuthentication.Logout();
                    _exitConfirmed = true;
                    // Without this unsubscribe, a later settings change would still call
                    // ApplyMeterApiFromSettings on this closed window.
                    MeterApiSettings.SettingsChanged -= MeterApiSettings_SettingsChanged;
                    MeterApiHost.Stop();
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "Logout Error");
            }
        }

        public void ExitProgram()
        {
            // Application.Exit raises FormClosing on this window while _exitConfirmed is still
            // false, so the close prompt there is shown as well, and answering No there cancels
            // the exit.
            if (MessageBox.Show("ต้องการออกจากโปรแกรมใช่หรือไม่?", "ยืนยัน", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                Application.Exit();
        }

        private void data_1_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The menu item and the data_1 toolbar button are both disabled for non-ADMIN
                // users at load; this check inside the handler is a second gate.
                if (Program.User_Level != "ADMIN")
                {
                    MessageBox.Show("เฉพาะผู้ดูแลระบบเท่านั้นที่สามารถจัดการห้อง", "ข้อมูล",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // The factory builds a new form on each click. When a manager with the same Name
                // is already open, Showfrom activates that one and disposes the new instance.
                OpenEntityManager(RoomRentalManagementFactory.CreateRoomManager());
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "เปิดหน้าจัดการห้อง");
            }
        }

        private void data_2_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                OpenEntityManager(RoomRentalManagementFactory.CreateRoomTypeManager());
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "data_2_ToolStripMenuItem_Click");
            }
        }

        private void data_3_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                OpenEntityManager(RoomRentalManagementFactory.CreateTenantManager());
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "data_3_ToolStripMenuItem_Click");
            }
        }

        private void data_4_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                OpenEntityManager(RoomRentalManagementFactory.CreateContractManager());
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "data_4_ToolStripMenuItem_Click");
            }
        }

        private void data_5_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                OpenEntityManager(RoomRentalManagementFactory.CreateBillingManager());
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "data_5_ToolStripMenuItem_Click");
            }
        }

        private void data_6_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (Program.User_Level != "ADMIN")
                {
                    MessageBox.Show("เฉพาะผู้ดูแลระบบเท่านั้นที่สามารถจัดการผู้ใช้", "ข้อมูล",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // User management opens directly through Showfrom rather than OpenEntityManager,
                // with the same maximized mode.
                Showfrom(new frm_UserManagement(), TypFrom.Full, this);
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "เปิดหน้าจัดการผู้ใช้");
            }
        }

        /// <summary>
        /// Price rates need ADMIN. The setting_1_toolStripButton1 toolbar button also routes here.
        /// </summary>
        private void setting_1_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (Program.User_Level != "ADMIN")
                {
                    MessageBox.Show("เฉพาะผู้ดูแลระบบเท่านั้นที่สามารถตั้งค่าระบบ", "ข้อมูล", MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    return;
                }

                OpenEntityManager(RoomRentalManagementFactory.CreatePriceRateManager());
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "setting_1_ToolStripMenuItem_Click");
            }
        }

        private void report_1_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The four report items differ only in key, title, description text and data loader.
            // The method group is passed, so GetTenantReport is not run here.
            OpenDataBrowser(
                "frm_TenantReportBrowser",
                "รายงานผู้เช่าพร้อมห้อง",
                "สรุปรายชื่อผู้เช่า ห้องที่อยู่ และสถานะสัญญาเช่า",
                RoomRentalDataService.GetTenantReport);
        }

        private void report_2_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenDataBrowser(
                "frm_VacantRoomReportBrowser",
                "รายงานห้องว่าง",
                "แสดงห้องที่ยังว่างพร้อมประเภทห้อง ราคา และอาคาร",
                RoomRentalDataService.GetVacantRoomReport);
        }

        private void report_3_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenDataBrowser(
                "frm_ContractReportBrowser",
                "รายงานสัญญาเช่า",
                "แสดงข้อมูลสัญญาเช่า ห้อง ผู้เช่า และสถานะสัญญาเพื่อใช้ตรวจสอบภาพรวม",
                RoomRentalDataService.GetContractReport);
        }

        private void report_4_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenDataBrowser(
                "frm_OutstandingPaymentReportBrowser",
                "รายงานค้างชำระ",
                "แสดงรายการบิลที่ยังไม่ชำระจากข้อมูลใน tbl_Process",
                RoomRentalDataService.GetOutstandingPaymentReport);
        }

        private void rpt_bill1_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The argument 1 selects the parameter mode for a single bill, and 2 below selects
                // a billing period. Only a DialogResult.OK result opens a report; cancelling does
                // nothing.
                using (var frm = new frm_BillReportParam(1))
                {
                    if (frm.ShowDialog(this) == DialogResult.OK)
                        RoomRentalReportHelper.ShowBillingInvoice(frm.SelectedBillAid);
                }
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "ใบแจ้งหนี้/บิลรายห้อง");
            }
        }

        private void rpt_bill2_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (var frm = new frm_BillReportParam(2))
                {
                    // The chosen year and month are read from the dialog before the using block
                    // disposes it.
                    if (frm.ShowDialog(this) == DialogResult.OK)
                        RoomRentalReportHelper.ShowBillingSummaryReport(frm.SelectedYearMonth);
                }
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "รายงานสรุปบิล");
            }
        }

        private void rpt_bill3_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // This report takes no parameter dialog, and failures are shown under the report's
                // own caption.
                RoomRentalReportHelper.ShowIncomeExpenseReport();
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "รายงานสรุปรายรับรายจ่าย");
            }
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The version here comes from Application.ProductVersion, while the status bar's
            // lbl_version uses cs_accessories.GetVersionProgram.
            MessageBox.Show(
                "ระบบจัดการการเช่าห้อง RentRoom2026\nรองรับการจัดการห้องพัก ผู้เช่า สัญญา บิล และผู้ใช้งาน\nเวอร์ชัน: " + Application.ProductVersion,
                "เกี่ยวกับโปรแกรม",
                MessageBoxButtons.OK,
                MessageBoxIcon.Information);
        }

        private void setting_2_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The logout and exit entries delegate to the public methods, so other callers get the
            // same confirmation flow.
            Logout();
        }

        private void setting_3_ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ExitProgram();
        }

        /// <summary>
        /// Closing the main window asks for confirmation once; answering No cancels the close. On
        /// Yes, the meter API is stopped first so its listener does not outlive the UI, and then
        /// the application exits; the close that exit makes again does not ask.
        /// </summary>
        private void frm_main_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Mono's Application.Exit closes this form again, which must not ask again; neither does
            // the close that a logout makes.
            if (_exitConfirmed)
                return;
            try
            {
                if (MessageBox.Show("ต้องการปิดโปรแกรม ใช่หรือไม่?", "STATUS", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    // Cancelling keeps the window open, and _exitConfirmed stays false, so the
                    // next close asks again.
                    e.Cancel = true;
                }
                else
                {
                    // The flag is set before the exit calls so that the repeated close they cause
                    // skips the prompt.
                    _exitConfirmed = true;
                    MeterApiHost.Stop();
                    Application.ExitThread();
                    Application.Exit();
                }
            }
            catch (Exception ex)
            {
                // An exception here is only shown. Since e.Cancel was not set, the close
                // continues.
                MessageBox.Show(ex.Message, "frm_main_FormClosing", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Children are matched by Form.Name. If one with that name is already open, it is
        /// activated instead of opening a second copy, and the new instance passed in is disposed
        /// without being shown.
        /// </summary>
        public void Showfrom(Form frm, TypFrom tpp, Form frmMain)
        {
            try
            {
                // The existing MDI children are searched by exact Name. The first match wins and
                // stops the search.
                bool formIsOpen = false;
                foreach (Form cFrm in frmMain.MdiChildren)
                {
                    if (cFrm.Name == frm.Name)
                    {
                        cFrm.Activate();
                        formIsOpen = true;
                        break;
                    }
                }

                if (!formIsOpen)
                {
                    frm.MdiParent = frmMain;
                    frm.StartPosition = FormStartPosition.CenterScreen;
                    // STD keeps the child at its normal size. Full maximizes it inside the MDI
                    // client, keeps the control box, and makes the child inherit its parent's
                    // scaling mode.
                    switch (tpp)
                    {
                        case TypFrom.STD:
                            frm.WindowState = FormWindowState.Normal;
                            break;
                        case TypFrom.Full:
                            frm.WindowState = FormWindowState.Maximized;
                            frm.ControlBox = true;
                            frm.AutoScaleMode = AutoScaleMode.Inherit;
                            break;
                    }

                    frm.Show();
                }
                else
                {
                    // The duplicate instance was created by the caller but never shown; disposing
                    // it here releases it, since the caller keeps no reference.
                    frm.Dispose();
                }
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError(ex.Message, "Showfrom");
            }
        }

        /// <summary>
        /// The mode Showfrom applies to a new child: STD opens it at normal size, and Full
        /// maximizes it.
        /// </summary>
        public enum TypFrom
        {
            STD,
            Full
        }
    }
}
