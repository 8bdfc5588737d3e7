/*
 * Room table operations for the rental program. Each static method opens its own connection
 * through DbHelper.GetConnection, runs its SQL against tbl_Room, and closes the connection when
 * its using block or finally ends. Errors do not reach the caller: each method catches them, shows
 * a message box, and returns an empty table, false or 0. A caller therefore cannot tell a failure
 * from "no data" except by that box. Write methods also show their own success box. All values go
 * in as parameters. TransactionExample updates two fixed room IDs inside one transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using RentRoomVs2026_01.Core;

namespace RentRoomVs2026_01
{
    /// <summary>
    /// ตัวอย่างการใช้ ADO.NET
    /// ClassName: DatabaseOperations
    /// </summary>
    public class DatabaseOperations
    {
        /// <summary>
        /// ทดสอบการเชื่อมต่อฐานข้อมูล
        /// </summary>
        public static void TestConnection()
        {
            string message;
            // The message is filled only on failure, already translated by DbHelper.
            if (DbHelper.TestConnectionWithMessage(out message))
            {
                MessageBox.Show("✅ เชื่อมต่อฐานข้อมูลสำเร็จ!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("❌ ไม่สามารถเชื่อมต่อ\n\n" + message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// ดึงข้อมูลทั้งหมด
        /// </summary>
        public static DataTable GetAllRooms()
        {
            // Created before the try, so a failure still returns an empty table with no columns
            // rather than null.
            DataTable dt = new DataTable();
            
            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();
                    // The selected column list fixes what a bound grid shows: these eight columns
                    // in this order, sorted by room number.
                    string sql = @"
                        SELECT 
                            Room_ID,
                            Room_Number,
                            Room_TypeID,
                            Room_Price,
                            Room_Status,
                            Room_Size,
                            Room_Floor,
                            Room_BuildingName
                        FROM tbl_Room
                        ORDER BY Room_Number";

                    // Fill leaves the already opened connection open; the using block closes it
                    // afterwards.
                    SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
                    adapter.Fill(dt);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error fetching rooms: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return dt;
        }

        /// <summary>
        /// ดึงข้อมูลตามเงื่อนไข (Room Status)
        /// </summary>
        public static DataTable GetRoomsByStatus(string status)
        {
            // Like GetAllRooms, a failure returns an empty table after the error box.
            DataTable dt = new DataTable();

            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();
                    string sql = @"
                        SELECT Room_ID, Room_Number, Room_Price, Room_Status
                        FROM tbl_Room
                        WHERE Room_Status = @status
                        ORDER BY Room_Number";

                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        // AddWithValue infers the SQL type from the .NET value. A null status
                        // sends no value, so the command fails with a missing-parameter error,
                        // which ends in the error box with an empty table.
                        cmd.Parameters.AddWithValue("@status", status);
                        SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                        adapter.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return dt;
        }

        /// <summary>
        /// เพิ่มข้อมูล (INSERT)
        /// </summary>
        public static bool InsertRoom(string roomNumber, int roomTypeID, decimal roomPrice, string roomStatus, decimal roomSize, int roomFloor, string buildingName)
        {
            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();
                    // Date_Create is set from the database server's clock through GETDATE(), not
                    // from the client machine.
                    string sql = @"
                        INSERT INTO tbl_Room 
                        (Room_Number, Room_TypeID, Room_Price, Room_Status, Room_Size, Room_Floor, Room_BuildingName, Date_Create)
                        VALUES 
                        (@roomNumber, @roomTypeID, @roomPrice, @roomStatus, @roomSize, @roomFloor, @buildingName, GETDATE())";

                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@roomNumber", roomNumber);
                        cmd.Parameters.AddWithValue("@roomTypeID", roomTypeID);
                        cmd.Parameters.AddWithValue("@roomPrice", roomPrice);
                        cmd.Parameters.AddWithValue("@roomStatus", roomStatus);
                        cmd.Parameters.AddWithValue("@roomSize", roomSize);
                        cmd.Parameters.AddWithValue("@roomFloor", roomFloor);
                        cmd.Parameters.AddWithValue("@buildingName", buildingName);

                        int result = cmd.ExecuteNonQuery();
                        // Only a positive row count reports success; a zero count falls through to
                        // false without any message box.
                        if (result > 0)
                        {
                            MessageBox.Show("✅ เพิ่มห้องใหม่สำเร็จ", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("❌ Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// อัปเดตข้อมูล (UPDATE)
        /// </summary>
        public static bool UpdateRoomStatus(int roomID, string newStatus)
        {
            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();
                    // Date_Update is also stamped by the server clock, in the same statement as
                    // the status change.
                    string sql = @"
                        UPDATE tbl_Room
                        SET Room_Status = @status, Date_Update = GETDATE()
                        WHERE Room_ID = @roomID";

                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@status", newStatus);
                        cmd.Parameters.AddWithValue("@roomID", roomID);

                        // A room ID with no matching row affects 0 rows, so the method returns
                        // false without showing either box.
                        int result = cmd.ExecuteNonQuery();
                        if (result > 0)
                        {
                            MessageBox.Show("✅ อัปเดตสถานะสำเร็จ", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("❌ Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// ลบข้อมูล (DELETE)
        /// </summary>
        public static bool DeleteRoom(int roomID)
        {
            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();
                    string sql = "DELETE FROM tbl_Room WHERE Room_ID = @roomID";

                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@roomID", roomID);

                        // As with the update, a missing room ID gives 0 rows and a silent false.
                        int result = cmd.ExecuteNonQuery();
                        if (result > 0)
                        {
                            MessageBox.Show("✅ ลบห้องสำเร็จ", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("❌ Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return false;
        }

        /// <summary>
        /// นับจำนวนห้องทั้งหมด
        /// </summary>
        public static int CountTotalRooms()
        {
            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();
                    string sql = "SELECT COUNT(*) FROM tbl_Room";
                    SqlCommand cmd = new SqlCommand(sql, conn);
                    object result = cmd.ExecuteScalar();
                    // COUNT(*) with no GROUP BY always returns one row, so the ?? 0 only guards
                    // against an unexpected null.
                    return Convert.ToInt32(result ?? 0);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("❌ Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
        }

        /// <summary>
        /// ค่าเฉลี่ยราคาห้อง
        /// </summary>
        public static decimal GetAverageRoomPrice()
        {
            try
            {
                using (SqlConnection conn = DbHelper.GetConnection())
                {
                    conn.Open();
                    string sql = "SELECT AVG(Room_Price) FROM tbl_Room";
                    SqlCommand cmd = new SqlCommand(sql, conn);
                    object result = cmd.ExecuteScalar();
                    // AVG over an empty table returns NULL, which arrives as DBNull, so an empty
                    // table yields 0 rather than an error.
                    if (result == null || result == DBNull.Value)
                    {
                        return 0;
                    }
                    return Convert.ToDecimal(result);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("❌ Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
        }

        /// <summary>
        /// Transaction Example - ใช้ SqlTransaction
        /// </summary>
        public static bool TransactionExample()
        {
            // Declared outside the try, so the catch can roll back and the finally can close
            // whatever was created.
            SqlConnection conn = null;
            SqlTransaction transaction = null;

            try
            {
                conn = DbHelper.GetConnection();
                conn.Open();

                // Both commands are given this transaction. While it is pending, a command on this
                // connection without the transaction would fail.
                transaction = conn.BeginTransaction();

                // SQL Commands ใน Transaction
                string sql1 = "UPDATE tbl_Room SET Room_Status = @status WHERE Room_ID = 1";
                SqlCommand cmd1 = new SqlCommand(sql1, conn, transaction);
                cmd1.Parameters.AddWithValue("@status", "ไม่ว่าง");
                cmd1.ExecuteNonQuery();

                string sql2 = "UPDATE tbl_Room SET Room_Status = @status WHERE Room_ID = 2";
                SqlCommand cmd2 = new SqlCommand(sql2, conn, transaction);
                cmd2.Parameters.AddWithValue("@status", "ว่าง");
                cmd2.ExecuteNonQuery();

                // Row counts are not checked, so a missing room ID still commits the other update.
                transaction.Commit();
                MessageBox.Show("✅ Transaction สำเร็จ", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch (Exception ex)
            {
                if (transaction != null)
                {
                    // Rollback undoes whichever update had already run before the failure.
                    transaction.Rollback();
                }
                MessageBox.Show("❌ Transaction ล้มเหลว: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // Runs on both the success and the failure path, so the connection is closed even
                // after a rollback.
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// ตัวอย่าง DataGridView + DataBinding
        /// </summary>
        public static void BindDataToGrid(DataGridView dgv)
        {
            try
            {
                // GetAllRooms already handles its own errors and returns an empty table, so this
                // catch mostly covers setting DataSource, for example on a null grid.
                DataTable dt = GetAllRooms();
                dgv.DataSource = dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show("❌ Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
