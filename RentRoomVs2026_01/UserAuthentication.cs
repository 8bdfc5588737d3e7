/*
 * Checks logins and manages the user records in tbl_Users. Passwords are stored as salted PBKDF2
 * hashes: HashPassword writes them for AddUser, and VerifyPassword checks them for Authenticate. A
 * successful Authenticate fills the static Program.User_* fields that describe the signed-in user,
 * and Logout resets them. A list of status words marks an account as inactive; IsInactiveStatus
 * and the SQL filter in GetAllUsernames each keep their own copy of that list, so the two must be
 * changed together.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Collections.Generic;
using RentRoomVs2026_01.Core;

namespace RentRoomVs2026_01
{
    /// <summary>
    /// คลาสสำหรับตรวจสอบและจัดการผู้ใช้งานระบบ
    /// </summary>
    public class UserAuthentication
    {
        private static bool IsInactiveStatus(string status)
        {
            // A null status becomes empty and surrounding spaces are dropped, so " Suspended "
            // still counts as inactive.
            string value = (status ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(value))
            {
                // A missing or blank status counts as active, which matches the IS NULL branch of
                // the GetAllUsernames query.
                return false;
            }

            // The match is exact apart from letter case, so any status word not in this list,
            // including the "ใช้งาน" that AddUser stores, leaves the account active.
            return string.Equals(value, "ระงับ", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "Suspended", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "Inactive", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "Disabled", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value, "ไม่ใช้งาน", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsActiveStatus(string status)
        {
            return !IsInactiveStatus(status);
        }

        /// <summary>
        /// This number is written into each stored hash, so changing it only affects new hashes;
        /// older hashes are still checked with the count they were stored with.
        /// </summary>
        private const int PasswordIterations = 100000;

        /// <summary>Every stored hash starts with this; a password without it is still plain text.</summary>
        internal const string PasswordHashPrefix = "PBKDF2$";

        /// <summary>
        /// รหัสผ่านเก็บเป็น PBKDF2 (SHA-256) กับ salt ของแต่ละผู้ใช้ ในรูป "PBKDF2$รอบ$salt$hash" (Base64)
        /// </summary>
        internal static string HashPassword(string password)
        {
            // Each call makes a fresh 16-byte random salt, so hashing the same password twice
            // gives two different strings.
            byte[] salt = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(salt);
            // The result looks like "PBKDF2$100000$" followed by the 24-character Base64 salt, a
            // '$', and the 44-character Base64 of the 32-byte key. Base64 never contains '$', so
            // VerifyPassword can split on it safely.
            return PasswordHashPrefix + PasswordIterations + "$" + Convert.ToBase64String(salt) + "$"
                + Convert.ToBase64String(DeriveKey(password, salt, PasswordIterations));
        }

        private static bool VerifyPassword(string password, string stored)
        {
            // A null stored value becomes empty and fails the four-part check, as does a
            // plain-text password without the prefix, so such rows are rejected as a wrong
            // password.
            string[] parts = (stored ?? string.Empty).Split('$');
            int iterations;
            // The iteration count is read back from the stored string rather than taken from
            // PasswordIterations, so a hash keeps working if the constant changes.
            if (parts.Length != 4 || parts[0] != "PBKDF2" || !int.TryParse(parts[1], out iterations))
                return false;

            // A damaged Base64 part throws FormatException here instead of returning false;
            // Authenticate's general catch reports that as an error message.
            byte[] expected = Convert.FromBase64String(parts[3]);
            byte[] actual = DeriveKey(password, Convert.FromBase64String(parts[2]), iterations);
            // Every byte is compared, so the time taken does not tell how much matched.
            int difference = expected.Length ^ actual.Length;
            // Example: two 32-byte keys that differ only in the last byte still run through all 32
            // bytes, and the OR leaves difference non-zero.
            for (int i = 0; i < expected.Length && i < actual.Length; i++)
                difference |= expected[i] ^ actual[i];
            return difference == 0;
        }

        private static byte[] DeriveKey(string password, byte[] salt, int iterations)
        {
            // PBKDF2 with SHA-256 and a 32-byte output; VerifyPassword relies on it giving the
            // same bytes for the same password, salt and count.
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations, HashAlgorithmName.SHA256))
                return pbkdf2.GetBytes(32);
        }

        /// <summary>
        /// ตรวจสอบความถูกต้องของ Username และ Password
        /// </summary>
        public static bool Authenticate(string username, string password, out string errorMessage)
        {
            errorMessage = string.Empty;
            
            try
            {
                // Blank input is rejected before any database work, and each case gets its own
                // message.
                if (string.IsNullOrWhiteSpace(username))
                {
                    errorMessage = "กรุณากรอกชื่อผู้ใช้";
                    return false;
                }

                if (string.IsNullOrWhiteSpace(password))
                {
                    errorMessage = "กรุณากรอกรหัสผ่าน";
                    return false;
                }

                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();

                    string query = @"
                        SELECT User_ID,
                               Username,
                               User_FullName,
                               User_Level,
                               User_Status,
                               User_CanSave,
                               User_CanDelete,
                               Password
                        FROM tbl_Users
                        WHERE Username = @username";

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        // The username goes in as a parameter, not as concatenated SQL text.
                        cmd.Parameters.AddWithValue("@username", username);

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            // Only the first matching row is read. A missing user and a wrong
                            // password both take the else branch, so the message does not reveal
                            // which of the two happened.
                            if (reader.Read() && VerifyPassword(password, Convert.ToString(reader["Password"])))
                            {
                                string userStatus = reader["User_Status"]?.ToString()?.Trim();
                                // The password is checked before the status, so the
                                // suspended-account message appears only when the correct password
                                // was given.
                                if (!IsActiveStatus(userStatus))
                                {
                                    errorMessage = "บัญชีผู้ใช้นี้ยังไม่ได้เปิดใช้งานหรือถูกระงับ";
                                    return false;
                                }

                                // Program's static fields are set only after both checks pass, and
                                // they stay set until Logout clears them.
                                Program.User_ID = (int)reader["User_ID"];
                                // Falls back to the typed username when the full name is empty or
                                // whitespace.
                                Program.User_Name = string.IsNullOrWhiteSpace(reader["User_FullName"]?.ToString())
                                    ? username
                                    : reader["User_FullName"].ToString();

                                // The level is trimmed and upper-cased; a blank level becomes
                                // USER, while any other value is kept unchanged.
                                string userLevel = reader["User_Level"]?.ToString()?.Trim().ToUpper();
                                Program.User_Level = string.IsNullOrWhiteSpace(userLevel) ? "USER" : userLevel;

                                // อ่านค่าสิทธิ์ (nullable - รองรับ NULL = false)
                                bool canSave = reader["User_CanSave"] != DBNull.Value && Convert.ToBoolean(reader["User_CanSave"]);
                                // A NULL rights column means no right; any other value goes
                                // through Convert.ToBoolean.
                                bool canDelete = reader["User_CanDelete"] != DBNull.Value && Convert.ToBoolean(reader["User_CanDelete"]);
                                
                                // ADMIN ได้ทุกสิทธิ์เสมอ
                                Program.User_CanSave = (Program.User_Level == "ADMIN") || canSave;
                                // ADMIN is compared after upper-casing, so a stored "admin" also
                                // receives both rights whatever the rights columns say.
                                Program.User_CanDelete = (Program.User_Level == "ADMIN") || canDelete;

                                return true;
                            }
                            else
                            {
                                errorMessage = "ชื่อผู้ใช้หรือรหัสผ่านไม่ถูกต้อง";
                                return false;
                            }
                        }
                    }
                }
            }
            catch (SqlException sqlEx)
            {
                // Database failures and other errors both end in false with a translated message,
                // so callers only need to check the return value.
                errorMessage = Core.cs_accessories.TranslateErrorMessage("Database Error: " + sqlEx.Message);
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = Core.cs_accessories.TranslateErrorMessage("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// ล้างข้อมูลผู้ใช้ที่เข้าสู่ระบบ
        /// </summary>
        public static void Logout()
        {
            // Resets each field that Authenticate sets, back to the zero, empty and false
            // defaults.
            Program.User_ID = 0;
            Program.User_Name = "";
            Program.User_Level = "";
            Program.User_CanSave = false;
            Program.User_CanDelete = false;
        }

        /// <summary>
        /// โหลดรายชื่อผู้ใช้ทั้งหมด
        /// </summary>
        public static DataTable GetAllUsers()
        {
            // The table is created before the try block, so on failure the caller gets back an
            // empty or partly filled table instead of null.
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();

                    // The query leaves out the Password column, so hashes never reach the grid
                    // that shows this table.
                    string query = @"
                        SELECT 
                            User_ID,
                            Username,
                            User_FullName,
                            User_Level,
                            User_Email,
                            User_Phone,
                            User_Status,
                            User_CanSave,
                            User_CanDelete
                        FROM tbl_Users
                        ORDER BY User_ID";

                    using (SqlDataAdapter adapter = new SqlDataAdapter(query, conn))
                    {
                        adapter.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user here instead of being thrown, and the method still
                // returns the table.
                Core.cs_accessories.ShowError(ex.Message, "โหลดข้อมูลผู้ใช้");
            }

            return dt;
        }

        public static System.Collections.Generic.List<string> GetAllUsernames()
        {
            List<string> usernames = new List<string>();

            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();

                    // Excludes the same status words that IsInactiveStatus treats as inactive and
                    // keeps NULL statuses. Whether letter case matters here depends on the
                    // column's collation, not on this code.
                    string query = @"
                        SELECT Username
                        FROM tbl_Users
                        WHERE User_Status IS NULL
                           OR User_Status NOT IN (
                               N'ระงับ', N'Suspended', N'Inactive', N'Disabled', N'ไม่ใช้งาน')
                        ORDER BY Username";

                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string username = reader["Username"]?.ToString()?.Trim();
                            // Blank usernames are skipped, so the list only contains names that
                            // can be typed in.
                            if (!string.IsNullOrEmpty(username))
                            {
                                usernames.Add(username);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the error is shown and whatever names were read before it are
                // returned.
                Core.cs_accessories.ShowError(ex.Message, "โหลดรายชื่อผู้ใช้");
            }

            return usernames;
        }

        /// <summary>
        /// เพิ่มผู้ใช้ใหม่
        /// </summary>
        public static bool AddUser(string username, string password, string fullName, string userLevel, 
            string email, string phone, bool canSave, bool canDelete, out string errorMessage)
        {
            errorMessage = string.Empty;
            
            try
            {
                if (string.IsNullOrWhiteSpace(username))
                {
                    errorMessage = "กรุณากรอกชื่อผู้ใช้";
                    return false;
                }

                if (string.IsNullOrWhiteSpace(password))
                {
                    errorMessage = "กรุณากรอกรหัสผ่าน";
                    return false;
                }

                // Any level other than ADMIN, including blank or unknown values, is stored as
                // USER. For example, " admin " becomes ADMIN and "manager" becomes USER.
                string normalizedLevel = string.IsNullOrWhiteSpace(userLevel) ? "USER" : userLevel.Trim().ToUpperInvariant();
                if (normalizedLevel != "ADMIN")
                {
                    normalizedLevel = "USER";
                }

                string query = @"
                    INSERT INTO tbl_Users 
                    (Username, Password, User_FullName, User_Level, User_Email, User_Phone, User_Status, User_CanSave, User_CanDelete, Date_Create)
                    VALUES (@username, @password, @fullName, @level, @email, @phone, @status, @canSave, @canDelete, GETDATE())";

                // The password is hashed before the insert, so the plain text never reaches the
                // table. Null optional fields are stored as empty strings.
                SqlParameter[] parameters = new SqlParameter[]
                {
                    new SqlParameter("@username", username),
                    new SqlParameter("@password", HashPassword(password)),
                    new SqlParameter("@fullName", fullName ?? ""),
                    new SqlParameter("@level", normalizedLevel),
                    new SqlParameter("@email", email ?? ""),
                    new SqlParameter("@phone", phone ?? ""),
                    new SqlParameter("@status", "ใช้งาน"),
                    new SqlParameter("@canSave", canSave),
                    new SqlParameter("@canDelete", canDelete)
                };

                int rows = DbHelper.ExecuteNonQuery(query, parameters);
                // Returns true only when the insert reports at least one affected row.
                return rows > 0;
            }
            catch (SqlException sqlEx)
            {
                // SQL Server error 2627 is a unique or primary key violation, and here it is
                // reported as a duplicate username.
                if (sqlEx.Number == 2627) // Violation of unique constraint
                {
                    errorMessage = "ชื่อผู้ใช้นี้มีอยู่แล้ว";
                }
                else
                {
                    errorMessage = Core.cs_accessories.TranslateErrorMessage("Database Error: " + sqlEx.Message);
                }
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = Core.cs_accessories.TranslateErrorMessage("Error: " + ex.Message);
                return false;
            }
        }
    }
}
