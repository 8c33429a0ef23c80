-- NorlaRa stored procedures, with the names and parameters that the repositories pass.

CREATE PROCEDURE spCustomer_Login
    @username NVARCHAR(200),
    @password NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;
    -- A guest has no password, so no guest matches.
    SELECT TOP 1 CustomerID, FirstName, LastName, EmailId, DialCode, MobileNumber FROM Customer
    WHERE (EmailId = @username OR MobileNumber = @username) AND Password = @password AND Status = 1;
END
GO

CREATE PROCEDURE spCustomer_Register
    @oAuthUid NVARCHAR(200),
    @oAuthType INT,
    @firstName NVARCHAR(100),
    @lastName NVARCHAR(100),
    @emailId NVARCHAR(200),
    @password NVARCHAR(100),
    @dialCode INT,
    @mobileNumber NVARCHAR(20),
    @gender INT,
    @ipaddress NVARCHAR(50),
    @status INT
AS
BEGIN
    SET NOCOUNT ON;
    IF EXISTS(SELECT CustomerID FROM Customer WHERE OAuthType <> 4 AND (EmailId = @emailId OR MobileNumber = @mobileNumber))
    BEGIN
        SELECT 3 AS StatusCode, N'An account with this email address or mobile number exists already.' AS ResponseMessage;
        RETURN;
    END
    INSERT INTO Customer (OAuthUid, OAuthType, FirstName, LastName, EmailId, Password, DialCode, MobileNumber, Gender, Status, IsVerifiedAccount, IPAddress, CreatedDate)
    VALUES (@oAuthUid, @oAuthType, @firstName, @lastName, @emailId, @password, @dialCode, @mobileNumber, @gender, @status, 0, @ipaddress, GETUTCDATE());
    SELECT 1 AS StatusCode, N'Your account has been created.' AS ResponseMessage, SCOPE_IDENTITY() AS ResponseData;
END
GO

CREATE PROCEDURE spCustomer_GuestLogin
    @firstName NVARCHAR(100),
    @lastName NVARCHAR(100),
    @emailId NVARCHAR(200),
    @mobileNumber NVARCHAR(20),
    @dialCode INT,
    @ipaddress NVARCHAR(50)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @customerID INT;
    -- Only a guest with that email is reused, never a registered customer.
    SELECT TOP 1 @customerID = CustomerID FROM Customer WHERE EmailId = @emailId AND OAuthType = 4 ORDER BY CustomerID;
    IF @customerID IS NULL
    BEGIN
        INSERT INTO Customer (OAuthUid, OAuthType, FirstName, LastName, EmailId, DialCode, MobileNumber, Gender, Status, IsVerifiedAccount, IPAddress, CreatedDate)
        VALUES (N'', 4, @firstName, @lastName, @emailId, @dialCode, @mobileNumber, 0, 1, 0, @ipaddress, GETUTCDATE());
        SET @customerID = SCOPE_IDENTITY();
    END
    SELECT @customerID AS CustomerID;
END
GO

CREATE PROCEDURE spCustomer_ChangePassword
    @customerID INT,
    @oldPassword NVARCHAR(100),
    @newPassword NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;
    -- The caller has checked the mailed verification code; the old password is not checked here.
    IF NOT EXISTS(SELECT CustomerID FROM Customer WHERE CustomerID = @customerID)
    BEGIN
        SELECT 2 AS StatusCode, N'We couldn''t find the customer record.' AS ResponseMessage;
        RETURN;
    END
    UPDATE Customer SET Password = @newPassword, VerificationCode = NULL WHERE CustomerID = @customerID;
    SELECT 1 AS StatusCode, N'Your password has been changed. Please log in with the new password.' AS ResponseMessage;
END
GO

CREATE PROCEDURE spVisa_GetPackages
    @destination NVARCHAR(100)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @countryID INT;
    SELECT TOP 1 @countryID = CountryID FROM Country WHERE DestinationSlug = @destination AND IncludeInDestination = 1;
    SELECT Name FROM Country WHERE CountryID = @countryID;
    SELECT VisaPackageID, CountryID, PackageName, EntryName, ExtraText, ProcessingTime, VisaTypeID, VisaType, VisaIssueType, StayValidity, VisaValidity, VisaFee, KeyPoints, BadgeText
    FROM VisaPackage WHERE CountryID = @countryID AND Published = 1 ORDER BY VisaFee;
END
GO

CREATE PROCEDURE spVisa_GetApplicationDetails
    @customerID INT,
    @packageID INT
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @applicationID INT;
    -- An open application is one not paid yet (PaymentStatus 2 is Seccess).
    IF @packageID = 0
        SELECT TOP 1 @applicationID = ApplicationID, @packageID = VisaPackageID FROM VisaApplication
        WHERE CustomerID = @customerID AND PaymentStatus <> 2 ORDER BY ApplicationID DESC;
    ELSE
        SELECT TOP 1 @applicationID = ApplicationID FROM VisaApplication
        WHERE CustomerID = @customerID AND VisaPackageID = @packageID AND PaymentStatus <> 2 ORDER BY ApplicationID DESC;
    SELECT TouristID, ApplicationID, VisaPackageID, FirstName, LastName, DialCode, MobileNumber, EmailId, DateOfBirth, Occupation, Designation, PassportNumber, PassportExpiryDate, DateOfTravel, Photograph, PassportFrontPage, PassportBioPage, IsPrimary, IsChild
    FROM TouristDetails WHERE ApplicationID = @applicationID ORDER BY TouristID;
    SELECT p.VisaPackageID, p.EntryName, p.VisaIssueType AS IssueName, p.StayValidity, p.VisaValidity, c.Name AS CountryName, p.VisaFee, p.ChildVisaFee
    FROM VisaPackage p INNER JOIN Country c ON c.CountryID = p.CountryID WHERE p.VisaPackageID = @packageID;
END
GO

CREATE PROCEDURE spVisa_Application
    @customerID INT,
    @applicationID INT,
    @json NVARCHAR(MAX)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @packageID INT = JSON_VALUE(@json, '$.VisaPackageID');
    DECLARE @touristID INT = JSON_VALUE(@json, '$.TouristID');
    -- Only the customer's own application: another's ID counts as none.
    IF NOT EXISTS(SELECT ApplicationID FROM VisaApplication WHERE ApplicationID = @applicationID AND CustomerID = @customerID)
        SET @applicationID = 0;
    IF @applicationID = 0
    BEGIN
        SELECT TOP 1 @applicationID = ApplicationID FROM VisaApplication
        WHERE CustomerID = @customerID AND VisaPackageID = @packageID AND PaymentStatus <> 2 ORDER BY ApplicationID DESC;
        IF @applicationID = 0
        BEGIN
            INSERT INTO VisaApplication (ApplicationNumber, CustomerID, VisaPackageID, DateOfTravel, PackagePrice, NumberOfAdults, NumberOfChilds, TotalAmount, ApplicationStatus, PaymentStatus, CreatedDate)
            SELECT N'', @customerID, VisaPackageID, JSON_VALUE(@json, '$.DateOfTravel'), VisaFee, 0, 0, 0, 1, 0, GETUTCDATE() FROM VisaPackage WHERE VisaPackageID = @packageID;
            SET @applicationID = SCOPE_IDENTITY();
            UPDATE VisaApplication SET ApplicationNumber = N'NR' + CAST(100000 + @applicationID AS NVARCHAR(20)) WHERE ApplicationID = @applicationID;
        END
    END
    IF @touristID = 0
        INSERT INTO TouristDetails (ApplicationID, VisaPackageID, FirstName, LastName, DialCode, MobileNumber, EmailId, DateOfBirth, Occupation, Designation, PassportNumber, PassportExpiryDate, DateOfTravel, Photograph, PassportFrontPage, PassportBioPage, IsPrimary, IsChild)
        VALUES (@applicationID, @packageID, JSON_VALUE(@json, '$.FirstName'), JSON_VALUE(@json, '$.LastName'), JSON_VALUE(@json, '$.DialCode'), JSON_VALUE(@json, '$.MobileNumber'), JSON_VALUE(@json, '$.EmailId'),
            JSON_VALUE(@json, '$.DateOfBirth'), JSON_VALUE(@json, '$.Occupation'), JSON_VALUE(@json, '$.Designation'), JSON_VALUE(@json, '$.PassportNumber'), JSON_VALUE(@json, '$.PassportExpiryDate'), JSON_VALUE(@json, '$.DateOfTravel'),
            JSON_VALUE(@json, '$.Photograph'), JSON_VALUE(@json, '$.PassportFrontPage'), JSON_VALUE(@json, '$.PassportBioPage'), JSON_VALUE(@json, '$.IsPrimary'), JSON_VALUE(@json, '$.IsChild'));
    ELSE
        UPDATE TouristDetails SET FirstName = JSON_VALUE(@json, '$.FirstName'), LastName = JSON_VALUE(@json, '$.LastName'), DialCode = JSON_VALUE(@json, '$.DialCode'), MobileNumber = JSON_VALUE(@json, '$.MobileNumber'), EmailId = JSON_VALUE(@json, '$.EmailId'),
            DateOfBirth = JSON_VALUE(@json, '$.DateOfBirth'), Occupation = JSON_VALUE(@json, '$.Occupation'), Designation = JSON_VALUE(@json, '$.Designation'), PassportNumber = JSON_VALUE(@json, '$.PassportNumber'), PassportExpiryDate = JSON_VALUE(@json, '$.PassportExpiryDate'), DateOfTravel = JSON_VALUE(@json, '$.DateOfTravel'),
            Photograph = ISNULL(JSON_VALUE(@json, '$.Photograph'), Photograph), PassportFrontPage = ISNULL(JSON_VALUE(@json, '$.PassportFrontPage'), PassportFrontPage), PassportBioPage = ISNULL(JSON_VALUE(@json, '$.PassportBioPage'), PassportBioPage),
            IsPrimary = JSON_VALUE(@json, '$.IsPrimary'), IsChild = JSON_VALUE(@json, '$.IsChild')
        WHERE TouristID = @touristID AND ApplicationID = @applicationID;
    UPDATE VisaApplication SET
        NumberOfAdults = (SELECT COUNT(1) FROM TouristDetails t WHERE t.ApplicationID = VisaApplication.ApplicationID AND t.IsChild = 0),
        NumberOfChilds = (SELECT COUNT(1) FROM TouristDetails t WHERE t.ApplicationID = VisaApplication.ApplicationID AND t.IsChild = 1),
        TotalAmount = ISNULL((SELECT SUM(CASE WHEN t.IsChild = 1 THEN p.ChildVisaFee ELSE p.VisaFee END) FROM TouristDetails t INNER JOIN VisaPackage p ON p.VisaPackageID = VisaApplication.VisaPackageID WHERE t.ApplicationID = VisaApplication.ApplicationID), 0)
    WHERE ApplicationID = @applicationID;
    SELECT TouristID, ApplicationID, VisaPackageID, FirstName, LastName, DialCode, MobileNumber, EmailId, DateOfBirth, Occupation, Designation, PassportNumber, PassportExpiryDate, DateOfTravel, Photograph, PassportFrontPage, PassportBioPage, IsPrimary, IsChild
    FROM TouristDetails WHERE ApplicationID = @applicationID ORDER BY TouristID;
END
GO

CREATE PROCEDURE spVisa_CheckoutDetails
    @applicationID INT
AS
BEGIN
    SET NOCOUNT ON;
    -- Travellers may have been deleted since the last count: count them again.
    UPDATE VisaApplication SET
        NumberOfAdults = (SELECT COUNT(1) FROM TouristDetails t WHERE t.ApplicationID = VisaApplication.ApplicationID AND t.IsChild = 0),
        NumberOfChilds = (SELECT COUNT(1) FROM TouristDetails t WHERE t.ApplicationID = VisaApplication.ApplicationID AND t.IsChild = 1),
        TotalAmount = ISNULL((SELECT SUM(CASE WHEN t.IsChild = 1 THEN p.ChildVisaFee ELSE p.VisaFee END) FROM TouristDetails t INNER JOIN VisaPackage p ON p.VisaPackageID = VisaApplication.VisaPackageID WHERE t.ApplicationID = VisaApplication.ApplicationID), 0)
    WHERE ApplicationID = @applicationID;
    SELECT va.ApplicationID, va.ApplicationNumber, c.FirstName, c.LastName, c.EmailId, va.TotalAmount
    FROM VisaApplication va INNER JOIN Customer c ON c.CustomerID = va.CustomerID WHERE va.ApplicationID = @applicationID;
END
GO

CREATE PROCEDURE spVisa_PaymentResponse
    @applicationID INT,
    @isSuccess BIT,
    @returnResponse NVARCHAR(MAX)
AS
BEGIN
    -- Paid: payment Seccess (2) and application in Process (2); else payment Failed (1).
    IF @isSuccess = 1
        UPDATE VisaApplication SET PaymentStatus = 2, ApplicationStatus = 2, PaymentResponse = @returnResponse WHERE ApplicationID = @applicationID;
    ELSE
        UPDATE VisaApplication SET PaymentStatus = 1, PaymentResponse = @returnResponse WHERE ApplicationID = @applicationID;
END
GO

CREATE PROCEDURE spVisa_ApplicationTrack
    @applicationNumber NVARCHAR(20),
    @emailId NVARCHAR(200)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT va.ApplicationID, va.ApplicationNumber, va.DateOfTravel, va.CustomerID, va.PackagePrice, va.NumberOfAdults, va.NumberOfChilds, va.TotalAmount, va.ApplicationStatus, va.PaymentStatus
    FROM VisaApplication va INNER JOIN Customer c ON c.CustomerID = va.CustomerID
    WHERE va.ApplicationNumber = @applicationNumber AND c.EmailId = @emailId;
END
GO
