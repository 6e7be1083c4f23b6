-- CRM database: tables, stored procedures, and the first admin (admin / admin@123) with the administration menu.
-- Batches are separated by GO.

CREATE TABLE [dbo].[AdminLogin] (
    [AdminID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserName] nvarchar(50) NOT NULL,
    [Password] nvarchar(50) NOT NULL,
    [FirstName] nvarchar(50) NOT NULL,
    [LastName] nvarchar(50) NULL,
    [EmployeeCode] nvarchar(50) NULL,
    [Email] nvarchar(100) NULL,
    [DOB] datetime NULL,
    [Gender] nvarchar(10) NULL,
    [DOJ] datetime NULL,
    [Address1] nvarchar(200) NULL,
    [Address2] nvarchar(200) NULL,
    [City] nvarchar(50) NULL,
    [State] nvarchar(50) NULL,
    [Country] nvarchar(50) NULL,
    [PinCode] nvarchar(10) NULL,
    [MobileNo] nvarchar(20) NULL,
    [IsAdmin] nvarchar(1) NOT NULL DEFAULT 'N',
    [IsActive] nvarchar(1) NOT NULL DEFAULT 'Y',
    [CreatedBy] int NULL,
    [CreatedDate] datetime NOT NULL,
    [ModifiedBy] int NULL,
    [ModifiedDate] datetime NULL,
    [LastAccessDate] datetime NULL,
    [LastVisitIP] nvarchar(50) NULL,
    [LastVisitLocation] nvarchar(100) NULL
)
GO
CREATE TABLE [dbo].[BD_Roles] (
    [RoleID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Title] nvarchar(100) NOT NULL,
    [Status] nvarchar(1) NOT NULL
)
GO
CREATE TABLE [dbo].[IconMaster] (
    [IconID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IconName] nvarchar(50) NOT NULL,
    [ClassName] nvarchar(100) NOT NULL,
    [Status] nvarchar(10) NOT NULL,
    [CreatedBy] int NOT NULL DEFAULT 0,
    [CreatedDate] datetime NULL,
    [ModifiedBy] int NOT NULL DEFAULT 0,
    [ModifiedDate] datetime NULL
)
GO
CREATE TABLE [dbo].[DomainMaster] (
    [DomainID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DomainCode] nvarchar(20) NOT NULL,
    [DomainName] nvarchar(100) NOT NULL,
    [CreatedBy] int NOT NULL DEFAULT 0,
    [CreatedDate] datetime NULL,
    [ModifiedBy] int NOT NULL DEFAULT 0,
    [ModifiedDate] datetime NULL
)
GO
CREATE TABLE [dbo].[BD_Modules] (
    [ModuleID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [DomainID] int NOT NULL,
    [ParentModuleID] int NOT NULL DEFAULT 0,
    [IconID] int NOT NULL DEFAULT 0,
    [ModuleName] nvarchar(100) NOT NULL,
    [Url] nvarchar(200) NULL,
    [Status] nvarchar(1) NULL,
    [CreatedBy] int NULL,
    [CreatedDate] datetime NOT NULL,
    [ModifiedBy] int NULL,
    [ModifiedDate] datetime NULL
)
GO
CREATE TABLE [dbo].[SiteRoleModules] (
    [RoleID] int NOT NULL,
    [ModuleID] int NOT NULL
)
GO
CREATE TABLE [dbo].[UserModules] (
    [AdminID] int NOT NULL,
    [RoleID] int NOT NULL,
    [ModuleID] int NOT NULL
)
GO

-- Sign in
CREATE PROCEDURE [dbo].[Usp_UserIDbyUserName] @UserName nvarchar(50)
AS
BEGIN
    SELECT AdminID FROM AdminLogin WHERE UserName = @UserName;
END
GO
CREATE PROCEDURE [dbo].[Usp_UserID_By_IsActive] @UserName nvarchar(50)
AS
BEGIN
    SELECT IsActive FROM AdminLogin WHERE UserName = @UserName;
END
GO
CREATE PROCEDURE [dbo].[User_PagePermissions] @AdminID int
AS
BEGIN
    SELECT m.ModuleID, i.IconName, i.ClassName, d.DomainName, m.ModuleName, m.ParentModuleID, m.Url
    FROM UserModules u
    INNER JOIN BD_Modules m ON m.ModuleID = u.ModuleID
    INNER JOIN DomainMaster d ON d.DomainID = m.DomainID
    LEFT JOIN IconMaster i ON i.IconID = m.IconID
    WHERE u.AdminID = @AdminID
    ORDER BY d.DomainName, m.ModuleID;
END
GO

-- Users
CREATE PROCEDURE [dbo].[AdminLogin_Insert]
    @UserName nvarchar(50), @Password nvarchar(50), @FirstName nvarchar(50), @LastName nvarchar(50) = NULL,
    @EmployeeCode nvarchar(50) = NULL, @Email nvarchar(100) = NULL, @DOB datetime = NULL, @Gender nvarchar(10) = NULL,
    @DOJ datetime = NULL, @Address1 nvarchar(200) = NULL, @Address2 nvarchar(200) = NULL, @City nvarchar(50) = NULL,
    @State nvarchar(50) = NULL, @Country nvarchar(50) = NULL, @PinCode nvarchar(10) = NULL, @MobileNo nvarchar(20) = NULL,
    @IsAdmin nvarchar(1) = 'N', @IsActive nvarchar(1) = 'Y', @CreatedBy int = 0, @CreatedDate datetime,
    @ModifiedBy int = 0, @ModifiedDate datetime = NULL, @LastAccessDate datetime = NULL,
    @LastVisitIP nvarchar(50) = NULL, @LastVisitLocation nvarchar(100) = NULL
AS
BEGIN
    INSERT INTO AdminLogin (UserName, Password, FirstName, LastName, EmployeeCode, Email, DOB, Gender, DOJ,
        Address1, Address2, City, State, Country, PinCode, MobileNo, IsAdmin, IsActive, CreatedBy, CreatedDate,
        ModifiedBy, ModifiedDate, LastAccessDate, LastVisitIP, LastVisitLocation)
    VALUES (@UserName, @Password, @FirstName, @LastName, @EmployeeCode, @Email, @DOB, @Gender, @DOJ,
        @Address1, @Address2, @City, @State, @Country, @PinCode, @MobileNo, @IsAdmin, @IsActive, @CreatedBy, @CreatedDate,
        @ModifiedBy, @ModifiedDate, @LastAccessDate, @LastVisitIP, @LastVisitLocation);
    SELECT SCOPE_IDENTITY();
END
GO
CREATE PROCEDURE [dbo].[GetAllUser]
AS
BEGIN
    SELECT AdminID, UserName, CONCAT(FirstName, ' ', LastName) AS Name, EmployeeCode, IsAdmin, IsActive, CreatedDate
    FROM AdminLogin ORDER BY AdminID;
END
GO
CREATE PROCEDURE [dbo].[Usermaster_Edit] @AdminID int
AS
BEGIN
    SELECT * FROM AdminLogin WHERE AdminID = @AdminID;
END
GO
CREATE PROCEDURE [dbo].[UserMaster_Update]
    @AdminID int, @UserName nvarchar(50), @FirstName nvarchar(50), @LastName nvarchar(50) = NULL,
    @EmployeeCode nvarchar(50) = NULL, @Email nvarchar(100) = NULL, @DOB datetime = NULL, @Gender nvarchar(10) = NULL,
    @DOJ datetime = NULL, @Address1 nvarchar(200) = NULL, @Address2 nvarchar(200) = NULL, @City nvarchar(50) = NULL,
    @State nvarchar(50) = NULL, @Country nvarchar(50) = NULL, @PinCode nvarchar(10) = NULL, @MobileNo nvarchar(20) = NULL,
    @IsAdmin nvarchar(1) = 'N', @IsActive nvarchar(1) = 'Y', @CreatedBy int = 0, @CreatedDate datetime = NULL,
    @ModifiedBy int = 0, @ModifiedDate datetime = NULL, @LastAccessDate datetime = NULL,
    @LastVisitIP nvarchar(50) = NULL, @LastVisitLocation nvarchar(100) = NULL
AS
BEGIN
    UPDATE AdminLogin SET UserName = @UserName, FirstName = @FirstName, LastName = @LastName,
        EmployeeCode = @EmployeeCode, Email = @Email, DOB = @DOB, Gender = @Gender, DOJ = @DOJ,
        Address1 = @Address1, Address2 = @Address2, City = @City, State = @State, Country = @Country,
        PinCode = @PinCode, MobileNo = @MobileNo, IsAdmin = @IsAdmin, IsActive = @IsActive,
        ModifiedBy = @ModifiedBy, ModifiedDate = @ModifiedDate, LastAccessDate = @LastAccessDate,
        LastVisitIP = @LastVisitIP, LastVisitLocation = @LastVisitLocation
    WHERE AdminID = @AdminID;
END
GO
CREATE PROCEDURE [dbo].[UserMaster_Delete] @AdminID int
AS
BEGIN
    DELETE FROM UserModules WHERE AdminID = @AdminID;
    DELETE FROM AdminLogin WHERE AdminID = @AdminID;
END
GO
CREATE PROCEDURE [dbo].[spCheckUserNameAvailability] @UserName nvarchar(50)
AS
BEGIN
    SELECT COUNT(*) FROM AdminLogin WHERE UserName = @UserName;
END
GO

-- Roles
CREATE PROCEDURE [dbo].[BD_Roles_Insert] @Title nvarchar(100), @Status nvarchar(1)
AS
BEGIN
    INSERT INTO BD_Roles (Title, Status) VALUES (@Title, @Status);
    SELECT SCOPE_IDENTITY();
END
GO
CREATE PROCEDURE [dbo].[BD_Roles_SelectAll]
AS
BEGIN
    SELECT RoleID, Title, Status FROM BD_Roles ORDER BY RoleID;
END
GO
CREATE PROCEDURE [dbo].[BD_Roles_SelectOne] @RoleID int
AS
BEGIN
    SELECT RoleID, Title, Status FROM BD_Roles WHERE RoleID = @RoleID;
END
GO
CREATE PROCEDURE [dbo].[BD_Roles_Update] @RoleID int, @Title nvarchar(100), @Status nvarchar(1)
AS
BEGIN
    UPDATE BD_Roles SET Title = @Title, Status = @Status WHERE RoleID = @RoleID;
END
GO
CREATE PROCEDURE [dbo].[RolesMaster_Delete] @RoleID int
AS
BEGIN
    DELETE FROM SiteRoleModules WHERE RoleID = @RoleID;
    DELETE FROM BD_Roles WHERE RoleID = @RoleID;
END
GO

-- Icons
CREATE PROCEDURE [dbo].[IconMaster_Insert]
    @IconName nvarchar(50), @ClassName nvarchar(100), @Status nvarchar(10), @CreatedBy int = 0,
    @CreatedDate datetime = NULL, @ModifiedBy int = 0, @ModifiedDate datetime = NULL
AS
BEGIN
    INSERT INTO IconMaster (IconName, ClassName, Status, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate)
    VALUES (@IconName, @ClassName, @Status, @CreatedBy, @CreatedDate, @ModifiedBy, @ModifiedDate);
    SELECT SCOPE_IDENTITY();
END
GO
CREATE PROCEDURE [dbo].[GetAllIconmaster]
AS
BEGIN
    SELECT IconID, IconName, ClassName, Status, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate
    FROM IconMaster ORDER BY IconID;
END
GO
CREATE PROCEDURE [dbo].[IconIDMaster_Edit] @IconID int
AS
BEGIN
    SELECT IconID, IconName, ClassName, Status, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate
    FROM IconMaster WHERE IconID = @IconID;
END
GO
CREATE PROCEDURE [dbo].[IconMaster_Update]
    @IconID int, @IconName nvarchar(50), @ClassName nvarchar(100), @Status nvarchar(10), @CreatedBy int = 0,
    @CreatedDate datetime = NULL, @ModifiedBy int = 0, @ModifiedDate datetime = NULL
AS
BEGIN
    UPDATE IconMaster SET IconName = @IconName, ClassName = @ClassName, Status = @Status,
        ModifiedBy = @ModifiedBy, ModifiedDate = @ModifiedDate
    WHERE IconID = @IconID;
    SELECT COUNT(*) FROM IconMaster WHERE IconID = @IconID;
END
GO
CREATE PROCEDURE [dbo].[IconMaster_Delete] @IconID int
AS
BEGIN
    DELETE FROM IconMaster WHERE IconID = @IconID;
END
GO

-- Domains
CREATE PROCEDURE [dbo].[Domain_Insert]
    @DomainCode nvarchar(20), @DomainName nvarchar(100), @CreatedBy int = 0, @CreatedDate datetime = NULL,
    @ModifiedBy int = 0, @ModifiedDate datetime = NULL
AS
BEGIN
    INSERT INTO DomainMaster (DomainCode, DomainName, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate)
    VALUES (@DomainCode, @DomainName, @CreatedBy, @CreatedDate, @ModifiedBy, @ModifiedDate);
    SELECT SCOPE_IDENTITY();
END
GO
CREATE PROCEDURE [dbo].[GetFullDomain]
AS
BEGIN
    SELECT DomainID, DomainCode, DomainName, CreatedDate FROM DomainMaster ORDER BY DomainID;
END
GO
CREATE PROCEDURE [dbo].[DomainMaster_Edit] @DomainID int
AS
BEGIN
    SELECT DomainID, DomainCode, DomainName, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate
    FROM DomainMaster WHERE DomainID = @DomainID;
END
GO
CREATE PROCEDURE [dbo].[DomainMaster_Update]
    @DomainID int, @DomainCode nvarchar(20), @DomainName nvarchar(100), @CreatedBy int = 0,
    @CreatedDate datetime = NULL, @ModifiedBy int = 0, @ModifiedDate datetime = NULL
AS
BEGIN
    UPDATE DomainMaster SET DomainCode = @DomainCode, DomainName = @DomainName,
        ModifiedBy = @ModifiedBy, ModifiedDate = @ModifiedDate
    WHERE DomainID = @DomainID;
END
GO
CREATE PROCEDURE [dbo].[DomainMaster_Delete] @DomainID int
AS
BEGIN
    DELETE FROM DomainMaster WHERE DomainID = @DomainID;
END
GO

-- Modules
CREATE PROCEDURE [dbo].[BD_Modules_Insert]
    @DomainID int, @IconID int, @ParentModuleID int, @ModuleName nvarchar(100), @Url nvarchar(200) = NULL,
    @Status nvarchar(1) = NULL, @CreatedBy int = 0, @CreatedDate datetime, @ModifiedBy int = 0, @ModifiedDate datetime = NULL
AS
BEGIN
    INSERT INTO BD_Modules (DomainID, IconID, ParentModuleID, ModuleName, Url, Status, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate)
    VALUES (@DomainID, @IconID, @ParentModuleID, @ModuleName, @Url, @Status, @CreatedBy, @CreatedDate, @ModifiedBy, @ModifiedDate);
    SELECT SCOPE_IDENTITY();
END
GO
CREATE PROCEDURE [dbo].[BD_Modules_Update]
    @ModuleID int, @DomainID int, @IconID int, @ParentModuleID int, @ModuleName nvarchar(100), @Url nvarchar(200) = NULL,
    @Status nvarchar(1) = NULL, @CreatedBy int = 0, @CreatedDate datetime = NULL, @ModifiedBy int = 0, @ModifiedDate datetime = NULL
AS
BEGIN
    UPDATE BD_Modules SET DomainID = @DomainID, IconID = @IconID, ParentModuleID = @ParentModuleID,
        ModuleName = @ModuleName, Url = @Url, Status = @Status, ModifiedBy = @ModifiedBy, ModifiedDate = @ModifiedDate
    WHERE ModuleID = @ModuleID;
END
GO
CREATE PROCEDURE [dbo].[BD_Modules_SelectDomainModules]
AS
BEGIN
    SELECT ModuleID, DomainID, ParentModuleID, IconID, ModuleName, Url, Status, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate
    FROM BD_Modules ORDER BY ModuleID;
END
GO
CREATE PROCEDURE [dbo].[BD_Modules_SelectDomainEditModules] @ModuleID int
AS
BEGIN
    SELECT ModuleID, DomainID, ParentModuleID, IconID, ModuleName, Url, Status, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate
    FROM BD_Modules WHERE ModuleID = @ModuleID;
END
GO
CREATE PROCEDURE [dbo].[Modules_Delete] @ModuleID int
AS
BEGIN
    DELETE FROM SiteRoleModules WHERE ModuleID = @ModuleID;
    DELETE FROM UserModules WHERE ModuleID = @ModuleID;
    DELETE FROM BD_Modules WHERE ModuleID = @ModuleID;
END
GO
CREATE PROCEDURE [dbo].[BD_SiteRoleModules_Insert] @RoleID int, @ModuleID int
AS
BEGIN
    INSERT INTO SiteRoleModules (RoleID, ModuleID) VALUES (@RoleID, @ModuleID);
END
GO
CREATE PROCEDURE [dbo].[BD_SiteRoleModules_Update] @ModuleID int, @RoleID int
AS
BEGIN
    DELETE FROM SiteRoleModules WHERE ModuleID = @ModuleID AND RoleID = @RoleID;
    INSERT INTO SiteRoleModules (RoleID, ModuleID) VALUES (@RoleID, @ModuleID);
END
GO
CREATE PROCEDURE [dbo].[Modules_DeleteSiteRoleModules] @ModuleID int
AS
BEGIN
    DELETE FROM SiteRoleModules WHERE ModuleID = @ModuleID;
END
GO
CREATE PROCEDURE [dbo].[BD_SiteRoleModules_SelectOne] @ModuleID int
AS
BEGIN
    SELECT r.Title AS RoleName FROM SiteRoleModules s
    INNER JOIN BD_Roles r ON r.RoleID = s.RoleID
    WHERE s.ModuleID = @ModuleID ORDER BY r.RoleID;
END
GO
CREATE PROCEDURE [dbo].[SiteRoleModules_SelectOne] @ModuleID int
AS
BEGIN
    SELECT RoleID FROM SiteRoleModules WHERE ModuleID = @ModuleID;
END
GO

-- User modules
CREATE PROCEDURE [dbo].[AssignUserModules_Insert] @AdminID int, @RoleID int, @ModuleID int
AS
BEGIN
    INSERT INTO UserModules (AdminID, RoleID, ModuleID) VALUES (@AdminID, @RoleID, @ModuleID);
END
GO
CREATE PROCEDURE [dbo].[UserModules_Delete] @AdminID int
AS
BEGIN
    DELETE FROM UserModules WHERE AdminID = @AdminID;
END
GO

-- The first admin
INSERT INTO [dbo].[AdminLogin] (UserName, Password, FirstName, LastName, EmployeeCode, Gender, IsAdmin, IsActive, CreatedBy, CreatedDate)
VALUES (N'admin', N'admin@123', N'Admin', NULL, N'EMP001', N'M', N'Y', N'Y', 0, '2026-01-01 00:00:00.000')
GO

-- The first admin's menu: the administration screens, under one domain and role
INSERT INTO [dbo].[DomainMaster] (DomainCode, DomainName, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate)
VALUES (N'ADM', N'Administration', 1, '2026-01-01 00:00:00.000', 1, '2026-01-01 00:00:00.000')
GO
INSERT INTO [dbo].[IconMaster] (IconName, ClassName, Status, CreatedBy, CreatedDate, ModifiedBy, ModifiedDate)
VALUES (N'Settings', N'fa fa-cog', N'A', 1, '2026-01-01 00:00:00.000', 1, '2026-01-01 00:00:00.000')
GO
INSERT INTO [dbo].[BD_Roles] (Title, Status) VALUES (N'Administrator', N'A')
GO
INSERT INTO [dbo].[BD_Modules] (DomainID, ParentModuleID, IconID, ModuleName, Url, Status, CreatedBy, CreatedDate)
VALUES (1, 0, 1, N'Users', N'/Account/ViewUser', N'A', 1, '2026-01-01 00:00:00.000')
GO
INSERT INTO [dbo].[BD_Modules] (DomainID, ParentModuleID, IconID, ModuleName, Url, Status, CreatedBy, CreatedDate)
VALUES (1, 0, 1, N'Roles', N'/Account/ViewRoles', N'A', 1, '2026-01-01 00:00:00.000')
GO
INSERT INTO [dbo].[BD_Modules] (DomainID, ParentModuleID, IconID, ModuleName, Url, Status, CreatedBy, CreatedDate)
VALUES (1, 0, 1, N'Icons', N'/Account/ViewIcon', N'A', 1, '2026-01-01 00:00:00.000')
GO
INSERT INTO [dbo].[BD_Modules] (DomainID, ParentModuleID, IconID, ModuleName, Url, Status, CreatedBy, CreatedDate)
VALUES (1, 0, 1, N'Domains', N'/Account/ViewDomain', N'A', 1, '2026-01-01 00:00:00.000')
GO
INSERT INTO [dbo].[BD_Modules] (DomainID, ParentModuleID, IconID, ModuleName, Url, Status, CreatedBy, CreatedDate)
VALUES (1, 0, 1, N'Modules', N'/Account/ViewModules', N'A', 1, '2026-01-01 00:00:00.000')
GO
INSERT INTO [dbo].[BD_Modules] (DomainID, ParentModuleID, IconID, ModuleName, Url, Status, CreatedBy, CreatedDate)
VALUES (1, 0, 1, N'User Modules', N'/Account/UserModules', N'A', 1, '2026-01-01 00:00:00.000')
GO
INSERT INTO [dbo].[BD_Modules] (DomainID, ParentModuleID, IconID, ModuleName, Url, Status, CreatedBy, CreatedDate)
VALUES (1, 0, 1, N'Attendance', N'/Attendance/Index', N'A', 1, '2026-01-01 00:00:00.000')
GO
INSERT INTO [dbo].[SiteRoleModules] (RoleID, ModuleID) SELECT 1, ModuleID FROM [dbo].[BD_Modules]
GO
INSERT INTO [dbo].[UserModules] (AdminID, RoleID, ModuleID) SELECT 1, 1, ModuleID FROM [dbo].[BD_Modules]
GO
