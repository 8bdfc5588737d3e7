-- RoomRentalDB: the program's tables (SQL Server). tbl_BusinessInfo and tbl_Contracts.Contract_picture
-- are added by DatabaseSchemaUpdater when the program starts.

CREATE TABLE tbl_RoomType
(
    Room_TypeID INT NOT NULL PRIMARY KEY,
    Room_TypeName NVARCHAR(100) NOT NULL,
    Room_Description NVARCHAR(500) NULL,
    Date_Create DATETIME NULL DEFAULT GETDATE(),
    Date_Update DATETIME NULL
);

CREATE TABLE tbl_Room
(
    AID INT IDENTITY(1,1) PRIMARY KEY,
    Room_ID INT NULL UNIQUE,
    Room_Number NVARCHAR(20) NOT NULL,
    Room_TypeID INT NULL REFERENCES tbl_RoomType (Room_TypeID),
    Room_Price DECIMAL(10, 2) NULL,
    Room_Status NVARCHAR(20) NULL,
    Room_Size DECIMAL(10, 2) NULL,
    Room_Floor INT NULL,
    Room_BuildingName NVARCHAR(100) NULL,
    Room_Remark NVARCHAR(500) NULL,
    Date_Create DATETIME NULL DEFAULT GETDATE(),
    Date_Update DATETIME NULL
);

CREATE TABLE tbl_Tenants
(
    AID INT IDENTITY(1,1) PRIMARY KEY,
    Ten_ID NVARCHAR(20) NOT NULL UNIQUE,
    Ten_Name NVARCHAR(200) NOT NULL,
    Ten_Phone NVARCHAR(50) NULL,
    Ten_Email NVARCHAR(100) NULL,
    Ten_IDCardNumber NVARCHAR(20) NULL,
    Ten_Address NVARCHAR(500) NULL,
    Ten_Occupation NVARCHAR(100) NULL,
    Ten_National NVARCHAR(50) NULL,
    Ten_EmergencyContactName NVARCHAR(200) NULL,
    Ten_EmergencyContactPhone NVARCHAR(50) NULL,
    Ten_picture IMAGE NULL,
    Ten_status NVARCHAR(50) NULL,
    Date_Contact DATETIME NULL,
    Date_Create DATETIME NULL DEFAULT GETDATE(),
    Date_Update DATETIME NULL
);

CREATE TABLE tbl_Contracts
(
    AID INT IDENTITY(1,1) PRIMARY KEY,
    Contract_ID INT NOT NULL UNIQUE,
    Contract_Number NVARCHAR(50) NOT NULL,
    Room_ID INT NOT NULL,
    Ten_ID NVARCHAR(20) NOT NULL,
    Date_Contact DATETIME NULL,
    DepositeAmount DECIMAL(12, 2) NULL,
    RentalAmount DECIMAL(12, 2) NULL,
    WaterRate DECIMAL(10, 2) NULL,
    ElectricityRate DECIMAL(10, 2) NULL,
    Common_area_fees DECIMAL(10, 2) NULL,
    Waste_disposal_fees DECIMAL(10, 2) NULL,
    Parking_fees DECIMAL(10, 2) NULL,
    Other_fees DECIMAL(10, 2) NULL,
    Day_of_pay INT NULL,
    Contract_Status NVARCHAR(50) NULL,
    Date_Out DATETIME NULL,
    Contract_Remark NVARCHAR(500) NULL,
    Date_Create DATETIME NULL DEFAULT GETDATE(),
    Date_Update DATETIME NULL
);

CREATE TABLE tbl_Process
(
    AID INT IDENTITY(1,1) PRIMARY KEY,
    Room_ID INT NOT NULL,
    YearMonth NVARCHAR(7) NOT NULL,
    Ten_ID NVARCHAR(20) NULL,
    RentalAmount DECIMAL(12, 2) NULL,
    PreviousWaterMeterReading INT NULL,
    CurrentWaterMeterReading INT NULL,
    WaterUsage INT NULL,
    WaterRate DECIMAL(10, 2) NULL,
    TotalWaterCost DECIMAL(12, 2) NULL,
    PreviousElectricMeterReading INT NULL,
    CurrentElectricMeterReading INT NULL,
    ElectricityUsage INT NULL,
    ElectricityRate DECIMAL(10, 2) NULL,
    TotalElectricityCost DECIMAL(12, 2) NULL,
    Common_area_fees DECIMAL(10, 2) NULL,
    Waste_disposal_fees DECIMAL(10, 2) NULL,
    Parking_fees DECIMAL(10, 2) NULL,
    Other_fees DECIMAL(10, 2) NULL,
    TotalAmount DECIMAL(12, 2) NULL,
    TotalAmount_tare DECIMAL(12, 2) NULL,
    TotalAmount_net DECIMAL(12, 2) NULL,
    Process_Remark NVARCHAR(500) NULL,
    Process_Date DATETIME NULL,
    PaymentStatus NVARCHAR(50) NULL,
    PaymentDate DATETIME NULL,
    Date_Create DATETIME NULL DEFAULT GETDATE(),
    Date_Update DATETIME NULL
);

CREATE TABLE tbl_PriceRate
(
    AID INT IDENTITY(1,1) PRIMARY KEY,
    WaterRate DECIMAL(10, 2) NULL,
    ElectricityRate DECIMAL(10, 2) NULL,
    Common_area_fees DECIMAL(10, 2) NULL,
    Waste_disposal_fees DECIMAL(10, 2) NULL,
    Parking_fees DECIMAL(10, 2) NULL,
    Other_fees DECIMAL(10, 2) NULL,
    Date_Create DATETIME NULL DEFAULT GETDATE(),
    Date_Update DATETIME NULL
);

CREATE TABLE tbl_Users
(
    User_ID INT IDENTITY(1,1) PRIMARY KEY,
    Username NVARCHAR(50) NOT NULL UNIQUE,
    Password NVARCHAR(100) NOT NULL,
    User_FullName NVARCHAR(200) NULL,
    User_Level NVARCHAR(20) NULL,
    User_Email NVARCHAR(100) NULL,
    User_Phone NVARCHAR(50) NULL,
    User_Status NVARCHAR(20) NULL,
    User_CanSave BIT NULL,
    User_CanDelete BIT NULL,
    Date_Create DATETIME NULL DEFAULT GETDATE(),
    Date_Update DATETIME NULL
);

-- The first administrator, password admin (stored as its PBKDF2 hash); change it after the first login.
INSERT INTO tbl_Users (Username, Password, User_FullName, User_Level, User_Status, User_CanSave, User_CanDelete, Date_Create)
VALUES (N'admin', N'PBKDF2$100000$6u1r7kX+Lan7JFXBqrmWxw==$PpchNy1OUH6lgUYXAcu6i2PUhdb5WpRDYoX8sb1lEXM=', N'ผู้ดูแลระบบ', N'ADMIN', N'ใช้งาน', 1, 1, GETDATE());
