/*
 * Builds ready-to-show frm_EntityManager forms for six kinds of record: rooms, room types,
 * tenants, contracts, bills and price rates. Each public Create method fills a new
 * EntityManagementConfig with a form key, titles, a primary key, search columns, optional filters,
 * RoomRentalCrudService delegates for loading, saving, deleting and next ids, editor fields, grid
 * captions and hidden columns, then hands the config to the frm_EntityManager constructor. The
 * billing config also hooks in ApplyBillingAutoFill and BuildBillingSummary. Both of them read and
 * write editor controls through a dictionary keyed by field Key, using the small lookup and parse
 * helpers at the end of the class. The class has no fields, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RentRoomVs2026_01.Forms;
using RentRoomVs2026_01.Reports;

namespace RentRoomVs2026_01
{
    /// <summary>
    /// Every Create method builds a fresh config and a fresh form, so two calls return two
    /// independent windows with no shared settings.
    /// </summary>
    public static class RoomRentalManagementFactory
    {
        /// <summary>
        /// Room manager: keyed by Room_ID, with a status filter and a room-type combo fed from
        /// GetRoomTypeOptions.
        /// </summary>
        public static frm_EntityManager CreateRoomManager()
        {
            // RoomTypeName is searched and given a grid caption but has no editor field, so it can
            // only appear in the grid as a column of the data returned by GetRoomManageData.
            EntityManagementConfig config = new EntityManagementConfig
            {
                FormKey = "frm_RoomEntityManager",
                Title = "จัดการห้องพัก",
                Description = "เพิ่ม แก้ไข ลบ ค้นหา และส่งออกข้อมูลห้องพัก",
                PrimaryKeyKey = "Room_ID",
                SearchColumns = new[] { "Room_Number", "RoomTypeName", "Room_Status", "Room_BuildingName", "Room_Remark" },
                FilterLabel = "สถานะห้อง :",
                FilterColumnKey = "Room_Status",
                FilterOptionsProvider = () => CreateStaticOptions("ทั้งหมด", "ว่าง", "ไม่ว่าง"),
                LoadData = RoomRentalCrudService.GetRoomManageData,
                SaveHandler = RoomRentalCrudService.SaveRoom,
                DeleteHandler = RoomRentalCrudService.DeleteRoom,
                NextIdProvider = RoomRentalCrudService.GetNextRoomId
            };

            // Room_ID is required and locked on edit, so once a room is saved its key cannot be
            // changed from the editor; GetNextRoomId is the NextIdProvider registered for this
            // form.
            config.Fields.Add(new EntityFieldConfig { Key = "Room_ID", Label = "รหัสห้อง", ControlType = EntityControlType.Integer, Required = true, ReadOnlyOnEdit = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Room_Number", Label = "หมายเลขห้อง", ControlType = EntityControlType.Text, Required = true });
            // The editor stores the type id picked from GetRoomTypeOptions, while the grid hides
            // Room_TypeID (see HiddenColumns) and shows RoomTypeName instead.
            config.Fields.Add(new EntityFieldConfig { Key = "Room_TypeID", Label = "ประเภทห้อง", ControlType = EntityControlType.Combo, Required = true, OptionsProvider = RoomRentalCrudService.GetRoomTypeOptions });
            config.Fields.Add(new EntityFieldConfig { Key = "Room_Price", Label = "ค่าเช่า", ControlType = EntityControlType.Decimal, Required = true });
            // These status values are the same strings as the filter list above minus its first
            // entry; if one list changes without the other, the filter and the stored values stop
            // lining up.
            config.Fields.Add(new EntityFieldConfig { Key = "Room_Status", Label = "สถานะห้อง", ControlType = EntityControlType.Combo, Required = true, OptionsProvider = () => CreateStaticOptions("ว่าง", "ไม่ว่าง") });
            config.Fields.Add(new EntityFieldConfig { Key = "Room_Size", Label = "ขนาดห้อง", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "Room_Floor", Label = "ชั้น", ControlType = EntityControlType.Integer });
            config.Fields.Add(new EntityFieldConfig { Key = "Room_BuildingName", Label = "อาคาร", ControlType = EntityControlType.Text });
            config.Fields.Add(new EntityFieldConfig { Key = "Room_Remark", Label = "หมายเหตุ", ControlType = EntityControlType.MultiLineText });

            // Room_TypeID gets a caption even though it is hidden further down, so the caption
            // only matters if the column is unhidden.
            config.GridHeaders["Room_ID"] = "รหัสห้อง";
            config.GridHeaders["Room_Number"] = "หมายเลขห้อง";
            config.GridHeaders["Room_TypeID"] = "รหัสประเภท";
            config.GridHeaders["RoomTypeName"] = "ประเภทห้อง";
            config.GridHeaders["Room_Price"] = "ค่าเช่า";
            config.GridHeaders["Room_Status"] = "สถานะห้อง";
            config.GridHeaders["Room_Size"] = "ขนาดห้อง";
            config.GridHeaders["Room_Floor"] = "ชั้น";
            config.GridHeaders["Room_BuildingName"] = "อาคาร";
            config.GridHeaders["Room_Remark"] = "หมายเหตุ";

            // Date_Create and Date_Update are hidden in all six managers and none of them has an
            // editor field for them.
            config.HiddenColumns.Add("Room_TypeID");
            config.HiddenColumns.Add("Date_Create");
            config.HiddenColumns.Add("Date_Update");

            return new frm_EntityManager(config);
        }

        /// <summary>
        /// Room type manager: no filter, search over name and description only, ids from
        /// GetNextRoomTypeId.
        /// </summary>
        public static frm_EntityManager CreateRoomTypeManager()
        {
            EntityManagementConfig config = new EntityManagementConfig
            {
                FormKey = "frm_RoomTypeEntityManager",
                Title = "จัดการประเภทห้อง",
                Description = "ดูแลข้อมูลประเภทห้อง พร้อมค้นหาและส่งออกได้ทันที",
                PrimaryKeyKey = "Room_TypeID",
                SearchColumns = new[] { "Room_TypeName", "Room_Description" },
                LoadData = RoomRentalCrudService.GetRoomTypeManageData,
                SaveHandler = RoomRentalCrudService.SaveRoomType,
                DeleteHandler = RoomRentalCrudService.DeleteRoomType,
                NextIdProvider = RoomRentalCrudService.GetNextRoomTypeId
            };

            // Same pattern as Room_ID: a required integer key that is locked once the record
            // exists.
            config.Fields.Add(new EntityFieldConfig { Key = "Room_TypeID", Label = "รหัสประเภทห้อง", ControlType = EntityControlType.Integer, Required = true, ReadOnlyOnEdit = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Room_TypeName", Label = "ชื่อประเภทห้อง", ControlType = EntityControlType.Text, Required = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Room_Description", Label = "รายละเอียด", ControlType = EntityControlType.MultiLineText });

            config.GridHeaders["Room_TypeID"] = "รหัสประเภท";
            config.GridHeaders["Room_TypeName"] = "ชื่อประเภทห้อง";
            config.GridHeaders["Room_Description"] = "รายละเอียด";
            // RoomCount has a caption but no editor field and is not in SearchColumns, so it can
            // be shown in the grid but neither edited nor searched.
            config.GridHeaders["RoomCount"] = "จำนวนห้อง";

            config.HiddenColumns.Add("Date_Create");
            config.HiddenColumns.Add("Date_Update");

            return new frm_EntityManager(config);
        }

        /// <summary>
        /// Tenant manager: keyed by AID rather than by Ten_ID, with a tenant-status filter.
        /// </summary>
        public static frm_EntityManager CreateTenantManager()
        {
            EntityManagementConfig config = new EntityManagementConfig
            {
                FormKey = "frm_TenantEntityManager",
                Title = "จัดการผู้เช่า",
                Description = "เพิ่ม แก้ไข ลบผู้เช่า พร้อมค้นหา กรอง และส่งออกข้อมูล",
                PrimaryKeyKey = "AID",
                SearchColumns = new[] { "Ten_ID", "Ten_Name", "Ten_Phone", "Ten_Email", "Room_Number", "Contract_Number" },
                FilterLabel = "สถานะผู้เช่า :",
                FilterColumnKey = "Ten_status",
                FilterOptionsProvider = () => CreateStaticOptions("ทั้งหมด", "ใช้ห้องแล้ว", "ย้ายออก", "สนใจเช่า"),
                LoadData = RoomRentalCrudService.GetTenantManageData,
                SaveHandler = RoomRentalCrudService.SaveTenant,
                DeleteHandler = RoomRentalCrudService.DeleteTenant,
                NextIdProvider = RoomRentalCrudService.GetNextTenantId
            };

            // Ten_ID is required text without ReadOnlyOnEdit, so the tenant code stays editable on
            // existing rows while AID stays the row key.
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_ID", Label = "รหัสผู้เช่า", ControlType = EntityControlType.Text, Required = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_Name", Label = "ชื่อผู้เช่า", ControlType = EntityControlType.Text, Required = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_Phone", Label = "เบอร์โทร", ControlType = EntityControlType.Text });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_Email", Label = "อีเมล", ControlType = EntityControlType.Text });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_IDCardNumber", Label = "เลขบัตรประชาชน", ControlType = EntityControlType.Text });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_Address", Label = "ที่อยู่", ControlType = EntityControlType.MultiLineText });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_Occupation", Label = "อาชีพ", ControlType = EntityControlType.Text });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_National", Label = "สัญชาติ", ControlType = EntityControlType.Text });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_EmergencyContactName", Label = "ผู้ติดต่อฉุกเฉิน", ControlType = EntityControlType.Text });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_EmergencyContactPhone", Label = "เบอร์ฉุกเฉิน", ControlType = EntityControlType.Text });
            // The key spelling Ten_status, with a lower-case s, must match FilterColumnKey above
            // exactly. The filter list is this list with one extra leading entry.
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_status", Label = "สถานะผู้เช่า", ControlType = EntityControlType.Combo, OptionsProvider = () => CreateStaticOptions("ใช้ห้องแล้ว", "ย้ายออก", "สนใจเช่า") });
            config.Fields.Add(new EntityFieldConfig { Key = "Date_Contact", Label = "วันที่ติดต่อ/ทำสัญญา", ControlType = EntityControlType.Date });
            // The picture is edited through an Image control but hidden from the grid (see
            // HiddenColumns).
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_picture", Label = "รูปภาพผู้เช่า", ControlType = EntityControlType.Image });

            config.GridHeaders["Ten_ID"] = "รหัสผู้เช่า";
            config.GridHeaders["Ten_Name"] = "ชื่อผู้เช่า";
            config.GridHeaders["Ten_Phone"] = "เบอร์โทร";
            config.GridHeaders["Ten_Email"] = "อีเมล";
            config.GridHeaders["Ten_IDCardNumber"] = "เลขบัตรประชาชน";
            config.GridHeaders["Ten_Address"] = "ที่อยู่";
            config.GridHeaders["Ten_Occupation"] = "อาชีพ";
            config.GridHeaders["Ten_National"] = "สัญชาติ";
            config.GridHeaders["Ten_EmergencyContactName"] = "ผู้ติดต่อฉุกเฉิน";
            config.GridHeaders["Ten_EmergencyContactPhone"] = "เบอร์ฉุกเฉิน";
            config.GridHeaders["Ten_status"] = "สถานะผู้เช่า";
            config.GridHeaders["Contract_Number"] = "เลขที่สัญญา";
            config.GridHeaders["Room_Number"] = "ห้องปัจจุบัน";

            // AID is the PrimaryKeyKey but has no editor field and is hidden, so it is never shown
            // or typed by the user.
            config.HiddenColumns.Add("AID");
            config.HiddenColumns.Add("Ten_picture");
            config.HiddenColumns.Add("Date_Create");
            config.HiddenColumns.Add("Date_Update");

            return new frm_EntityManager(config);
        }

        /// <summary>
        /// Contract manager: keyed by AID, but also carries a locked Contract_ID. It adds a preview
        /// button and an image button that renders the contract into the picture field.
        /// </summary>
        public static frm_EntityManager CreateContractManager()
        {
            EntityManagementConfig config = new EntityManagementConfig
            {
                FormKey = "frm_ContractEntityManager",
                Title = "จัดการสัญญาเช่า",
                Description = "จัดการสัญญาเช่า ค่าเช่า และเงื่อนไขรายเดือน",
                PrimaryKeyKey = "AID",
                SearchColumns = new[] { "Contract_Number", "Ten_Name", "Room_Number", "Contract_Status" },
                FilterLabel = "สถานะสัญญา :",
                FilterColumnKey = "Contract_Status",
                FilterOptionsProvider = () => CreateStaticOptions("ทั้งหมด", "เข้าแล้ว", "สิ้นสุด", "รอเข้าอยู่"),
                LoadData = RoomRentalCrudService.GetContractManageData,
                SaveHandler = RoomRentalCrudService.SaveContract,
                DeleteHandler = RoomRentalCrudService.DeleteContract,
                NextIdProvider = RoomRentalCrudService.GetNextContractId
            };

            // Contract_ID is the id that GetNextContractId is registered for; the row key stays
            // AID.
            config.Fields.Add(new EntityFieldConfig { Key = "Contract_ID", Label = "รหัสสัญญา", ControlType = EntityControlType.Integer, Required = true, ReadOnlyOnEdit = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Contract_Number", Label = "เลขที่สัญญา", ControlType = EntityControlType.Text, Required = true });
            // The room and tenant combos store ids from GetRoomOptions and GetTenantOptions. The
            // grid hides Room_ID and Ten_ID and shows Room_Number and Ten_Name instead.
            config.Fields.Add(new EntityFieldConfig { Key = "Room_ID", Label = "ห้อง", ControlType = EntityControlType.Combo, Required = true, OptionsProvider = RoomRentalCrudService.GetRoomOptions });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_ID", Label = "ผู้เช่า", ControlType = EntityControlType.Combo, Required = true, OptionsProvider = RoomRentalCrudService.GetTenantOptions });
            config.Fields.Add(new EntityFieldConfig { Key = "Date_Contact", Label = "วันที่ทำสัญญา", ControlType = EntityControlType.Date, Required = true });
            config.Fields.Add(new EntityFieldConfig { Key = "DepositeAmount", Label = "เงินประกัน", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "RentalAmount", Label = "ค่าเช่า/เดือน", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "WaterRate", Label = "ค่าน้ำต่อหน่วย", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "ElectricityRate", Label = "ค่าไฟต่อหน่วย", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "Common_area_fees", Label = "ค่าส่วนกลาง", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "Waste_disposal_fees", Label = "ค่าขยะ", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "Parking_fees", Label = "ค่าจอดรถ", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "Other_fees", Label = "ค่าใช้จ่ายอื่น", ControlType = EntityControlType.Decimal });
            // Day_of_pay is a plain integer field; no range is set for it here.
            config.Fields.Add(new EntityFieldConfig { Key = "Day_of_pay", Label = "วันครบกำหนดชำระ", ControlType = EntityControlType.Integer });
            config.Fields.Add(new EntityFieldConfig { Key = "Contract_Status", Label = "สถานะสัญญา", ControlType = EntityControlType.Combo, OptionsProvider = () => CreateStaticOptions("เข้าแล้ว", "สิ้นสุด", "รอเข้าอยู่") });
            config.Fields.Add(new EntityFieldConfig { Key = "Date_Out", Label = "วันที่ย้ายออก", ControlType = EntityControlType.Date });
            config.Fields.Add(new EntityFieldConfig { Key = "Contract_Remark", Label = "หมายเหตุ", ControlType = EntityControlType.MultiLineText });
            // This is the only field in the class that is given an explicit Width.
            config.Fields.Add(new EntityFieldConfig { Key = "Contract_picture", Label = "ภาพสัญญาเช่า", ControlType = EntityControlType.Image, Width = 260 });
            // DocumentImageFieldKey must equal the Key of the Contract_picture image field above.
            // If that field is renamed without updating this value, the generated image has no
            // matching field.
            config.DocumentPreviewHandler = RoomRentalReportHelper.ShowRentalContract;
            config.DocumentPreviewButtonText = "สร้างเอกสารสัญญา";
            config.DocumentImageGenerator = RoomRentalReportHelper.GenerateRentalContractImage;
            config.DocumentImageButtonText = "บันทึกสัญญาเป็นรูป";
            config.DocumentImageFieldKey = "Contract_picture";

            config.GridHeaders["Contract_ID"] = "รหัสสัญญา";
            config.GridHeaders["Contract_Number"] = "เลขที่สัญญา";
            config.GridHeaders["Room_Number"] = "ห้อง";
            config.GridHeaders["Ten_Name"] = "ผู้เช่า";
            config.GridHeaders["Date_Contact"] = "วันที่ทำสัญญา";
            config.GridHeaders["DepositeAmount"] = "เงินประกัน";
            config.GridHeaders["RentalAmount"] = "ค่าเช่า/เดือน";
            config.GridHeaders["WaterRate"] = "ค่าน้ำต่อหน่วย";
            config.GridHeaders["ElectricityRate"] = "ค่าไฟต่อหน่วย";
            config.GridHeaders["Common_area_fees"] = "ค่าส่วนกลาง";
            config.GridHeaders["Waste_disposal_fees"] = "ค่าขยะ";
            config.GridHeaders["Parking_fees"] = "ค่าจอดรถ";
            config.GridHeaders["Other_fees"] = "ค่าใช้จ่ายอื่น";
            config.GridHeaders["Contract_Status"] = "สถานะสัญญา";
            config.GridHeaders["Day_of_pay"] = "วันครบกำหนด";
            config.GridHeaders["Date_Out"] = "วันที่ย้ายออก";
            config.GridHeaders["Contract_Remark"] = "หมายเหตุ";

            config.HiddenColumns.Add("AID");
            config.HiddenColumns.Add("Room_ID");
            config.HiddenColumns.Add("Ten_ID");
            config.HiddenColumns.Add("Contract_picture");
            config.HiddenColumns.Add("Date_Create");
            config.HiddenColumns.Add("Date_Update");

            return new frm_EntityManager(config);
        }

        /// <summary>
        /// Billing manager: there is no NextIdProvider, and AID is the key. FieldChangedHandler and
        /// SummaryProvider point at the two private methods below. A second filter on YearMonth
        /// gets its options from GetBillingYearMonthOptions, and RowPrintHandler adds a per-row
        /// invoice print column.
        /// </summary>
        public static frm_EntityManager CreateBillingManager()
        {
            EntityManagementConfig config = new EntityManagementConfig
            {
                FormKey = "frm_BillingEntityManager",
                Title = "จัดการบิลและค่าใช้จ่าย",
                Description = "เพิ่ม แก้ไข ลบบิลรายเดือน พร้อมคำนวณน้ำ ไฟ และยอดสุทธิอัตโนมัติ",
                PrimaryKeyKey = "AID",
                SearchColumns = new[] { "YearMonth", "Room_Number", "Ten_Name", "PaymentStatus" },
                FilterLabel = "สถานะชำระ :",
                FilterColumnKey = "PaymentStatus",
                FilterOptionsProvider = () => CreateStaticOptions("ทั้งหมด", "ยังไม่ชำระ", "จ่ายแล้ว"),
                LoadData = RoomRentalCrudService.GetBillingManageData,
                SaveHandler = RoomRentalCrudService.SaveBilling,
                DeleteHandler = RoomRentalCrudService.DeleteBilling,
                FieldChangedHandler = ApplyBillingAutoFill,
                SummaryProvider = BuildBillingSummary,
                Filter2Label = "งวดบิล :",
                Filter2ColumnKey = "YearMonth",
                Filter2OptionsProvider = RoomRentalCrudService.GetBillingYearMonthOptions,
                RowPrintHandler = RoomRentalReportHelper.ShowBillingInvoice,
                RowPrintColumnHeader = "พิมพ์บิล"
            };

            // Changing Room_ID or Ten_ID runs ApplyBillingAutoFill, which can fill in the other
            // combo and the rate fields.
            config.Fields.Add(new EntityFieldConfig { Key = "Room_ID", Label = "ห้อง", ControlType = EntityControlType.Combo, Required = true, OptionsProvider = RoomRentalCrudService.GetRoomOptions });
            // YearMonth is free text; only the label shows the YYYY-MM pattern, and no format is
            // set for it in this config.
            config.Fields.Add(new EntityFieldConfig { Key = "YearMonth", Label = "งวดบิล (YYYY-MM)", ControlType = EntityControlType.Text, Required = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Ten_ID", Label = "ผู้เช่า", ControlType = EntityControlType.Combo, Required = true, OptionsProvider = RoomRentalCrudService.GetTenantOptions });
            config.Fields.Add(new EntityFieldConfig { Key = "RentalAmount", Label = "ค่าเช่า", ControlType = EntityControlType.Decimal });
            // Meter readings are integers, and BuildBillingSummary reads them back with
            // int.TryParse. A reading with a decimal point or a group separator therefore counts
            // as 0 in the estimate.
            config.Fields.Add(new EntityFieldConfig { Key = "PreviousWaterMeterReading", Label = "มิเตอร์น้ำก่อนหน้า", ControlType = EntityControlType.Integer });
            config.Fields.Add(new EntityFieldConfig { Key = "CurrentWaterMeterReading", Label = "มิเตอร์น้ำปัจจุบัน", ControlType = EntityControlType.Integer });
            config.Fields.Add(new EntityFieldConfig { Key = "WaterRate", Label = "ค่าน้ำต่อหน่วย", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "PreviousElectricMeterReading", Label = "มิเตอร์ไฟก่อนหน้า", ControlType = EntityControlType.Integer });
            config.Fields.Add(new EntityFieldConfig { Key = "CurrentElectricMeterReading", Label = "มิเตอร์ไฟปัจจุบัน", ControlType = EntityControlType.Integer });
            config.Fields.Add(new EntityFieldConfig { Key = "ElectricityRate", Label = "ค่าไฟต่อหน่วย", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "Common_area_fees", Label = "ค่าส่วนกลาง", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "Waste_disposal_fees", Label = "ค่าขยะ", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "Parking_fees", Label = "ค่าจอดรถ", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "Other_fees", Label = "ค่าใช้จ่ายอื่น", ControlType = EntityControlType.Decimal });
            // TotalAmount_tare is the amount BuildBillingSummary subtracts from the total to get
            // the net figure.
            config.Fields.Add(new EntityFieldConfig { Key = "TotalAmount_tare", Label = "ส่วนลด/หักออก", ControlType = EntityControlType.Decimal });
            config.Fields.Add(new EntityFieldConfig { Key = "Process_Date", Label = "วันที่ออกบิล", ControlType = EntityControlType.Date });
            config.Fields.Add(new EntityFieldConfig { Key = "PaymentStatus", Label = "สถานะชำระ", ControlType = EntityControlType.Combo, OptionsProvider = () => CreateStaticOptions("ยังไม่ชำระ", "จ่ายแล้ว") });
            config.Fields.Add(new EntityFieldConfig { Key = "PaymentDate", Label = "วันที่ชำระ", ControlType = EntityControlType.Date });
            config.Fields.Add(new EntityFieldConfig { Key = "Process_Remark", Label = "หมายเหตุ", ControlType = EntityControlType.MultiLineText });

            // WaterUsage, TotalWaterCost, ElectricityUsage, TotalElectricityCost, TotalAmount and
            // TotalAmount_net have captions but no editor fields; in the editor their values
            // appear only as estimates in the summary text.
            config.GridHeaders["YearMonth"] = "งวดบิล";
            config.GridHeaders["Room_Number"] = "ห้อง";
            config.GridHeaders["Ten_Name"] = "ผู้เช่า";
            config.GridHeaders["RentalAmount"] = "ค่าเช่า";
            config.GridHeaders["PreviousWaterMeterReading"] = "มิเตอร์น้ำก่อนหน้า";
            config.GridHeaders["CurrentWaterMeterReading"] = "มิเตอร์น้ำปัจจุบัน";
            config.GridHeaders["WaterUsage"] = "หน่วยน้ำ";
            config.GridHeaders["WaterRate"] = "ค่าน้ำ/หน่วย";
            config.GridHeaders["TotalWaterCost"] = "รวมค่าน้ำ";
            config.GridHeaders["PreviousElectricMeterReading"] = "มิเตอร์ไฟก่อนหน้า";
            config.GridHeaders["CurrentElectricMeterReading"] = "มิเตอร์ไฟปัจจุบัน";
            config.GridHeaders["ElectricityUsage"] = "หน่วยไฟ";
            config.GridHeaders["ElectricityRate"] = "ค่าไฟ/หน่วย";
            config.GridHeaders["TotalElectricityCost"] = "รวมค่าไฟ";
            config.GridHeaders["Common_area_fees"] = "ค่าส่วนกลาง";
            config.GridHeaders["Waste_disposal_fees"] = "ค่าขยะ";
            config.GridHeaders["Parking_fees"] = "ค่าจอดรถ";
            config.GridHeaders["Other_fees"] = "ค่าอื่นๆ";
            config.GridHeaders["TotalAmount"] = "ยอดรวม";
            config.GridHeaders["TotalAmount_tare"] = "ส่วนลด";
            config.GridHeaders["TotalAmount_net"] = "ยอดสุทธิ";
            config.GridHeaders["Process_Date"] = "วันที่ออกบิล";
            config.GridHeaders["Process_Remark"] = "หมายเหตุ";
            config.GridHeaders["PaymentStatus"] = "สถานะชำระ";
            config.GridHeaders["PaymentDate"] = "วันที่ชำระ";

            config.HiddenColumns.Add("AID");
            config.HiddenColumns.Add("Room_ID");
            config.HiddenColumns.Add("Ten_ID");
            config.HiddenColumns.Add("Date_Create");
            config.HiddenColumns.Add("Date_Update");

            return new frm_EntityManager(config);
        }

        /// <summary>
        /// Price rate manager: deletion is switched off and no DeleteHandler or NextIdProvider is
        /// set. All six rate fields are required, and the Row_ID key is hidden and has no editor
        /// field.
        /// </summary>
        public static frm_EntityManager CreatePriceRateManager()
        {
            EntityManagementConfig config = new EntityManagementConfig
            {
                FormKey = "frm_PriceRateEntityManager",
                Title = "จัดการอัตราค่าใช้จ่าย",
                Description = "กำหนดอัตรามาตรฐานของค่าน้ำ ค่าไฟ และค่าใช้จ่ายประจำระบบ",
                PrimaryKeyKey = "Row_ID",
                SearchColumns = new[] { "WaterRate", "ElectricityRate", "Common_area_fees" },
                LoadData = RoomRentalCrudService.GetPriceRateManageData,
                SaveHandler = RoomRentalCrudService.SavePriceRate,
                AllowDelete = false
            };

            config.Fields.Add(new EntityFieldConfig { Key = "WaterRate", Label = "ค่าน้ำต่อหน่วย", ControlType = EntityControlType.Decimal, Required = true });
            config.Fields.Add(new EntityFieldConfig { Key = "ElectricityRate", Label = "ค่าไฟต่อหน่วย", ControlType = EntityControlType.Decimal, Required = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Common_area_fees", Label = "ค่าส่วนกลาง", ControlType = EntityControlType.Decimal, Required = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Waste_disposal_fees", Label = "ค่าขยะ", ControlType = EntityControlType.Decimal, Required = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Parking_fees", Label = "ค่าจอดรถ", ControlType = EntityControlType.Decimal, Required = true });
            config.Fields.Add(new EntityFieldConfig { Key = "Other_fees", Label = "ค่าใช้จ่ายอื่น", ControlType = EntityControlType.Decimal, Required = true });

            config.GridHeaders["WaterRate"] = "ค่าน้ำต่อหน่วย";
            config.GridHeaders["ElectricityRate"] = "ค่าไฟต่อหน่วย";
            config.GridHeaders["Common_area_fees"] = "ค่าส่วนกลาง";
            config.GridHeaders["Waste_disposal_fees"] = "ค่าขยะ";
            config.GridHeaders["Parking_fees"] = "ค่าจอดรถ";
            config.GridHeaders["Other_fees"] = "ค่าใช้จ่ายอื่น";

            config.HiddenColumns.Add("Row_ID");
            config.HiddenColumns.Add("Date_Create");
            config.HiddenColumns.Add("Date_Update");

            return new frm_EntityManager(config);
        }

        /// <summary>
        /// Value and Text are the same string, so the value stored for a combo is exactly the text
        /// shown. Calling it with no arguments returns an empty list, and duplicate strings become
        /// duplicate entries.
        /// </summary>
        private static List<LookupItem> CreateStaticOptions(params string[] values)
        {
            List<LookupItem> items = new List<LookupItem>();
            foreach (string value in values)
                items.Add(new LookupItem { Value = value, Text = value });
            return items;
        }

        /// <summary>
        /// Autofills a bill from the room or tenant selection. It reads both combos, asks
        /// GetBillingAutoFillData for the current data, fills in the opposite combo and then
        /// overwrites nine text fields. The current meter readings, the discount, the dates, the
        /// status and the remark are never touched.
        /// </summary>
        private static void ApplyBillingAutoFill(string changedFieldKey, Dictionary<string, Control> editorControls)
        {
            // Other fields return at once, so typing meter readings or fees never triggers a
            // lookup. The literal "__CLEAR__" is handled the same way as a room change.
            if (changedFieldKey != "Room_ID" && changedFieldKey != "Ten_ID" && changedFieldKey != "__CLEAR__")
                return;

            // An unselected combo yields null for the room id and an empty string for the tenant.
            int? selectedRoomId = GetNullableInt(editorControls, "Room_ID");
            string selectedTenantId = GetSelectedText(editorControls, "Ten_ID");

            // With neither a room nor a tenant selected there is nothing to look up, so all fields
            // are left as they are.
            if (selectedRoomId == null && string.IsNullOrWhiteSpace(selectedTenantId))
                return;

            // On a tenant change the room is passed as null, so a room picked earlier does not
            // steer the lookup and the tenant alone decides the result. Room changes and
            // "__CLEAR__" pass both values.
            RoomRentalCrudService.BillingAutoFillData autoFill =
                changedFieldKey == "Ten_ID"
                    ? RoomRentalCrudService.GetBillingAutoFillData(null, selectedTenantId)
                    : RoomRentalCrudService.GetBillingAutoFillData(selectedRoomId, selectedTenantId);

            // A null result leaves every field unchanged, including any values typed by hand.
            if (autoFill == null)
                return;

            // เมื่อเลือกห้อง แล้วระบบรู้ผู้เช่าปัจจุบัน ให้เติมกลับไปที่ dropdown ผู้เช่าทันที
            if (changedFieldKey == "Room_ID" && !string.IsNullOrWhiteSpace(autoFill.TenantId))
                SetComboValue(editorControls, "Ten_ID", autoFill.TenantId);

            // เมื่อเลือกผู้เช่า แล้วระบบรู้ห้องที่ยังอยู่ ให้เติมกลับไปที่ dropdown ห้อง
            if (changedFieldKey == "Ten_ID" && autoFill.RoomId != null)
                SetComboValue(editorControls, "Room_ID", autoFill.RoomId.Value);

            // These writes replace whatever is in the boxes. A null property becomes an empty box,
            // because Convert.ToString of a null object returns an empty string.
            SetTextValue(editorControls, "RentalAmount", autoFill.RentalAmount);
            SetTextValue(editorControls, "PreviousWaterMeterReading", autoFill.PreviousWaterMeterReading);
            SetTextValue(editorControls, "WaterRate", autoFill.WaterRate);
            SetTextValue(editorControls, "PreviousElectricMeterReading", autoFill.PreviousElectricMeterReading);
            SetTextValue(editorControls, "ElectricityRate", autoFill.ElectricityRate);
            SetTextValue(editorControls, "Common_area_fees", autoFill.CommonAreaFees);
            SetTextValue(editorControls, "Waste_disposal_fees", autoFill.WasteDisposalFees);
            SetTextValue(editorControls, "Parking_fees", autoFill.ParkingFees);
            SetTextValue(editorControls, "Other_fees", autoFill.OtherFees);
        }

        /// <summary>
        /// Returns null when the key is missing, the control is not a ComboBox, nothing is selected
        /// or the value is not an integer. For example, a SelectedValue of 12 gives 12, but "A01"
        /// gives null.
        /// </summary>
        private static int? GetNullableInt(Dictionary<string, Control> editorControls, string key)
        {
            if (!editorControls.ContainsKey(key) || !(editorControls[key] is ComboBox comboBox))
                return null;

            object value = comboBox.SelectedValue;
            if (value != null && int.TryParse(Convert.ToString(value), out int id))
                return id;

            return null;
        }

        /// <summary>
        /// Uses SelectedValue when set and otherwise falls back to the typed combo text, trimmed. A
        /// missing or non-combo control gives an empty string, never null.
        /// </summary>
        private static string GetSelectedText(Dictionary<string, Control> editorControls, string key)
        {
            if (!editorControls.ContainsKey(key) || !(editorControls[key] is ComboBox comboBox))
                return string.Empty;

            return Convert.ToString(comboBox.SelectedValue ?? comboBox.Text).Trim();
        }

        /// <summary>
        /// Does nothing for a null value, a missing key or a control that is not a ComboBox, so a
        /// lookup that finds no room or tenant never clears an existing selection.
        /// </summary>
        private static void SetComboValue(Dictionary<string, Control> editorControls, string key, object value)
        {
            if (!editorControls.ContainsKey(key) || !(editorControls[key] is ComboBox comboBox) || value == null)
                return;

            comboBox.SelectedValue = value;
        }

        /// <summary>
        /// Only TextBox controls are written. A key bound to any other control type is skipped
        /// silently, so a field whose ControlType changes away from a text box stops being
        /// autofilled.
        /// </summary>
        private static void SetTextValue(Dictionary<string, Control> editorControls, string key, object value)
        {
            if (!editorControls.ContainsKey(key) || !(editorControls[key] is TextBox textBox))
                return;

            textBox.Text = Convert.ToString(value);
        }

        /// <summary>
        /// Recomputes the estimate from the editor's text boxes each time it is called. For
        /// example, water 120 to 135 at 18 gives 15 units and 270.00. Power 400 to 520 at 8 gives
        /// 120 units and 960.00. Rent 3500 plus fees 100+20+0+0=120 gives a total of 4850.00, and a
        /// discount of 50 leaves 4800.00 net.
        /// </summary>
        private static string BuildBillingSummary(Dictionary<string, Control> controls)
        {
            int previousWater = ParseControlInt(controls, "PreviousWaterMeterReading");
            int currentWater  = ParseControlInt(controls, "CurrentWaterMeterReading");
            decimal waterRate = ParseControlDecimal(controls, "WaterRate");
            int previousElec  = ParseControlInt(controls, "PreviousElectricMeterReading");
            int currentElec   = ParseControlInt(controls, "CurrentElectricMeterReading");
            decimal elecRate  = ParseControlDecimal(controls, "ElectricityRate");
            decimal rental    = ParseControlDecimal(controls, "RentalAmount");
            decimal commonFees   = ParseControlDecimal(controls, "Common_area_fees");
            decimal wasteFees    = ParseControlDecimal(controls, "Waste_disposal_fees");
            decimal parkingFees  = ParseControlDecimal(controls, "Parking_fees");
            decimal otherFees    = ParseControlDecimal(controls, "Other_fees");
            decimal tare         = ParseControlDecimal(controls, "TotalAmount_tare");

            // A current reading below the previous one counts as 0 units, not a negative charge.
            // For example, previous 120 filled by autofill with current still empty (0) gives
            // Max(0, -120) = 0.
            int    waterUsage        = Math.Max(0, currentWater - previousWater);
            decimal waterCost        = waterUsage * waterRate;
            int    elecUsage         = Math.Max(0, currentElec - previousElec);
            decimal elecCost         = elecUsage * elecRate;
            // The four flat fees are added as-is with no proration. Each one that is missing or
            // unreadable counts as 0.
            decimal totalFees        = commonFees + wasteFees + parkingFees + otherFees;
            decimal totalAmount      = rental + waterCost + elecCost + totalFees;
            // The net amount is not clamped, so a discount larger than the total produces a
            // negative net figure.
            decimal netAmount        = totalAmount - tare;

            // #,##0.00 gives group separators and two decimals, for example 4850 becomes 4,850.00.
            // Usage counts are printed unformatted. The separators follow the current culture
            // because no format provider is passed.
            return string.Format(
                "── ยอดประมาณการ ──\r\n" +
                "💧 น้ำ: {0} หน่วย × {1:#,##0.00} = {2:#,##0.00} บ.    ⚡ ไฟ: {3} หน่วย × {4:#,##0.00} = {5:#,##0.00} บ.\r\n" +
                "🏠 ค่าเช่า: {6:#,##0.00} บ.    ค่าธรรมเนียมรวม: {7:#,##0.00} บ.\r\n" +
                "ยอดรวม: {8:#,##0.00} บ.    ส่วนลด: {9:#,##0.00} บ.\r\n" +
                "─────────────────────────────\r\n" +
                "ยอดสุทธิ: {10:#,##0.00} บาท",
                waterUsage, waterRate, waterCost,
                elecUsage, elecRate, elecCost,
                rental, totalFees,
                totalAmount, tare,
                netAmount);
        }

        /// <summary>
        /// A missing key, a non-TextBox control or unparsable text all return 0, because
        /// int.TryParse sets the result to 0 when it fails. For example, "1,200" fails under the
        /// default integer style and returns 0.
        /// </summary>
        private static int ParseControlInt(Dictionary<string, Control> controls, string key)
        {
            if (!controls.TryGetValue(key, out Control ctrl)) return 0;
            if (!(ctrl is TextBox tb)) return 0;
            int.TryParse(tb.Text, out int result);
            return result;
        }

        /// <summary>
        /// decimal.TryParse uses the current culture and the default number style, which allows
        /// group separators. "1,200.50" therefore parses where the culture uses those symbols.
        /// Anything unparsable returns 0.
        /// </summary>
        private static decimal ParseControlDecimal(Dictionary<string, Control> controls, string key)
        {
            if (!controls.TryGetValue(key, out Control ctrl)) return 0;
            if (!(ctrl is TextBox tb)) return 0;
            decimal.TryParse(tb.Text, out decimal result);
            return result;
        }
    }
}
