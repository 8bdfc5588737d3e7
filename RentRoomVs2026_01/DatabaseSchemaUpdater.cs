/*
 * Brings an existing database up to the shape the rest of the program reads and writes, each time
 * ApplyPendingUpdates is called. It adds the contract picture column, creates the business-info
 * table with its single row, and replaces stored plain-text passwords with hashes. Each step
 * checks first and changes only what is missing, so a second run on an updated database leaves it
 * as it is. The steps run in a fixed order on one shared open connection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace RentRoomVs2026_01
{
    public static class DatabaseSchemaUpdater
    {
        public static void ApplyPendingUpdates()
        {
            try
            {
                using (SqlConnection connection = DbHelper.GetConnection())
                {
                    connection.Open();
                    // The steps share one connection; if one throws, the later ones are skipped
                    // and the error is swallowed below.
                    EnsureContractPictureColumn(connection);
                    EnsureBusinessInfoTable(connection);
                    EnsurePasswordHashes(connection);
                }
            }
            catch
            {
                // ห้ามให้ปัญหา auto update schema บล็อกการเปิดแอป
            }
        }

        /// <summary>
        /// Adds the nullable IMAGE column only when COL_LENGTH reports it missing, so an existing
        /// column and its data are left alone.
        /// </summary>
        private static void EnsureContractPictureColumn(SqlConnection connection)
        {
            using (SqlCommand command = new SqlCommand(@"
IF COL_LENGTH('tbl_Contracts', 'Contract_picture') IS NULL
BEGIN
    ALTER TABLE tbl_Contracts ADD Contract_picture IMAGE NULL;
END", connection))
            {
                command.ExecuteNonQuery();
            }
        }

        private static void EnsureBusinessInfoTable(SqlConnection connection)
        {
            // The table and its row with ID 1, the row BusinessInfoService reads and writes, are
            // created together; an existing table is left untouched, even when that row is absent.
            const string createSql = @"
IF OBJECT_ID(N'tbl_BusinessInfo', N'U') IS NULL
BEGIN
    CREATE TABLE tbl_BusinessInfo
    (
        ID INT NOT NULL PRIMARY KEY,
        BusinessName NVARCHAR(200) NULL,
        OwnerName NVARCHAR(200) NULL,
        Address NVARCHAR(500) NULL,
        Phone NVARCHAR(50) NULL,
        TaxId NVARCHAR(30) NULL,
        Date_Create DATETIME NULL DEFAULT GETDATE(),
        Date_Update DATETIME NULL
    );
    INSERT INTO tbl_BusinessInfo (ID, BusinessName, OwnerName, Address, Phone, TaxId, Date_Create)
    VALUES (1, NULL, NULL, NULL, NULL, NULL, GETDATE());
END";

            using (SqlCommand command = new SqlCommand(createSql, connection))
            {
                command.ExecuteNonQuery();
            }
        }

        private static void EnsurePasswordHashes(SqlConnection connection)
        {
            // Passwords an older database keeps as plain text are replaced by their hash, so the
            // same passwords still log in.
            var plainPasswords = new Dictionary<int, string>();
            // A password counts as plain text when it does not start with the hash prefix; a NULL
            // Password makes NOT LIKE unknown, so that row is not selected.
            using (SqlCommand command = new SqlCommand("SELECT User_ID, Password FROM tbl_Users WHERE Password NOT LIKE @hashed", connection))
            {
                command.Parameters.AddWithValue("@hashed", UserAuthentication.PasswordHashPrefix + "%");
                // All rows are read into memory before any update, because SqlClient needs the
                // reader closed before the same connection can run another command, unless
                // multiple active result sets are enabled.
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        plainPasswords[Convert.ToInt32(reader["User_ID"])] = Convert.ToString(reader["Password"]);
            }

            foreach (KeyValuePair<int, string> user in plainPasswords)
            {
                // Each user is updated by its own command with no transaction, so if one update
                // throws, the ones before it stay applied.
                using (SqlCommand command = new SqlCommand("UPDATE tbl_Users SET Password = @password WHERE User_ID = @id", connection))
                {
                    command.Parameters.AddWithValue("@password", UserAuthentication.HashPassword(user.Value));
                    command.Parameters.AddWithValue("@id", user.Key);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
