/*
 * Registers this program's licensing settings with LicenseConfig: registry path, app secret, a
 * 15-day trial and the display name. Once LicenseConfig reports it is configured, later calls do
 * nothing.
 */
using K_LicenseMaster.Core;

namespace RentRoomVs2026_01
{
    public static class RentRoomLicenseConfig
    {
        public const string RegistryPath = @"SOFTWARE\RentRoom2026";
        public const string AppSecret = "YOUR_APP_SECRET";

        public static void Initialize()
        {
            if (LicenseConfig.IsConfigured)
            {
                return;
            }

            LicenseConfig.Configure(new LicenseSettings
            {
                RegistryPath = RegistryPath,
                AppSecret = AppSecret,
                TrialDays = 15,
                ProductDisplayName = "ระบบจัดการการเช่าห้อง RentRoom"
            });
        }
    }
}
