/*
 * Holds one process-wide LicenseSettings that LicenseManager reads through Current. Configure
 * checks the settings and stores them. Reading Current before any successful Configure throws, and
 * IsConfigured lets callers test for that first.
 */
using System;

namespace K_LicenseMaster.Core
{
    /// <summary>
    /// เก็บค่าตั้งค่า license ที่ LicenseManager ใช้ — ต้องเรียก Configure() ก่อนใช้งาน
    /// </summary>
    public static class LicenseConfig
    {
        /// <summary>
        /// Stays null until Configure succeeds, and both Current and IsConfigured test it.
        /// </summary>
        private static LicenseSettings _current;
        private static readonly object _lock = new object();

        public static LicenseSettings Current
        {
            get
            {
                if (_current == null)
                    throw new InvalidOperationException("เรียก LicenseConfig.Configure() ก่อนใช้งาน LicenseManager");
                return _current;
            }
        }

        public static bool IsConfigured => _current != null;

        public static void Configure(LicenseSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));
            if (string.IsNullOrWhiteSpace(settings.RegistryPath))
                throw new ArgumentException("RegistryPath is required", nameof(settings));
            if (string.IsNullOrWhiteSpace(settings.AppSecret))
                throw new ArgumentException("AppSecret is required", nameof(settings));
            // A TrialDays of zero or less is rejected, so the trial countdown always starts from
            // at least one day.
            if (settings.TrialDays < 1)
                throw new ArgumentOutOfRangeException(nameof(settings), "TrialDays must be >= 1");

            // Only the write is locked. Current and IsConfigured read the field without taking the
            // lock.
            lock (_lock)
            {
                _current = settings;
            }
        }

        /// <summary>
        /// Passes fixed values through Configure, so the same checks apply to them. A TrialDays of
        /// 15 passes the at-least-one rule.
        /// </summary>
        public static void ConfigureForKRecycle()
        {
            Configure(new LicenseSettings
            {
                RegistryPath       = "SOFTWARE\\KRecycle",
                AppSecret          = "YOUR-APP-SECRET",
                TrialDays          = 15,
                ProductDisplayName = "K_Recycle"
            });
        }
    }
}
