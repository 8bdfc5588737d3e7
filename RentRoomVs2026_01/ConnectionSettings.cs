/*
 * Works out once per process which SQL Server connection string to use, and caches it. The first
 * read of ConnectionString, or a call to Initialize, builds a list of candidates: the saved
 * external file, then the ConnectDB entry in the app config, then fixed fallbacks. It opens a
 * connection with each candidate in turn. The first one that opens is written back to the external
 * file and kept. If none opens, the first candidate is kept anyway. Later reads return the cached
 * string and do not touch the server again until the process restarts.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using RentRoomVs2026_01.Core;

namespace RentRoomVs2026_01
{
    public static class ConnectionSettings
    {
        public const string DefaultConnectionString = "Server=(local)\\SQLEXPRESS;Database=RoomRentalDB;User Id=scale;Password=YOUR_PASSWORD;TrustServerCertificate=True";
        /// <summary>
        /// The folder is the machine-wide common application data folder, so every Windows user on
        /// the machine reads the same saved string.
        /// </summary>
        public static readonly string ConfigDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RentRoom2026");
        public static readonly string ExternalConfigPath = Path.Combine(ConfigDirectory, "ConnectDB.config");

        private static readonly object ResolveLock = new object();
        /// <summary>
        /// Null until the first resolution; once set, it never changes for the life of the process,
        /// even if it holds a string that did not connect.
        /// </summary>
        private static string _resolvedConnectionString;

        public static string ConnectionString
        {
            get
            {
                // Double-checked locking: the check before the lock avoids locking on every later
                // read, and the check inside the lock stops two threads from both probing the
                // server.
                if (_resolvedConnectionString != null)
                {
                    return _resolvedConnectionString;
                }

                lock (ResolveLock)
                {
                    if (_resolvedConnectionString != null)
                    {
                        return _resolvedConnectionString;
                    }

                    _resolvedConnectionString = ResolveWorkingConnectionString();
                    return _resolvedConnectionString;
                }
            }
        }

        public static void Initialize()
        {
            // Reading the property triggers the probing now, instead of on the first database
            // call.
            string unused = ConnectionString;
        }

        public static void SaveExternalConfig(string connectionString)
        {
            // A blank string is ignored, and any existing file is left as it is.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                return;
            }

            Directory.CreateDirectory(ConfigDirectory);
            File.WriteAllText(ExternalConfigPath, connectionString.Trim(), Encoding.UTF8);
        }

        private static string ResolveWorkingConnectionString()
        {
            IEnumerable<string> candidates = BuildCandidates();
            foreach (string candidate in candidates)
            {
                if (TryOpen(candidate))
                {
                    // The first string that opens is saved, so on the next start the external file
                    // is tried first. A folder that can't be written only loses that; the string
                    // still works and is cached.
                    try
                    {
                        SaveExternalConfig(candidate);
                    }
                    catch (IOException)
                    {
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                    return candidate;
                }
            }

            // When nothing opens, the first candidate is kept: the saved file's string if there is
            // one, else the config entry, else the default. The list is never empty, because the
            // fixed strings are always added, so the ?? is only a guard.
            return candidates.FirstOrDefault() ?? DefaultConnectionString;
        }

        private static List<string> BuildCandidates()
        {
            List<string> candidates = new List<string>();

            // List order sets priority: saved file, then app config, then four fixed strings
            // covering two server names and two logins.
            if (File.Exists(ExternalConfigPath))
            {
                string configured = File.ReadAllText(ExternalConfigPath).Trim();
                if (!string.IsNullOrWhiteSpace(configured))
                {
                    candidates.Add(configured);
                }
            }

            // A malformed app config only drops this candidate; it does not stop the search.
            try
            {
                ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["ConnectDB"];
                if (settings != null && !string.IsNullOrWhiteSpace(settings.ConnectionString))
                {
                    candidates.Add(settings.ConnectionString);
                }
            }
            catch (ConfigurationErrorsException)
            {
            }

            candidates.Add(DefaultConnectionString);
            candidates.Add("Server=.\\SQLEXPRESS;Database=RoomRentalDB;User Id=scale;Password=YOUR_PASSWORD;TrustServerCertificate=True");
            candidates.Add("Server=(local)\\SQLEXPRESS;Database=RoomRentalDB;User Id=sa;Password=YOUR_PASSWORD;TrustServerCertificate=True");
            candidates.Add("Server=.\\SQLEXPRESS;Database=RoomRentalDB;User Id=sa;Password=YOUR_PASSWORD;TrustServerCertificate=True");

            // Trimming before Distinct drops a fixed string that equals the saved or configured
            // one, so it is not probed twice; first-seen order is kept.
            return candidates
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(s => s.Trim())
                .Distinct()
                .ToList();
        }

        private static bool TryOpen(string connectionString)
        {
            // Any exception counts as not working, including a malformed string rejected by the
            // constructor. Each failed try can take up to the connect timeout before the next
            // candidate runs.
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
