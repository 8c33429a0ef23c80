-- NorlaRa schema: the tables that the repositories read and write.

CREATE TABLE Country (
    CountryID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Name NVARCHAR(100) NOT NULL,
    TwoLetterIsoCode NVARCHAR(2) NOT NULL,
    ThreeLetterIsoCode NVARCHAR(3) NOT NULL,
    NumericIsoCode INT NOT NULL,
    DialCode NVARCHAR(10) NOT NULL,
    NumericDialCode INT NOT NULL,
    PhoneNumberLength INT NOT NULL,
    DisplayOrder INT NOT NULL DEFAULT 0,
    Published BIT NOT NULL DEFAULT 1,
    IncludeInDestination BIT NOT NULL DEFAULT 0,
    DestinationSlug NVARCHAR(100) NULL,
    CountrySlug NVARCHAR(100) NOT NULL,
    PreSelectedDestination BIT NOT NULL DEFAULT 0,
    ExcludeCountry BIT NOT NULL DEFAULT 0
);
GO

CREATE TABLE Customer (
    CustomerID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OAuthUid NVARCHAR(200) NULL,
    OAuthType INT NOT NULL,
    FirstName NVARCHAR(100) NULL,
    LastName NVARCHAR(100) NULL,
    EmailId NVARCHAR(200) NULL,
    Password NVARCHAR(100) NULL,
    DialCode INT NULL,
    MobileNumber NVARCHAR(20) NULL,
    Gender INT NULL,
    Status INT NOT NULL,
    IsVerifiedAccount BIT NOT NULL DEFAULT 0,
    VerificationCode NVARCHAR(10) NULL,
    VerificationType INT NULL,
    IPAddress NVARCHAR(50) NULL,
    CreatedDate DATETIME NOT NULL
);
GO

CREATE TABLE ContactUs (
    ContactUsID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ContactName NVARCHAR(100) NOT NULL,
    ContactEmail NVARCHAR(200) NOT NULL,
    DialCode INT NULL,
    MobileNumber NVARCHAR(20) NULL,
    Message NVARCHAR(MAX) NOT NULL,
    CreatedDate DATETIME NOT NULL
);
GO

CREATE TABLE Newsletter (
    NewsletterID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    EmailID NVARCHAR(200) NOT NULL,
    CreatedDate DATETIME NOT NULL
);
GO

CREATE TABLE VisaPackage (
    VisaPackageID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CountryID INT NOT NULL,
    PackageName NVARCHAR(200) NOT NULL,
    EntryName NVARCHAR(100) NULL,
    ExtraText NVARCHAR(200) NULL,
    ProcessingTime NVARCHAR(100) NULL,
    VisaTypeID INT NOT NULL,
    VisaType NVARCHAR(100) NULL,
    VisaIssueType NVARCHAR(100) NULL,
    StayValidity NVARCHAR(100) NULL,
    VisaValidity NVARCHAR(100) NULL,
    VisaFee DECIMAL(18,2) NOT NULL,
    ChildVisaFee DECIMAL(18,2) NOT NULL,
    KeyPoints NVARCHAR(MAX) NULL,
    BadgeText NVARCHAR(50) NULL,
    Published BIT NOT NULL DEFAULT 1
);
GO

CREATE TABLE VisaApplication (
    ApplicationID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ApplicationNumber NVARCHAR(20) NOT NULL,
    CustomerID INT NOT NULL,
    VisaPackageID INT NOT NULL,
    DateOfTravel NVARCHAR(20) NULL,
    PackagePrice DECIMAL(18,2) NOT NULL,
    NumberOfAdults INT NOT NULL,
    NumberOfChilds INT NOT NULL,
    TotalAmount DECIMAL(18,2) NOT NULL,
    ApplicationStatus INT NULL,
    PaymentStatus INT NULL,
    PaymentResponse NVARCHAR(MAX) NULL,
    CreatedDate DATETIME NOT NULL
);
GO

CREATE TABLE TouristDetails (
    TouristID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ApplicationID INT NOT NULL,
    VisaPackageID INT NOT NULL,
    FirstName NVARCHAR(100) NULL,
    LastName NVARCHAR(100) NULL,
    DialCode INT NULL,
    MobileNumber NVARCHAR(20) NULL,
    EmailId NVARCHAR(200) NULL,
    DateOfBirth NVARCHAR(20) NULL,
    Occupation NVARCHAR(100) NULL,
    Designation NVARCHAR(100) NULL,
    PassportNumber NVARCHAR(50) NULL,
    PassportExpiryDate NVARCHAR(20) NULL,
    DateOfTravel NVARCHAR(20) NULL,
    Photograph NVARCHAR(260) NULL,
    PassportFrontPage NVARCHAR(260) NULL,
    PassportBioPage NVARCHAR(260) NULL,
    IsPrimary BIT NOT NULL DEFAULT 0,
    IsChild BIT NOT NULL DEFAULT 0
);
GO
