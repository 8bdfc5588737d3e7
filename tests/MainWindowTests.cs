/*
 * Drives the main window and login form by clicking their menu items and buttons, looked up by
 * control name, inside Ui.Run. The second delegate handles each modal dialog that opens, such as a
 * settings dialog, a file chooser or a report preview. The tests then check the texts Ui.Run
 * returns in order, along with the static login level, rows in the database, exported files and
 * the meter API's HTTP replies. The meter sync test stops the API host and saves the default
 * disabled settings in its finally block, so the port and enabled flag do not carry into later
 * tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RentRoomVs2026_01;
using RentRoomVs2026_01.Api;
using RentRoomVs2026_01.Forms;
using Xunit;

namespace RentRoom.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Looks at the settings menu's direct drop-down items and, one level down, their own
        /// sub-items, and returns the first whose text matches exactly. First throws when nothing
        /// matches, so a renamed item fails the test here rather than at a later click.
        /// </summary>
        private static ToolStripMenuItem SettingsItem(frm_main main, string text) =>
            Ui.Get<ToolStripMenuItem>(main, "setting_0_ToolStripMenuItem").DropDownItems.OfType<ToolStripMenuItem>()
                .SelectMany(i => new[] { i }.Concat(i.DropDownItems.OfType<ToolStripMenuItem>())).First(i => i.Text == text);

        [Fact]
        public void LoginWindow_ListsTheUsers_WarnsOnAWrongPassword_AndLetsTheRightOneIn()
        {
            // Both values are captured inside the UI delegate so the assertions can run after
            // Ui.Run has returned.
            string[] users = null;
            DialogResult result = DialogResult.None;
            var shown = Ui.Run(() =>
            {
                // The level asserted at the end must come from this form's login alone, so any
                // earlier session is ended before the form is built.
                Screen.Main().Dispose();
                UserAuthentication.Logout();
                using (var login = new frm_login())
                {
                    login.Show();
                    users = Ui.Get<ComboBox>(login, "cmb_username").Items.Cast<string>().ToArray();
                    Ui.Get<ComboBox>(login, "cmb_username").Text = "admin";
                    Ui.Get<TextBox>(login, "txc_password").Text = "wrong";
                    // The wrong attempt must leave the same form open, because the second click
                    // below retries on it; the assertions expect exactly one text from this pair
                    // of clicks.
                    Ui.Get<Button>(login, "bt_login").PerformClick();
                    Ui.Get<TextBox>(login, "txc_password").Text = "admin";
                    Ui.Get<Button>(login, "bt_login").PerformClick();
                    // Read before the using block disposes the form.
                    result = login.DialogResult;
                }
            });
            Assert.Contains("admin", users);
            Assert.Equal(new[] { "ชื่อผู้ใช้หรือรหัสผ่านไม่ถูกต้อง" }, shown);
            Assert.Equal(DialogResult.OK, result);
            // Program.User_Level is static state that the successful login leaves behind, so it
            // can be checked outside Ui.Run.
            Assert.Equal("ADMIN", Program.User_Level);
        }

        [Fact]
        public void About_OpenFolder_Logout_AndExitAskFirst()
        {
            frm_main main = null;
            var shown = Ui.Run(() =>
            {
                main = Screen.Main();
                // The first text returned belongs to this item: the assertion ties it to the
                // program description.
                Ui.Get<ToolStripMenuItem>(main, "toolStripMenuItem1").PerformClick();
                // Opening the program folder adds no text, which is why only three are expected in
                // total.
                SettingsItem(main, "เปิดโฟลเดอร์โปรแกรม").PerformClick();
                // Logout and exit each ask for confirmation. The answer delegate below returns No
                // to both, so the user stays ADMIN and the window stays open until Dispose.
                Ui.Get<ToolStripMenuItem>(main, "setting_2_ToolStripMenuItem").PerformClick();
                Ui.Get<ToolStripMenuItem>(main, "setting_3_ToolStripMenuItem").PerformClick();
                Assert.Equal("ADMIN", Program.User_Level);
                main.Dispose();
            }, answer: _ => DialogResult.No);
            Assert.Equal("ระบบจัดการการเช่าห้อง RentRoom2026\nรองรับการจัดการห้องพัก ผู้เช่า สัญญา บิล และผู้ใช้งาน\nเวอร์ชัน: 1.0.0", shown[0]);
            Assert.Equal(new[] { "ต้องการออกจากระบบใช่หรือไม่?", "ต้องการออกจากโปรแกรมใช่หรือไม่?" }, shown.Skip(1));

            // From the program's start: logging out closes the main window without asking to close
            // the program, and the login comes again.
            int logins = 0;
            // Runs the whole program from its entry point. The first login form signs in as admin,
            // and a timer clicks logout once the main window is up. Logging out must bring the
            // login back, so the second login form, like any other dialog, is closed, which ends
            // the run.
            shown = Ui.Run(Program.Main, dialog =>
            {
                // A second login form is counted before it is closed, so logins reaching 2 proves
                // that logout returned to the login screen.
                if (!(dialog is frm_login login) || ++logins > 1) { dialog.Close(); return; }
                // The main window only appears after the login click returns, so the timer polls
                // every 100 ms. It disposes itself before clicking, so logout is pressed once.
                var logout = new Timer { Interval = 100 };
                logout.Tick += (s, e) =>
                {
                    // Visible filters out forms that are not yet shown, and !InvokeRequired keeps
                    // only forms created on the timer's own thread.
                    frm_main opened = Application.OpenForms.OfType<frm_main>().FirstOrDefault(f => f.Visible && !f.InvokeRequired);
                    if (opened == null) return;
                    logout.Dispose();
                    Ui.Get<ToolStripMenuItem>(opened, "setting_2_ToolStripMenuItem").PerformClick();
                };
                logout.Start();
                Ui.Get<ComboBox>(login, "cmb_username").Text = "admin";
                Ui.Get<TextBox>(login, "txc_password").Text = "admin";
                Ui.Get<Button>(login, "bt_login").PerformClick();
            });
            Assert.Equal(new[] { "ต้องการออกจากระบบใช่หรือไม่?" }, shown);
            Assert.Equal(2, logins);
            Assert.Equal("", Program.User_Level);
        }

        [Fact]
        public void BusinessSettings_AndUserManagement_FromTheMenu()
        {
            // A six-character slice of a new GUID keeps the name unique, so the duplicate check at
            // the end hits only the row this test adds.
            string name = "staff" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var shown = Ui.Run(() =>
            {
                frm_main main = Screen.Main();
                // The dialog delegate fills in and saves the business name. The Load call then
                // reads it back from storage rather than from the form.
                SettingsItem(main, "ข้อมูลผู้ประกอบการ / หอพัก").PerformClick();
                Assert.Equal("หอพักสุขใจ", BusinessInfoService.Load().BusinessName);

                Ui.Get<ToolStripMenuItem>(main, "data_6_ToolStripMenuItem").PerformClick();
                var users = main.MdiChildren.OfType<frm_UserManagement>().Single();
                // Clicking add with no username produces the second text, the empty-name warning;
                // the first text, from the business dialog, is not checked.
                Ui.Get<Button>(users, "bt_add").PerformClick();
                Ui.Get<TextBox>(users, "txc_username").Text = name;
                Ui.Get<TextBox>(users, "txc_password").Text = "pw";
                Ui.Get<Button>(users, "bt_add").PerformClick();
                // The grid is bound to a DataTable, so its Username column shows whether the save
                // reached the list.
                Assert.Contains(name, ((System.Data.DataTable)Ui.Get<DataGridView>(users, "dgv_users").DataSource).Rows.Cast<System.Data.DataRow>().Select(r => (string)r["Username"]));
                Ui.Get<TextBox>(users, "txc_username").Text = name;
                Ui.Get<TextBox>(users, "txc_password").Text = "pw";
                // The same name again must be refused: the fourth text only has to start with the
                // duplicate message, since more may follow it.
                Ui.Get<Button>(users, "bt_add").PerformClick();
                main.Dispose();
            }, dialog =>
            {
                Ui.Get<TextBox>(dialog, "_txtBusinessName").Text = "หอพักสุขใจ";
                // The save button is found by its caption among all buttons, including nested
                // ones, because it has no name to look up.
                Ui.AllButtons(dialog).First(b => b.Text == "บันทึก").PerformClick();
                dialog.Close();
            });
            Assert.Equal("บันทึกข้อมูลเรียบร้อย...", shown[2]);
            Assert.Equal("กรุณากรอกชื่อผู้ใช้", shown[1]);
            Assert.StartsWith("ไม่สามารถบันทึกข้อมูลซ้ำได้", shown[3]);
        }

        [Fact]
        public void ReportBrowsers_SearchCountRefreshAndExportExcel()
        {
            // The dialog delegate picks this path for every file dialog. The export writes HTML,
            // which is why the file is read back as UTF-8 text below.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xls");
            var shown = Ui.Run(() =>
            {
                string tenant = Data.Tenant();
                frm_main main = Screen.Main();
                Ui.Get<ToolStripMenuItem>(main, "report_1_ToolStripMenuItem").PerformClick();
                var browser = main.MdiChildren.OfType<frm_DataBrowser>().Single();
                Button refresh = Ui.Get<Button>(browser, "btnRefresh"), close = Ui.Get<Button>(browser, "btnClose");
                // Layout checks: refresh must sit left of the export buttons, and close must fit
                // inside its toolbar's client width.
                Assert.True(refresh.Right < Ui.Get<Button>(browser, "btnExportExcel").Left, "refresh beside the export buttons");
                Assert.True(close.Right <= close.Parent.ClientSize.Width, "close button inside the toolbar");
                var view = Ui.Get<System.Data.DataView>(browser, "_dataView");
                // Search text made of the tenant prefix and the id returned by Data.Tenant should
                // match exactly this test's tenant.
                Ui.Get<TextBox>(browser, "txtSearch").Text = "ผู้เช่า " + tenant;
                Assert.Equal(1, view.Count);
                // Replace removes digit grouping, so a count formatted with separators still
                // compares.
                Assert.Equal("จำนวนรายการ: 1", Ui.Get<Label>(browser, "lblRecordCount").Text.Replace(",", ""));
                var column = Ui.Get<ComboBox>(browser, "cmbFilterColumn");
                // Filtering on the last column makes the same search match nothing. The export
                // that follows then gives the first expected text, the no-data message, and writes
                // no file.
                column.SelectedIndex = column.Items.Count - 1;
                Assert.Equal(0, view.Count);
                Ui.Get<Button>(browser, "btnExportExcel").PerformClick();
                column.SelectedIndex = 0;
                // Refresh rebinds the view, so _dataView is fetched again; the search is still
                // applied and the view keeps its one row.
                Ui.Get<Button>(browser, "btnRefresh").PerformClick();
                Assert.Equal(1, Ui.Get<System.Data.DataView>(browser, "_dataView").Count);
                Ui.Get<Button>(browser, "btnExportExcel").PerformClick();
                foreach (string report in new[] { "report_2_ToolStripMenuItem", "report_3_ToolStripMenuItem", "report_4_ToolStripMenuItem" })
                    Ui.Get<ToolStripMenuItem>(main, report).PerformClick();
                // Each report item must open its own browser, giving four distinct form names, one
                // per item clicked.
                Assert.Equal(4, main.MdiChildren.OfType<frm_DataBrowser>().Select(f => f.Name).Distinct().Count());
                main.Dispose();
            }, dialog => Ui.ChooseFile(dialog, file));
            Assert.Equal(new[] { "ไม่มีข้อมูลสำหรับส่งออก", "ส่งออก Excel สำเร็จ" }, shown);
            string html = File.ReadAllText(file, Encoding.UTF8);
            Assert.Contains("<th>ชื่อผู้เช่า</th>", html);
            // Splitting on the literal <tr> gives one more piece than there are matches, so a
            // length of 2 means exactly one such tag in the file.
            Assert.Equal(2, html.Split(new[] { "<tr>" }, StringSplitOptions.None).Length);
        }

        [Fact]
        public void BillReports_InvoiceSummaryAndIncome_InThePreview_WithTotalsFromTheData()
        {
            var previews = new System.Collections.Generic.List<string>();
            var texts = new System.Collections.Generic.List<string[]>();
            var pages = new System.Collections.Generic.List<System.Drawing.Size>();
            int bill = 0;
            Ui.Run(() =>
            {
                // Syncing a June 2026 reading for a contracted room creates that month's bill row
                // in tbl_Process, whose AID is the bill the invoice dialog selects.
                int room = Data.Room(Data.RoomType());
                Data.Contract(room, Data.Tenant());
                MeterReadingService.SyncMeterReadings(new[] { new RentRoomVs2026_01.Api.Models.MeterReadingDto { RoomId = room, YearMonth = "2026-06", WaterMeter = 5, ElectricMeter = 9 } });
                bill = Convert.ToInt32(Data.Scalar("SELECT AID FROM tbl_Process WHERE YearMonth = @p0 AND Room_ID = @p1", "2026-06", room));
                frm_main main = Screen.Main();
                foreach (string report in new[] { "rpt_bill1_ToolStripMenuItem", "rpt_bill2_ToolStripMenuItem", "rpt_bill3_ToolStripMenuItem" })
                    Ui.Get<ToolStripMenuItem>(main, report).PerformClick();
                main.Dispose();
            }, dialog =>
            {
                previews.Add(dialog.Name + " " + dialog.Text);
                if (dialog is frm_BillReportParam)
                {
                    // The month must be chosen first; only the invoice's parameter dialog has a
                    // bill combo, hence the null check.
                    Ui.Get<ComboBox>(dialog, "cmbYearMonth").SelectedItem = "2026-06";
                    ComboBox bills = Ui.Get<ComboBox>(dialog, "cmbBill");
                    if (bills != null) bills.SelectedValue = bill;
                    Ui.Get<Button>(dialog, "btnOK").PerformClick();
                }
                else
                {
                    texts.Add(Ui.PreviewTexts(dialog));
                    // The page image's size shows the orientation; the preview's first control
                    // hosts the PictureBox.
                    pages.Add(dialog.Controls[0].Controls.OfType<PictureBox>().First().Image.Size);
                    dialog.Close();
                }
            });
            // Preview names are collapsed to one word and parameter dialogs are reduced to their
            // title after the first space. The expected order shows that the third report opens
            // its preview with no parameter dialog.
            Assert.Equal(new[] { "เลือกบิลที่ต้องการพิมพ์", "ReportPreview", "เลือกงวดบิล", "ReportPreview", "ReportPreview" },
                previews.Select(p => p.StartsWith("ReportPreview") ? "ReportPreview" : p.Substring(p.IndexOf(' ') + 1)));
            // The invoice is portrait; the two wide tables are printed landscape.
            Assert.Equal(new[] { false, true, true }, pages.Select(p => p.Width > p.Height));
            // Formats a database sum with N2 in the current culture so it compares with the
            // preview text, e.g. 4980 becomes "4,980.00" with comma grouping.
            string Money(string sql, params object[] values) => Convert.ToDecimal(Data.Scalar(sql, values)).ToString("N2");
            // Finds a label among the preview's texts and returns the cell that many places after
            // it, e.g. 5 after the totals label is the net amount and 1 is the rent.
            string After(string[] page, string label, int cell) => page[Array.IndexOf(page, label) + cell];
            Assert.Equal(Money("SELECT TotalAmount_net FROM tbl_Process WHERE AID = @p0", bill), After(texts[0], "ยอดรวมสุทธิ", 1));
            Assert.Equal(Money("SELECT SUM(TotalAmount_net) FROM tbl_Process WHERE YearMonth = @p0", "2026-06"), After(texts[1], "รวมทั้งหมด", 5));
            Assert.Equal(Money("SELECT SUM(RentalAmount) FROM tbl_Process WHERE YearMonth = @p0", "2026-06"), After(texts[1], "รวมทั้งหมด", 1));
            Assert.Equal(Money("SELECT SUM(TotalAmount_net) FROM tbl_Process"), After(texts[2], "รวม", 5));
            // The seventh cell after the income report's total is compared with the sum of rows
            // whose PaymentStatus is null or differs from the given status.
            Assert.Equal(Money("SELECT SUM(TotalAmount_net) FROM tbl_Process WHERE PaymentStatus IS NULL OR PaymentStatus <> @p0", "ชำระแล้ว"), After(texts[2], "รวม", 7));
        }

        [Fact]
        public void MeterSync_SettingsRestartAndTheApiForPhones()
        {
            int port = MeterApiTests.FreePort();
            int room = 0;
            string status = null, copied = null, qr = null;
            var shown = Ui.Run(() =>
            {
                room = Data.Room(Data.RoomType());
                Data.Contract(room, Data.Tenant());
                frm_main main = Screen.Main();
                // The settings dialog delegate enables sync on a free port and saves, copies the
                // URL and decodes the QR image. Only then is the API restarted and the status bar
                // label read.
                SettingsItem(main, "ตั้งค่า Sync...").PerformClick();
                SettingsItem(main, "เปิด API ใหม่").PerformClick();
                status = main.Controls.OfType<StatusStrip>().SelectMany(s => s.Items.OfType<ToolStripStatusLabel>()).First(l => l.Text.StartsWith("Sync มิเตอร์")).Text;
                Assert.True(MeterApiHost.IsRunning);
                main.Dispose();
            }, dialog =>
            {
                Ui.Get<CheckBox>(dialog, "_chkEnabled").Checked = true;
                Ui.Get<NumericUpDown>(dialog, "_numPort").Value = port;
                Ui.Get<Button>(dialog, "_btnSave").PerformClick();
                Ui.Get<Button>(dialog, "_btnCopyUrl").PerformClick();
                copied = Clipboard.GetText();
                if (Ui.Get<PictureBox>(dialog, "_picQr").Image is System.Drawing.Bitmap image)
                    qr = image.Width + "x" + image.Height + " " + new ZXing.BarcodeReader { Options = { PureBarcode = true } }.Decode(image)?.Text;
                dialog.Close();
            });
            try
            {
                // Only the first two texts are fixed; the restart may add more.
                Assert.Equal(new[] { "บันทึกการตั้งค่าแล้ว", "คัดลอก URL แล้ว" }, shown.Take(2));
                Assert.Equal(MeterApiHost.MobilePageUrl, copied);
                Assert.Equal("240x240 " + copied, qr);
                Assert.StartsWith("Sync มิเตอร์: เปิด — ", status);
                using (var http = new HttpClient())
                {
                    string root = "http://127.0.0.1:" + port + "/";
                    // Asking for July's rooms must list the contracted room.
                    JObject rooms = JObject.Parse(http.GetStringAsync(root + "api/rooms?yearMonth=2026-07").Result);
                    Assert.Contains(rooms["rooms"], r => (int)r["RoomId"] == room);
                    Func<string, HttpResponseMessage> post = body => http.PostAsync(root + "api/meters", new StringContent(body, Encoding.UTF8, "application/json")).Result;
                    // The {0} placeholder is filled with Replace rather than string.Format,
                    // because the JSON braces would break the format string.
                    string reading = "{\"Readings\":[{\"RoomId\":" + room + ",\"YearMonth\":\"2026-07\",\"WaterMeter\":{0},\"ElectricMeter\":20}]}";
                    JObject first = JObject.Parse(post(reading.Replace("{0}", "30")).Content.ReadAsStringAsync().Result);
                    Assert.Equal(1, (int)first["SuccessCount"]);
                    // A second reading for the same room and month updates the existing row: the
                    // message changes and the stored water reading becomes 31.
                    JObject again = JObject.Parse(post(reading.Replace("{0}", "31")).Content.ReadAsStringAsync().Result);
                    Assert.Equal("ห้อง " + room + ": อัปเดตมิเตอร์งวด 2026-07 สำเร็จ", (string)again["Messages"][0]);
                    Assert.Equal(31, Convert.ToInt32(Data.Scalar("SELECT CurrentWaterMeterReading FROM tbl_Process WHERE YearMonth = @p0 AND Room_ID = @p1", "2026-07", room)));
                    // An August water reading of 2, below July's 31, must fail.
                    JObject below = JObject.Parse(post(reading.Replace("2026-07", "2026-08").Replace("{0}", "2")).Content.ReadAsStringAsync().Result);
                    Assert.Equal(1, (int)below["FailedCount"]);
                    // An empty body is refused with HTTP 400.
                    Assert.Equal(400, (int)post("").StatusCode);
                    // The phone page served at /m must contain the endpoint it posts readings to.
                    Assert.Contains("api/meters", http.GetStringAsync(root + "m").Result);
                }
            }
            finally
            {
                MeterApiHost.Stop();
                MeterApiSettings.Save(false, 9080, "");
            }
        }

        [Fact]
        public void LicenceLabel_ShowsTheTrial_AndTheMenuOpensRegister()
        {
            var dialogs = new System.Collections.Generic.List<string>();
            string label = null;
            Ui.Run(() =>
            {
                frm_main main = Screen.Main();
                // The label text includes its padding spaces, so the assertion matches it exactly.
                label = main.Controls.OfType<StatusStrip>().Single().Items["lbl_licenseStatus"].Text;
                SettingsItem(main, "ลงทะเบียน License").PerformClick();
                main.Dispose();
            }, dialog => { dialogs.Add(dialog.Name); dialog.Close(); });
            Assert.Equal("  ทดลองใช้งาน : เหลือ 15 วัน  ", label);
            // The register menu item must open frm_register and no other dialog.
            Assert.Equal(new[] { "frm_register" }, dialogs);
        }
    }
}
