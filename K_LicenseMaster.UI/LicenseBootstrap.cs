using System.Windows.Forms;
using K_LicenseMaster.Core;
using K_LicenseMaster.UI.Forms;

namespace K_LicenseMaster.UI
{
    public static class LicenseBootstrap
    {
        /// <summary>
        /// Any status other than Expired returns true without showing the dialog. Callers
        /// that need Licensed or Trial should use IsAccessAllowed instead.
        /// </summary>
        public static bool EnsureLicensedOrRegister(IWin32Window owner = null)
        {
            var info = LicenseManager.GetStatus();
            if (info.Status != LicenseManager.LicenseStatus.Expired)
                return true;

            using (var f = new frm_register())
            {
                DialogResult r = owner == null ? f.ShowDialog() : f.ShowDialog(owner);
                if (r != DialogResult.OK) return false;
                // Status is read again because an OK result alone does not prove that a key or
                // trial was stored.
                var after = LicenseManager.GetStatus();
                return after.Status != LicenseManager.LicenseStatus.Expired;
            }
        }

        /// <summary>
        /// Only Licensed and Trial allow access. Every other status is denied.
        /// </summary>
        public static bool IsAccessAllowed()
        {
            var info = LicenseManager.GetStatus();
            return info.Status == LicenseManager.LicenseStatus.Licensed
                || info.Status == LicenseManager.LicenseStatus.Trial;
        }

        public static LicenseManager.LicenseInfo GetStatus()
        {
            return LicenseManager.GetStatus();
        }
    }
}
