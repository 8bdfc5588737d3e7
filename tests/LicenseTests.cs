using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using K_LicenseMaster.Core;
using K_LicenseMaster.UI;
using K_LicenseMaster.UI.Forms;
using Microsoft.Win32;
using Xunit;

namespace RentRoom.Tests
{
    public class LicenseTests
    {
        public LicenseTests() => Ui.FreshLicense();

        /// <summary>Stores a trial start the way StartTrial does, signed for this machine.</summary>
        private static void StoreTrial(string date, string signature = null)
        {
            signature = signature ?? (string)typeof(LicenseManager)
                .GetMethod("SignDate", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { date });
            using (var key = Registry.CurrentUser.CreateSubKey(LicenseConfig.Current.RegistryPath))
                key.SetValue("TrialStart", date + "|" + signature);
        }

        private static string Day(int offset, int eraShift = 0)
        {
            DateTime d = DateTime.Today.AddDays(offset);
            return new DateTime(d.Year + eraShift, d.Month, d.Day).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void Trial_StartsOnce_AndLetsTheProgramIn()
        {
            Assert.Equal(LicenseManager.LicenseStatus.Expired, LicenseManager.GetStatus().Status);
            Assert.False(LicenseBootstrap.IsAccessAllowed());

            Assert.True(LicenseManager.StartTrial());
            var info = LicenseManager.GetStatus();
            Assert.Equal(LicenseManager.LicenseStatus.Trial, info.Status);
            Assert.Equal(15, info.DaysLeft);
            Assert.False(LicenseManager.StartTrial());

            Assert.True(LicenseBootstrap.IsAccessAllowed());
            bool shown = false;
            Assert.True(LicenseBootstrap.EnsureLicensedOrRegister());
            Ui.Run(() => LicenseBootstrap.EnsureLicensedOrRegister(), f => { shown = true; f.Close(); });
            Assert.False(shown);
        }

        [Fact]
        public void TrialDaysLeft_AreTrialDaysLessDaysUsed_WithinZeroAndTrialDays()
        {
            StoreTrial(Day(-10));
            Assert.Equal(5, LicenseManager.GetTrialDaysRemaining());
            StoreTrial(Day(3));
            Assert.Equal(15, LicenseManager.GetTrialDaysRemaining());
            StoreTrial(Day(-5, 543));
            Assert.Equal(10, LicenseManager.GetTrialDaysRemaining());
            StoreTrial(Day(-15));
            Assert.Equal(0, LicenseManager.GetTrialDaysRemaining());
            Assert.Equal(LicenseManager.LicenseStatus.Expired, LicenseManager.GetStatus().Status);
        }

        [Fact]
        public void EditedTrialValue_IsExpired()
        {
            LicenseManager.StartTrial();
            string stored = (string)Registry.CurrentUser.OpenSubKey(LicenseConfig.Current.RegistryPath).GetValue("TrialStart");
            string sig = stored.Split('|')[1];

            StoreTrial(Day(5), sig);
            Assert.Equal(-1, LicenseManager.GetTrialDaysRemaining());
            StoreTrial(Day(0), "0000000000000000");
            Assert.Equal(LicenseManager.LicenseStatus.Expired, LicenseManager.GetStatus().Status);
            Assert.False(LicenseManager.StartTrial());
        }

        [Fact]
        public void Keys_BlankOrWrongRefused_SavedTrimmedUpperCase()
        {
            Assert.False(LicenseManager.ValidateKey("  "));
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
            Assert.Throws<ArgumentNullException>(() => LicenseConfig.Configure(null));
            Assert.Throws<ArgumentException>(() => LicenseConfig.Configure(new LicenseSettings { RegistryPath = " " }));
            Assert.Throws<ArgumentException>(() => LicenseConfig.Configure(new LicenseSettings { AppSecret = "" }));
            Assert.Throws<ArgumentOutOfRangeException>(() => LicenseConfig.Configure(new LicenseSettings { TrialDays = 0 }));
            Assert.Same(before, LicenseConfig.Current);
        }

        [Fact]
        public void RegisterForm_OnLoad_ShowsTrialButtonOrTrialState()
        {
            using (var f = new frm_register())
            {
                f.Show();
                Assert.True(Ui.Get<Button>(f, "bt_trial").Visible);
                Assert.Equal("ทดลองใช้งาน 15 วัน", Ui.Get<Button>(f, "bt_trial").Text);
                Assert.Equal(LicenseManager.GetMachineId(), Ui.Get<TextBox>(f, "txc_machineId").Text);
            }
            StoreTrial(Day(-4));
            using (var f = new frm_register())
            {
                f.Show();
                Assert.False(Ui.Get<Button>(f, "bt_trial").Visible);
                Assert.Equal("กำลังทดลองใช้งาน : เหลือ 11 วัน", Ui.Get<Label>(f, "lbl_trialInfo").Text);
            }
            StoreTrial(Day(-20));
            using (var f = new frm_register())
            {
                f.Show();
                Assert.False(Ui.Get<Button>(f, "bt_trial").Visible);
                Assert.Equal("หมดอายุทดลองใช้งานแล้ว กรุณาลงทะเบียน", Ui.Get<Label>(f, "lbl_trialInfo").Text);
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
                    Ui.Get<Button>(f, "bt_copy").PerformClick();
                    copied = Clipboard.GetText();
                    Ui.Get<Button>(f, "bt_qr").PerformClick();
                }, q => { qr = Ui.Get<Label>(q, "lbl_value").Text + (Ui.Get<PictureBox>(q, "pic_qr").Image != null ? " +image" : ""); q.Close(); });
                Assert.Equal(new[] { "คัดลอก Machine ID แล้ว" }, copiedShown);
                Assert.Equal(machineId, copied);
                Assert.Equal(machineId + " +image", qr);

                var status = Ui.Get<Label>(f, "lbl_status");
                Ui.Get<Button>(f, "bt_register").PerformClick();
                Assert.Equal("กรุณากรอก License Key", status.Text);

                Ui.Get<TextBox>(f, "txc_licenseKey").Text = "AAAA-BBBB-CCCC-DDDD";
                Ui.Get<Button>(f, "bt_register").PerformClick();
                Assert.Equal("License Key ไม่ถูกต้อง กรุณาตรวจสอบอีกครั้ง", status.Text);
                Assert.Equal("", LicenseManager.LoadSavedKey());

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
                LicenseStatusBarHelper.Update(strip);
                LicenseStatusBarHelper.Update(strip);
                Assert.Equal("  หมดอายุ License  ", label().Text);
                Assert.Equal(Color.Red, label().ForeColor);

                StoreTrial(Day(-11));
                LicenseStatusBarHelper.Update(strip);
                Assert.Equal("  ทดลองใช้งาน : เหลือ 4 วัน  ", label().Text);
                Assert.Equal(Color.DarkOrange, label().ForeColor);

                StoreTrial(Day(-12));
                LicenseStatusBarHelper.Update(strip);
                Assert.Equal(Color.Red, label().ForeColor);

                LicenseStatusBarHelper.Update(strip, bypassLicense: true, bypassText: "admin");
                Assert.Equal("admin", label().Text);
                Assert.Equal(Color.Green, label().ForeColor);
            }
        }
    }
}
