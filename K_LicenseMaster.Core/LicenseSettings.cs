/*
 * Settings passed to LicenseConfig.Configure. Every default except ProductDisplayName matches
 * ConfigureForKRecycle's values.
 */
namespace K_LicenseMaster.Core
{
    public sealed class LicenseSettings
    {
        public string RegistryPath       { get; set; } = "SOFTWARE\\KRecycle";
        public string AppSecret          { get; set; } = "YOUR-APP-SECRET";
        public int    TrialDays          { get; set; } = 15;
        public string ProductDisplayName { get; set; } = "โปรแกรม";
    }
}
