-- NorlaRa seed rows: countries (some of them destinations) and visa packages.

INSERT INTO Country (Name, TwoLetterIsoCode, ThreeLetterIsoCode, NumericIsoCode, DialCode, NumericDialCode, PhoneNumberLength, DisplayOrder, Published, IncludeInDestination, DestinationSlug, CountrySlug, PreSelectedDestination, ExcludeCountry) VALUES
    (N'United Arab Emirates', N'AE', N'ARE', 784, N'+971', 971, 9, 1, 1, 1, N'uae-visa', N'united-arab-emirates', 1, 0),
    (N'Singapore', N'SG', N'SGP', 702, N'+65', 65, 8, 2, 1, 1, N'singapore-visa', N'singapore', 0, 0),
    (N'Turkey', N'TR', N'TUR', 792, N'+90', 90, 10, 3, 1, 1, N'turkey-visa', N'turkey', 0, 0),
    (N'India', N'IN', N'IND', 356, N'+91', 91, 10, 4, 1, 0, NULL, N'india', 0, 0),
    (N'United Kingdom', N'GB', N'GBR', 826, N'+44', 44, 10, 5, 1, 0, NULL, N'united-kingdom', 0, 0),
    (N'Philippines', N'PH', N'PHL', 608, N'+63', 63, 10, 6, 1, 0, NULL, N'philippines', 0, 0);
GO

INSERT INTO VisaPackage (CountryID, PackageName, EntryName, ExtraText, ProcessingTime, VisaTypeID, VisaType, VisaIssueType, StayValidity, VisaValidity, VisaFee, ChildVisaFee, KeyPoints, BadgeText, Published) VALUES
    (1, N'30 Days Tourist Visa', N'Single Entry', N'Most popular', N'3 to 4 working days', 1, N'Tourist', N'E-Visa', N'30 days', N'58 days', 350.00, 250.00, N'Stay up to 30 days. Valid for 58 days from issue.', N'Best seller', 1),
    (1, N'60 Days Tourist Visa', N'Single Entry', NULL, N'3 to 4 working days', 1, N'Tourist', N'E-Visa', N'60 days', N'58 days', 650.00, 450.00, N'Stay up to 60 days.', NULL, 1),
    (1, N'30 Days Multiple Entry Visa', N'Multiple Entry', NULL, N'4 to 5 working days', 1, N'Tourist', N'E-Visa', N'30 days', N'58 days', 950.00, 700.00, N'Leave and re-enter as often as you like.', N'Flexible', 1),
    (2, N'30 Days Tourist Visa', N'Single Entry', NULL, N'3 working days', 1, N'Tourist', N'E-Visa', N'30 days', N'35 days', 200.00, 150.00, N'Stay up to 30 days.', NULL, 1),
    (2, N'Multiple Entry Tourist Visa', N'Multiple Entry', NULL, N'5 working days', 1, N'Tourist', N'E-Visa', N'30 days', N'2 years', 420.00, 300.00, N'Visit as often as you like within two years.', N'Frequent traveller', 1),
    (3, N'90 Days E-Visa', N'Single Entry', NULL, N'1 working day', 1, N'Tourist', N'E-Visa', N'90 days', N'180 days', 300.00, 300.00, N'Stay up to 90 days within 180 days.', NULL, 1);
GO
