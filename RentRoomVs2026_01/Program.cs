/*
 * The entry point stops unless the license check passes, then loads connection settings, applies
 * schema updates and records the server and database names. It then alternates the login dialog
 * and the main form. The static fields hold the logged-in user and database for the rest of the
 * program.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using K_LicenseMaster.UI;
using RentRoomVs2026_01.Forms;

namespace RentRoomVs2026_01
{
    public static class Program
    {
        // ผู้ใช้ที่เข้าสู่ระบบ
        public static int User_ID;
        public static string User_Name = "";
        public static string User_Level = "";
        public static bool User_CanSave;
        public static bool User_CanDelete;

        // ฐานข้อมูลที่ใช้งาน
        public static string DB_serverName = "";
        public static string DB_name = "";

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            RentRoomLicenseConfig.Initialize();
            if (!LicenseBootstrap.EnsureLicensedOrRegister() || !LicenseBootstrap.IsAccessAllowed())
                return;

            ConnectionSettings.Initialize();
            // Schema updates run before the first login, so every query after it sees the updated
            // tables.
            DatabaseSchemaUpdater.ApplyPendingUpdates();
            var connection = new SqlConnectionStringBuilder(ConnectionSettings.ConnectionString);
            DB_serverName = connection.DataSource;
            DB_name = connection.InitialCatalog;

            // After a logout (the user is cleared) the login comes again.
            do
            {
                // The loop repeats only while User_ID is 0 after the main form closes. A user
                // still set, or a login dialog that is not OK, ends the program.
                using (var login = new frm_login())
                {
                    if (login.ShowDialog() != DialogResult.OK)
                        return;
                }

                Application.Run(new frm_main());
            }
            while (User_ID == 0);
        }
    }
}
