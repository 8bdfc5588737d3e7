/*
 * Checks the licence layer: trial start and expiry, key checks, settings validation, the register
 * form and the status bar label. The constructor captures the program's settings after
 * RentRoomLicenseConfig.Initialize and then sets up a fresh licence state. Dispose puts those
 * settings back, so each test's licence changes stay its own. Tests call the public LicenseManager
 * and LicenseBootstrap methods, then read form controls by name to see what a user would see.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using K_LicenseMaster.Core;
using K_LicenseMaster.UI;
using K_LicenseMaster.UI.Forms;
using Microsoft.Win32;
using RentRoomVs2026_01;
using Xunit;

namespace RentRoom.Tests
{
    public class LicenseTests : IDisposable
    {
        private readonly LicenseSettings _program;

        /// <summary>Each test has a licence of its own; the program's settings come back after it.</summary>
        public LicenseTests()
        {
            // Initialize runs first so that the program's own settings are the ones captured and
            // put back in Dispose.
            RentRoomLicenseConfig.Initialize();
            _program = LicenseConfig.Current;
            Ui.FreshLicense();
        }

        public void Dispose() => LicenseConfig.Configure(_program);

        /// <summary>The trial value as a user could change it by hand in the registry.</summary>
        private static string TrialValue
        {
            // TrialStart is read and written under the current settings' RegistryPath; the tests
            // below split its text on '|'.
            get => (string)Registry.CurrentUser.OpenSubKey(LicenseConfig.Current.RegistryPath).GetValue("TrialStart");
            set { using (var key = Registry.CurrentUser.CreateSubKey(LicenseConfig.Current.RegistryPath)) key.SetValue("TrialStart", value); }
        }

        [Fact]
        public void Trial_StartsOnce_AndLetsTheProgramIn()
        {
            // With no trial and no key the state is Expired and access is refused.
            Assert.Equal(LicenseManager.LicenseStatus.Expired, LicenseManager.GetStatus().Status);
            Assert.False(LicenseBootstrap.IsAccessAllowed());

            Assert.True(LicenseManager.StartTrial());
            var info = LicenseManager.GetStatus();
            Assert.Equal(LicenseManager.LicenseStatus.Trial, info.Status);
            // The default trial is 15 days, and a second StartTrial is refused.
            Assert.Equal(15, info.DaysLeft);
            Assert.False(LicenseManager.StartTrial());

            Assert.True(LicenseBootstrap.IsAccessAllowed());
            bool shown = false, answer = false;
            // When access is already allowed, the call must answer true without the register form
            // appearing.
            Ui.Run(() => answer = LicenseBootstrap.EnsureLicensedOrRegister(), f => { shown = true; f.Close(); });
            Assert.True(answer);
            Assert.False(shown);
        }

        [Fact]
        public void EditedTrialValue_IsExpired_AndTheTrialDoesNotStartAgain()
        {
            LicenseManager.StartTrial();
            // The stored value has two parts joined by '|'; each edit below breaks one of them: an
            // earlier start date, a replaced second part, or an unreadable date.
            string[] stored = TrialValue.Split('|');
            string yesterday = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            foreach (string edited in new[] { yesterday + "|" + stored[1], stored[0] + "|0000000000000000", "not a date|" + stored[1] })
            {
                TrialValue = edited;
                // Any edited value reports -1 days, counts as expired and also blocks a new trial.
                Assert.Equal(-1, LicenseManager.GetTrialDaysRemaining());
                Assert.Equal(LicenseManager.LicenseStatus.Expired, LicenseManager.GetStatus().Status);
                Assert.False(LicenseManager.StartTrial());
            }
        }

        [Fact]
        public void Keys_BlankOrWrongRefused_SavedTrimmedUpperCase()
        {
            Assert.False(LicenseManager.ValidateKey("  "));
            // A lower-case key of the right shape is refused; SaveKey still stores the text
            // trimmed and upper-cased, and a stored wrong key grants no access.
            Assert.False(LicenseManager.ValidateKey("abcd-1234-abcd-1234"));
            LicenseManager.SaveKey("  abcd-1234-abcd-1234 ");
            Assert.Equal("ABCD-1234-ABCD-1234", LicenseManager.LoadSavedKey());
            Assert.False(LicenseManager.IsLicensed());
            Assert.False(LicenseBootstrap.IsAccessAllowed());
        }

        [Fact]
        public void Configure_RefusesInvalidSettings_AndKeepsTheCurrentOnes()
        {
            var before = LicenseConfig.Current;
            // Each bad setting throws its own exception type and leaves Current as the same object
            // as before.
            Assert.Throws<ArgumentNullException>(() => LicenseConfig.Configure(null));
            Assert.Throws<ArgumentException>(() => LicenseConfig.Configure(new LicenseSettings { RegistryPath = " " }));
            Assert.Throws<ArgumentException>(() => LicenseConfig.Configure(new LicenseSettings { AppSecret = "" }));
            Assert.Throws<ArgumentOutOfRangeException>(() => LicenseConfig.Configure(new LicenseSettings { TrialDays = 0 }));
            Assert.Same(before, LicenseConfig.Current);
        }

        [Fact]
        public void RegisterForm_OnLoad_ShowsTrialButtonOrTrialState()
        {
            // With seven trial days and none started, the trial button shows that day count; once
            // started, the button hides and the label shows the days left.
            Ui.FreshLicense(trialDays: 7);
            using (var f = new frm_register())
            {
                f.Show();
                Assert.True(Ui.Get<Button>(f, "bt_trial").Visible);
                Assert.Equal("ทดลองใช้งาน 7 วัน", Ui.Get<Button>(f, "bt_trial").Text);
                Assert.Equal(LicenseManager.GetMachineId(), Ui.Get<TextBox>(f, "txc_machineId").Text);
            }
            LicenseManager.StartTrial();
            using (var f = new frm_register())
            {
                f.Show();
                Assert.False(Ui.Get<Button>(f, "bt_trial").Visible);
                Assert.Equal("กำลังทดลองใช้งาน : เหลือ 7 วัน", Ui.Get<Label>(f, "lbl_trialInfo").Text);
            }
        }

        [Fact]
        public void RegisterForm_CopiesAndShowsTheMachineId_RefusesBlankAndWrongKeys_TrialButtonStartsTrial()
        {
            using (var f = new frm_register())
            {
                f.Show();
                string machineId = Ui.Get<TextBox>(f, "txc_machineId").Text, copied = null, qr = null;
                var copiedShown = Ui.Run(() =>
                {
                    // Copy puts the machine id on the clipboard with one confirmation text; the QR
                    // button opens a form whose label holds the id and whose picture box has an
                    // image.
                    Ui.Get<Button>(f, "bt_copy").PerformClick();
                    copied = Clipboard.GetText();
                    Ui.Get<Button>(f, "bt_qr").PerformClick();
                }, q => { qr = Ui.Get<Label>(q, "lbl_value").Text + (Ui.Get<PictureBox>(q, "pic_qr").Image != null ? " +image" : ""); q.Close(); });
                Assert.Equal(new[] { "คัดลอก Machine ID แล้ว" }, copiedShown);
                Assert.Equal(machineId, copied);
                Assert.Equal(machineId + " +image", qr);

                var status = Ui.Get<Label>(f, "lbl_status");
                // Registering with an empty key shows the enter-key text; a wrong key shows the
                // invalid-key text and saves nothing, so LoadSavedKey gives an empty string.
                Ui.Get<Button>(f, "bt_register").PerformClick();
                Assert.Equal("กรุณากรอก License Key", status.Text);

                Ui.Get<TextBox>(f, "txc_licenseKey").Text = "AAAA-BBBB-CCCC-DDDD";
                Ui.Get<Button>(f, "bt_register").PerformClick();
                Assert.Equal("License Key ไม่ถูกต้อง กรุณาตรวจสอบอีกครั้ง", status.Text);
                Assert.Equal("", LicenseManager.LoadSavedKey());

                // The trial button starts the default 15-day trial, shows one confirmation and
                // sets the form's DialogResult to OK.
                var shown = Ui.Run(() => Ui.Get<Button>(f, "bt_trial").PerformClick());
                Assert.Equal(new[] { "เริ่มทดลองใช้งาน 15 วันแล้ว" }, shown);
                Assert.Equal(DialogResult.OK, f.DialogResult);
                Assert.Equal(LicenseManager.LicenseStatus.Trial, LicenseManager.GetStatus().Status);
            }
        }

        [Fact]
        public void EnsureLicensedOrRegister_WithoutTrial_AnswersByTheDialog()
        {
            bool answer = true;
            // Closing the dialog without a choice answers false; pressing its trial button answers
            // true and allows access from then on.
            Ui.Run(() => answer = LicenseBootstrap.EnsureLicensedOrRegister(), f => f.Close());
            Assert.False(answer);
            Assert.False(LicenseBootstrap.IsAccessAllowed());

            Ui.Run(() => answer = LicenseBootstrap.EnsureLicensedOrRegister(),
                f => Ui.Get<Button>(f, "bt_trial").PerformClick());
            Assert.True(answer);
            Assert.True(LicenseBootstrap.IsAccessAllowed());
        }

        [Fact]
        public void StatusBarLabel_OneLabel_TextAndColourPerStatus()
        {
            using (var strip = new StatusStrip())
            {
                Func<ToolStripItem> label = () => strip.Items.Cast<ToolStripItem>().Single(i => i.Name == "lbl_licenseStatus");
                // Update is called twice to check that it reuses one label instead of adding a
                // second; Single would throw on two.
                LicenseStatusBarHelper.Update(strip);
                LicenseStatusBarHelper.Update(strip);
                // The expired state shows in red.
                Assert.Equal("  หมดอายุ License  ", label().Text);
                Assert.Equal(Color.Red, label().ForeColor);

                // Three days left or fewer is red.
                Ui.FreshLicense(trialDays: 3);
                LicenseManager.StartTrial();
                LicenseStatusBarHelper.Update(strip);
                Assert.Equal("  ทดลองใช้งาน : เหลือ 3 วัน  ", label().Text);
                Assert.Equal(Color.Red, label().ForeColor);

                // A bypass replaces the text with the given one and shows it in green.
                LicenseStatusBarHelper.Update(strip, bypassLicense: true, bypassText: "admin");
                Assert.Equal("admin", label().Text);
                Assert.Equal(Color.Green, label().ForeColor);
            }
        }
    }
}
