-- Areas.db, the dialling-area database that SqliteAreaProvider reads (plainest working form: a few countries).
-- Area.Code and Special.Code hold the country code followed by the area code. Build: python3 build.py
CREATE TABLE Country (ID INTEGER PRIMARY KEY, Code TEXT, Name TEXT, Duplicate INTEGER DEFAULT 0, LocalName TEXT,
    TimeZoneId INTEGER DEFAULT 0, TimeZoneId2 INTEGER DEFAULT 0, InternationalAccess TEXT, StdAccess TEXT, Format TEXT,
    RemainderMin INTEGER, RemainderMax INTEGER, CountryCode TEXT, LanguageCode TEXT);
CREATE TABLE Area (ID INTEGER PRIMARY KEY, CountryId INTEGER, Code TEXT, Name TEXT, Digits INTEGER, DialingRule TEXT,
    OverlayCode TEXT, Mobile INTEGER DEFAULT 0, NonGeographic INTEGER DEFAULT 0, Latitude REAL DEFAULT 0,
    Longitude REAL DEFAULT 0, LocalName TEXT);
CREATE TABLE Special (ID INTEGER PRIMARY KEY, CountryId INTEGER, Code TEXT, Name TEXT, LocalName TEXT, Format TEXT);
INSERT INTO Country (ID, Code, Name, LocalName, InternationalAccess, StdAccess, Format, RemainderMin, RemainderMax, CountryCode, LanguageCode) VALUES
    (44, '44', 'United Kingdom', 'United Kingdom', '00', '0', '', 7, 10, 'GB', 'en'),
    (1, '1', 'United States', 'United States', '011', '1', '', 7, 10, 'US', 'en'),
    (49, '49', 'Germany', 'Deutschland', '00', '0', '', 5, 11, 'DE', 'de'),
    (31, '31', 'Netherlands', 'Nederland', '00', '0', '', 7, 9, 'NL', 'nl'),
    (46, '46', 'Sweden', 'Sverige', '00', '0', '', 7, 9, 'SE', 'sv');
INSERT INTO Area (ID, CountryId, Code, Name, Digits, DialingRule, OverlayCode, Mobile, NonGeographic, Latitude, Longitude, LocalName) VALUES
    (4420, 44, '4420', 'London', 8, '', '', 0, 0, 51.5, -0.12, 'London'),
    (44161, 44, '44161', 'Manchester', 7, '', '', 0, 0, 53.48, -2.24, 'Manchester'),
    (44117, 44, '44117', 'Bristol', 7, '', '', 0, 0, 51.45, -2.59, 'Bristol'),
    (1212, 1, '1212', 'New York', 7, '', '', 0, 0, 40.71, -74.0, 'New York'),
    (4930, 49, '4930', 'Berlin', 8, '', '', 0, 0, 52.52, 13.4, 'Berlin'),
    (3120, 31, '3120', 'Amsterdam', 7, '', '', 0, 0, 52.37, 4.9, 'Amsterdam');
-- UK mobiles: the area code is 7 and three more digits ("07911 123456").
INSERT INTO Area (ID, CountryId, Code, Name, Digits, DialingRule, OverlayCode, Mobile, NonGeographic, LocalName)
    WITH RECURSIVE m(c) AS (SELECT 447000 UNION ALL SELECT c + 1 FROM m WHERE c < 447999)
    SELECT c, 44, c, 'Mobile', 6, '', '', 1, 1, 'Mobile' FROM m;
-- Each country's numbers whose area is not listed above.
INSERT INTO Area (ID, CountryId, Code, Name, Digits, DialingRule, OverlayCode, NonGeographic, LocalName)
    SELECT ID, ID, Code, Name, 0, '', '', 1, LocalName FROM Country;
INSERT INTO Special (ID, CountryId, Code, Name, LocalName, Format) VALUES (-44999, 44, '999', 'Emergency', 'Emergency', '');
