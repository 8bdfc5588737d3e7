/*
 * Builds test rows through the program's own save services and fails the test on any failed save,
 * so tests go through the same code paths as the forms. Each builder asks its service for the next
 * free id, saves with it and returns it. Contract instead returns the AID the database assigned,
 * found by the Contract_ID it used. Scalar and Row are small readers that tests use to look values
 * up afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using RentRoomVs2026_01;
using Xunit;

namespace RentRoom.Tests
{
    /// <summary>Rows made through the program's own services, each with new ids, for the database tests.</summary>
    public static class Data
    {
        /// <summary>Rows are made after the program's start: the licence check, then the schema update (the contract picture column among it).</summary>
        static Data() => Screen.ProgramStart();

        /// <summary>The first value that sql reads; values stand in it as @p0, @p1 and so on.</summary>
        public static object Scalar(string sql, params object[] values)
        {
            // Values bind by position, so Scalar("... WHERE Room_ID = @p0", 12) binds 12 to @p0;
            // ExecuteScalar gives null when no row comes back and DBNull when the column is NULL.
            using (SqlConnection conn = DbHelper.GetConnection())
            using (var cmd = new SqlCommand(sql, conn))
            {
                for (int i = 0; i < values.Length; i++)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Fails the test with the service's own error text whenever a save reports false.
        /// </summary>
        public static void Saved(bool ok, string error) => Assert.True(ok, error);

        public static int RoomType()
        {
            int id = int.Parse(RoomRentalCrudService.GetNextRoomTypeId());
            // Type names follow the id, so id 4 is named แบบ 4, which the room tests match against
            // RoomTypeName.
            Saved(RoomRentalCrudService.SaveRoomType(new Dictionary<string, object> { { "Room_TypeID", id.ToString() }, { "Room_TypeName", "แบบ " + id } }, false, out string e), e);
            return id;
        }

        public static int Room(int typeId, string price = "3000")
        {
            int id = int.Parse(RoomRentalCrudService.GetNextRoomId());
            // Room numbers are R plus the id padded to three digits, so id 7 becomes R007; report
            // tests look for this text.
            Saved(RoomRentalCrudService.SaveRoom(new Dictionary<string, object>
            {
                { "Room_ID", id.ToString() }, { "Room_Number", "R" + id.ToString("000") }, { "Room_TypeID", typeId },
                { "Room_Price", price }, { "Room_Status", "ว่าง" }, { "Room_Floor", "2" }
            }, false, out string e), e);
            return id;
        }

        public static string Tenant(byte[] picture = null)
        {
            // Tenant ids come back from the service as text; the tests expect T followed by three
            // digits.
            string id = RoomRentalCrudService.GetNextTenantId();
            Saved(RoomRentalCrudService.SaveTenant(new Dictionary<string, object>
            {
                { "Ten_ID", id }, { "Ten_Name", "ผู้เช่า " + id }, { "Ten_Phone", "0800000000" }, { "Ten_picture", picture },
                { "Date_Contact", new DateTime(2026, 1, 5) }
            }, false, out string e), e);
            return id;
        }

        /// <summary>A contract; the price-rate row that bills and meter readings join is made first if there is none.</summary>
        public static int Contract(int roomId, string tenantId, string rent = "3500", byte[] picture = null)
        {
            // The rate row is made only when the table is empty, so a rate row set by another test
            // is left as it is.
            if (Convert.ToInt32(Scalar("SELECT COUNT(*) FROM tbl_PriceRate")) == 0)
                Saved(RoomRentalCrudService.SavePriceRate(new Dictionary<string, object> { { "WaterRate", "18" }, { "ElectricityRate", "7" } }, false, out string rateError), rateError);
            int id = int.Parse(RoomRentalCrudService.GetNextContractId());
            Saved(RoomRentalCrudService.SaveContract(new Dictionary<string, object>
            {
                { "Contract_ID", id.ToString() }, { "Contract_Number", "C-" + id }, { "Room_ID", roomId }, { "Ten_ID", tenantId },
                { "Date_Contact", new DateTime(2026, 1, 5) }, { "RentalAmount", rent }, { "WaterRate", "18" },
                { "ElectricityRate", "7" }, { "DepositeAmount", "7000" }, { "Day_of_pay", "5" }, { "Contract_Status", "เข้าแล้ว" },
                { "Contract_picture", picture }
            }, false, out string e), e);
            // The tests update, find and delete contracts by AID, so that identity value is
            // returned rather than Contract_ID.
            return Convert.ToInt32(Scalar("SELECT AID FROM tbl_Contracts WHERE Contract_ID = @p0", id));
        }

        public static DataRow Row(DataTable table, string column, object value)
        {
            // Values are compared as text, so an int 12 matches a column holding 12 or "12"; the
            // first matching row is returned, or null when none matches.
            foreach (DataRow row in table.Rows)
                if (Equals(Convert.ToString(row[column]), Convert.ToString(value)))
                    return row;
            return null;
        }
    }
}
