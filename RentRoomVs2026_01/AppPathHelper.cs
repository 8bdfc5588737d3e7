/*
 * Finds the folder that holds the running program and opens it in Windows Explorer.
 * GetProgramDirectory tries the executable path, then the assembly location, then the domain base
 * directory. OpenProgramLocation throws when that folder does not exist. TryOpenProgramLocation
 * turns any failure into a warning box and a false result.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RentRoomVs2026_01
{
    public static class AppPathHelper
    {
        public static string GetProgramDirectory()
        {
            string executablePath = Application.ExecutablePath;
            if (string.IsNullOrWhiteSpace(executablePath))
            {
                // An empty or blank executable path falls back to the executing assembly's file
                // location.
                executablePath = Assembly.GetExecutingAssembly().Location;
            }

            string directory = Path.GetDirectoryName(executablePath);
            if (!string.IsNullOrWhiteSpace(directory))
            {
                return directory;
            }

            // Reached when no directory part can be taken from the path, for example a root path
            // or a bare file name.
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static void OpenProgramLocation()
        {
            string programDirectory = GetProgramDirectory();
            if (!Directory.Exists(programDirectory))
            {
                throw new DirectoryNotFoundException(programDirectory);
            }

            Process.Start("explorer.exe", programDirectory);
        }

        public static bool TryOpenProgramLocation(IWin32Window owner = null)
        {
            try
            {
                OpenProgramLocation();
                return true;
            }
            catch (Exception ex)
            {
                // The warning adds the resolved folder path after the error text, so the user
                // still sees where the program lives.
                MessageBox.Show(owner, "ไม่สามารถเปิดโฟลเดอร์ได้: " + ex.Message + Environment.NewLine + GetProgramDirectory(), "เปิดโฟลเดอร์โปรแกรม", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
    }
}
