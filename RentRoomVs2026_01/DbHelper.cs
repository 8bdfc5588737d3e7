/*
 * Central place for database connections. Every connection is built from
 * ConnectionSettings.ConnectionString, whose first read probes the server and caches the working
 * string. GetConnection returns an unopened connection, which the caller owns and disposes. The
 * test methods open and close a connection to report success, one of them with a translated error
 * message. GetDataTable and ExecuteNonQuery run caller-supplied SQL, report failures through a
 * shared error box, and return an empty table or -1.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Windows.Forms;
using RentRoomVs2026_01.Core;

namespace RentRoomVs2026_01
{
    /// <summary>
    /// DbHelper - ตัวช่วยสำหรับจัดการการเชื่อมต่อฐานข้อมูล
    /// ClassName: DbHelper
    /// </summary>
    public class DbHelper
    {
        /// <summary>
        /// ดึง Connection String จาก ConnectionSettings
        /// </summary>
        private static string GetConnectionString()
        {
            return ConnectionSettings.ConnectionString;
        }

        /// <summary>
        /// สร้าง SqlConnection Object
        /// </summary>
        public static SqlConnection GetConnection()
        {
            try
            {
                // The constructor only parses the string and does not connect, so server problems
                // surface later at Open. The first call in a process can be slow while the string
                // is resolved.
                return new SqlConnection(GetConnectionString());
            }
            catch (Exception ex) when (!(ex is ConfigurationErrorsException))
            {
                // A configuration error passes as it is, for TestConnectionWithMessage to name; any
                // other is dropped, and only its translated message is kept.
                throw new Exception(cs_accessories.TranslateErrorMessage("Error creating database connection: " + ex.Message));
            }
        }

        /// <summary>
        /// ทดสอบการเชื่อมต่อฐานข้อมูล
        /// </summary>
        public static bool TestConnection()
        {
            try
            {
                using (SqlConnection conn = GetConnection())
                {
                    conn.Open();
                    return true;
                }
            }
            catch (Exception)
            {
                // Every failure gives the same false; TestConnectionWithMessage says why.
                return false;
            }
        }

        /// <summary>
        /// ทดสอบการเชื่อมต่อฐานข้อมูลและแสดงรายละเอียด error
        /// ใช้ debug บอก user ว่าปัญหาคือ connection error หรือ other error
        /// </summary>
        public static bool TestConnectionWithMessage(out string errorMessage)
        {
            // Starts empty, so a successful test hands back an empty message.
            errorMessage = string.Empty;
            // The specific catches come before the general one, which would otherwise take every
            // exception, so the message can name SQL and configuration errors separately.
            try
            {
                using (SqlConnection conn = GetConnection())
                {
                    conn.Open();
                    return true;
                }
            }
            catch (SqlException sqlEx)
            {
                errorMessage = cs_accessories.TranslateErrorMessage("SQL Server Error: " + sqlEx.Message);
                return false;
            }
            catch (ConfigurationErrorsException configEx)
            {
                errorMessage = cs_accessories.TranslateErrorMessage("Configuration Error (App.config): " + configEx.Message);
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = cs_accessories.TranslateErrorMessage("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// ตัวอย่าง: ดึงข้อมูลแบบ DataAdapter
        /// </summary>
        public static DataTable GetDataTable(string sql)
        {
            DataTable dt = new DataTable();
            try
            {
                using (SqlConnection conn = GetConnection())
                {
                    // Fill opens the closed connection itself and closes it again when done, so no
                    // Open call is needed here.
                    SqlDataAdapter adapter = new SqlDataAdapter(sql, conn);
                    adapter.Fill(dt);
                }
            }
            catch (Exception ex)
            {
                // After the error box, the empty table is still returned, so callers always get a
                // table and never null.
                cs_accessories.ShowError("เกิดข้อผิดพลาดในการดึงข้อมูล: " + ex.Message, "ฐานข้อมูล");
            }
            return dt;
        }

        /// <summary>
        /// ตัวอย่าง: ดำเนินการ INSERT/UPDATE/DELETE
        /// </summary>
        public static int ExecuteNonQuery(string sql, SqlParameter[] parameters = null)
        {
            int result = 0;
            try
            {
                using (SqlConnection conn = GetConnection())
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(sql, conn))
                    {
                        if (parameters != null)
                        {
                            // An SqlParameter belongs to one collection. Passing the same
                            // parameter objects to a second call throws, and that error ends in
                            // the error box with -1.
                            cmd.Parameters.AddRange(parameters);
                        }
                        result = cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                cs_accessories.ShowError("เกิดข้อผิดพลาดในการบันทึกข้อมูล: " + ex.Message, "ฐานข้อมูล");
                // -1 marks a failure, apart from 0 rows affected. ExecuteNonQuery also returns -1
                // for statements that report no row count, so -1 alone is not proof of an error.
                result = -1;
            }
            return result;
        }
    }
}
