/*
 * Decides whether the app runs licensed, in trial or expired. It stores a license key and a signed
 * trial start date under the configured registry path in HKEY_CURRENT_USER. A machine ID built
 * from CPU, network card and disk identifiers feeds both the key (an HMAC of that ID under the app
 * secret) and the trial signature, so both are tied to the machine they were made on. GetStatus
 * checks the saved key first and only then falls back to the trial countdown.
 * LicenseConfig.Configure must run before any member that reads LicenseConfig.Current.
 */
using System;
using System.Globalization;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace K_LicenseMaster.Core
{
    /// <summary>
    /// ตรวจสอบและจัดการ Trial / License key
    /// ต้องเรียก LicenseConfig.Configure() ก่อนใช้งาน
    /// </summary>
    public static class LicenseManager
    {
        private const string REG_KEY   = "License";
        private const string REG_TRIAL = "TrialStart";

        /// <summary>จำนวนวัน trial ที่กำหนดไว้ใน LicenseConfig</summary>
        public static int TrialDays => LicenseConfig.Current.TrialDays;

        /// <summary>
        /// A valid saved key wins even after the trial has ended. A remaining count of -1 (no
        /// record or a bad one) and a count of 0 both give Expired, so a fresh install shows Trial
        /// only after StartTrial has been called.
        /// </summary>
        public static LicenseInfo GetStatus()
        {
            if (IsLicensed())
                return new LicenseInfo { Status = LicenseStatus.Licensed, DaysLeft = 0 };

            int days = GetTrialDaysRemaining();
            if (days > 0)
                return new LicenseInfo { Status = LicenseStatus.Trial, DaysLeft = days };

            return new LicenseInfo { Status = LicenseStatus.Expired, DaysLeft = 0 };
        }

        /// <summary>
        /// Returns -1 when there is no record, no '|' separator, a signature that doesn't match
        /// this machine and secret, or a date that won't parse. Otherwise it returns a value from 0
        /// up to TrialDays.
        /// </summary>
        public static int GetTrialDaysRemaining()
        {
            string stored = LoadTrialStart();
            if (string.IsNullOrEmpty(stored)) return -1;

            // Splits at the last '|', which is the separator StartTrial writes between the date
            // and its signature.
            int sep = stored.LastIndexOf('|');
            if (sep < 0) return -1;

            string dateStr = stored.Substring(0, sep);
            string sig    = stored.Substring(sep + 1);

            if (sig != SignDate(dateStr)) return -1;
            if (!TryParseTrialDate(dateStr, out DateTime trialStart)) return -1;

            // Example with TrialDays 15: 3 whole days since the start leaves 12. A start date in
            // the future is clamped to 0 used days, so all 15 remain. 15 or more used days returns
            // 0.
            int usedDays   = (DateTime.Today - trialStart).Days;
            if (usedDays < 0) usedDays = 0;

            int daysLeft = TrialDays - usedDays;
            if (daysLeft >  TrialDays) daysLeft = TrialDays;
            if (daysLeft <= 0) return 0;

            return daysLeft;
        }

        public static bool StartTrial()
        {
            // Returns false and leaves any existing record alone, valid or not, so calling this
            // again does not restart a trial.
            if (!string.IsNullOrEmpty(LoadTrialStart())) return false;

            // The date is written as invariant yyyy-MM-dd and signed as that exact text, which is
            // the text GetTrialDaysRemaining signs again when it checks.
            string dateStr = FormatTrialDate(DateTime.Today);
            string sig     = SignDate(dateStr);

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LicenseConfig.Current.RegistryPath))
            {
                key.SetValue(REG_TRIAL, dateStr + "|" + sig);
            }
            return true;
        }

        public static bool IsTrialStarted() => !string.IsNullOrEmpty(LoadTrialStart());

        /// <summary>
        /// Joins the three identifiers with '|', hashes them with MD5 and keeps the first 8 bytes
        /// as 16 uppercase hex digits. An unreadable identifier adds its fixed fallback text, and
        /// the ID changes whenever any identifier changes.
        /// </summary>
        public static string GetMachineId()
        {
            string raw = GetCpuId() + "|" + GetMacAddress() + "|" + GetHddSerial();
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(raw));
                var sb = new StringBuilder();
                for (int i = 0; i < 8; i++) sb.Append(hash[i].ToString("X2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Trims the ID and makes it upper case, so casing and spaces in the input don't change the
        /// key. Takes the first 8 HMAC-SHA256 bytes as 16 hex digits, grouped as
        /// XXXX-XXXX-XXXX-XXXX. A null machineId throws.
        /// </summary>
        public static string GenerateKey(string machineId)
        {
            machineId = machineId.ToUpperInvariant().Trim();
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(LicenseConfig.Current.AppSecret)))
            {
                byte[] sig = hmac.ComputeHash(Encoding.UTF8.GetBytes(machineId));
                var sb = new StringBuilder();
                for (int i = 0; i < 8; i++) sb.Append(sig[i].ToString("X2"));
                string hex = sb.ToString();
                return hex.Substring(0,4) + "-" + hex.Substring(4,4) + "-"
                     + hex.Substring(8,4) + "-" + hex.Substring(12,4);
            }
        }

        /// <summary>
        /// Builds the expected key for this machine and compares the trimmed, upper-cased input
        /// against it ordinally. The dashes are part of the compared text, so they must be present.
        /// </summary>
        public static bool ValidateKey(string licenseKey)
        {
            if (string.IsNullOrWhiteSpace(licenseKey)) return false;
            string expected = GenerateKey(GetMachineId());
            return string.Equals(licenseKey.Trim().ToUpperInvariant(),
                                 expected.ToUpperInvariant(),
                                 StringComparison.Ordinal);
        }

        /// <summary>
        /// Normalises the key the same way ValidateKey compares it, but stores any string without
        /// validating it.
        /// </summary>
        public static void SaveKey(string licenseKey)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LicenseConfig.Current.RegistryPath))
            {
                key.SetValue(REG_KEY, licenseKey.Trim().ToUpperInvariant());
            }
        }

        public static string LoadSavedKey()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LicenseConfig.Current.RegistryPath))
            {
                // A missing subkey, missing value or non-string value yields an empty string,
                // which ValidateKey treats as invalid.
                return key?.GetValue(REG_KEY) as string ?? string.Empty;
            }
        }

        public static bool IsLicensed() => ValidateKey(LoadSavedKey());

        private static string GetCpuId()
        {
            try
            {
                // Only the first processor returned is used; if there are no rows the method falls
                // through to "NOCPU".
                using (var s = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
                    foreach (ManagementObject obj in s.Get())
                        return obj["ProcessorId"]?.ToString() ?? "NOCPU";
            }
            catch { }
            return "NOCPU";
        }

        private static string GetMacAddress()
        {
            try
            {
                // Takes the first non-loopback interface that is up, in the order the system lists
                // them.
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                    if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback
                        && nic.OperationalStatus == OperationalStatus.Up)
                        return nic.GetPhysicalAddress().ToString();
            }
            catch { }
            return "NOMAC";
        }

        private static string GetHddSerial()
        {
            try
            {
                // Uses only the first disk drive's serial, trimmed.
                using (var s = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_DiskDrive"))
                    foreach (ManagementObject obj in s.Get())
                        return obj["SerialNumber"]?.ToString()?.Trim() ?? "NOHDD";
            }
            catch { }
            return "NOHDD";
        }

        private static string LoadTrialStart()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LicenseConfig.Current.RegistryPath))
            {
                return key?.GetValue(REG_TRIAL) as string ?? string.Empty;
            }
        }

        /// <summary>ใช้รูปแบบ ค.ศ. เสมอ — ไม่แสดงปี พ.ศ.</summary>
        private static string FormatTrialDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>แปลงวันที่ trial (รองรับ ISO ค.ศ. และเก่าที่บันทึกเป็น พ.ศ.)</summary>
        private static bool TryParseTrialDate(string dateStr, out DateTime trialStart)
        {
            if (!DateTime.TryParseExact(dateStr,
                                        "yyyy-MM-dd",
                                        CultureInfo.InvariantCulture,
                                        DateTimeStyles.None,
                                        out trialStart))
                return false;

            // Converts Buddhist-era years: a year of at least 2400 that is also more than one year
            // ahead of today is reduced by 543. The signature was already checked against the
            // unconverted text.
            int year = trialStart.Year;
            int today = DateTime.Today.Year;
            if (year > today + 1 && year >= 2400)
                trialStart = new DateTime(year - 543, trialStart.Month, trialStart.Day);

            return true;
        }

        private static string SignDate(string dateStr)
        {
            // Keys the HMAC with the app secret plus the machine ID, so a trial record verifies
            // only on the machine and secret it was written with. Returns the first 8 bytes as 16
            // hex digits.
            string machineId = GetMachineId();
            string secret    = LicenseConfig.Current.AppSecret + machineId;
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secret)))
            {
                byte[] sig = hmac.ComputeHash(Encoding.UTF8.GetBytes(dateStr));
                var sb = new StringBuilder();
                for (int i = 0; i < 8; i++) sb.Append(sig[i].ToString("X2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// DaysLeft is nonzero only for Trial; GetStatus sets it to 0 for Licensed and Expired.
        /// </summary>
        public class LicenseInfo
        {
            public LicenseStatus Status   { get; set; }
            public int           DaysLeft { get; set; }
        }

        public enum LicenseStatus { Licensed, Trial, Expired }
    }
}
