/*
 * Reads and writes a single business-profile row (ID 1) in tbl_BusinessInfo and turns its name
 * into a bill header title. Load and Save each open their own connection from DbHelper. Save
 * creates the row when it is missing, so it can run before any Load has succeeded.
 * GetBillHeaderTitle calls Load on every use, so each header shows the name as last saved.
 */
using System;
using System.Data.SqlClient;

namespace RentRoomVs2026_01
{
    public static class BusinessInfoService
    {
        /// <summary>
        /// Returned as the title whenever the stored business name is null, empty or whitespace, or
        /// the row cannot be read at all.
        /// </summary>
        public const string DefaultBillHeader = "ระบบบริหารจัดการห้องเช่า";

        /// <summary>
        /// Returns a new BusinessInfo filled from row ID 1; when no row exists or any step throws,
        /// the instance comes back with the values a new BusinessInfo starts with.
        /// </summary>
        public static BusinessInfo Load()
        {
            BusinessInfo info = new BusinessInfo();

            try
            {
                using (SqlConnection connection = DbHelper.GetConnection())
                {
                    connection.Open();

                    using (SqlCommand command = new SqlCommand(
                        "SELECT BusinessName, OwnerName, Address, Phone, TaxId FROM tbl_BusinessInfo WHERE ID = 1", connection))
                    {
                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // A NULL column arrives as DBNull, which the as cast turns into
                                // null, so each field ends up as an empty string rather than null.
                                info.BusinessName = reader["BusinessName"] as string ?? string.Empty;
                                info.OwnerName = reader["OwnerName"] as string ?? string.Empty;
                                info.Address = reader["Address"] as string ?? string.Empty;
                                info.Phone = reader["Phone"] as string ?? string.Empty;
                                info.TaxId = reader["TaxId"] as string ?? string.Empty;
                            }
                        }
                    }
                }
            }
            catch
            {
                // ถ้า query ไม่ผ่าน ใช้ค่าเริ่มต้น
            }

            return info;
        }

        /// <summary>
        /// Writes every field of info to row ID 1 in one batch, inserting the row if it is absent
        /// and updating it otherwise; unlike Load, database errors reach the caller.
        /// </summary>
        public static void Save(BusinessInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            using (SqlConnection connection = DbHelper.GetConnection())
            {
                connection.Open();

                using (SqlCommand command = new SqlCommand(@"
IF NOT EXISTS (SELECT 1 FROM tbl_BusinessInfo WHERE ID = 1)
  INSERT INTO tbl_BusinessInfo (ID, BusinessName, OwnerName, Address, Phone, TaxId, Date_Update)
  VALUES (1, @BusinessName, @OwnerName, @Address, @Phone, @TaxId, GETDATE());
ELSE
  UPDATE tbl_BusinessInfo
  SET BusinessName = @BusinessName, OwnerName = @OwnerName, Address = @Address,
      Phone = @Phone, TaxId = @TaxId, Date_Update = GETDATE()
  WHERE ID = 1;", connection))
                {
                    // Whitespace-only values are stored as empty strings and others are trimmed,
                    // e.g. "  Home  " is saved as "Home".
                    command.Parameters.AddWithValue("@BusinessName", TrimOrEmpty(info.BusinessName));
                    command.Parameters.AddWithValue("@OwnerName", TrimOrEmpty(info.OwnerName));
                    command.Parameters.AddWithValue("@Address", TrimOrEmpty(info.Address));
                    command.Parameters.AddWithValue("@Phone", TrimOrEmpty(info.Phone));
                    command.Parameters.AddWithValue("@TaxId", TrimOrEmpty(info.TaxId));
                    command.ExecuteNonQuery();
                }
            }
        }

        public static string GetBillHeaderTitle()
        {
            string businessName = TrimOrEmpty(Load().BusinessName);
            // A stored name of "   " trims to empty, so the default header is returned instead.
            return string.IsNullOrEmpty(businessName) ? DefaultBillHeader : businessName;
        }

        private static string TrimOrEmpty(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim();
        }
    }
}
