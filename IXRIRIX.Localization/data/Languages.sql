-- Languages.db, the phrase tables that SqliteTranslatorProvider reads: one column per language, keyed by the English text.
-- Plainest working form: no rows, so every phrase shows in English. Build: python3 build.py
CREATE TABLE Languages (TableName TEXT, CountryCode TEXT, EnglishName TEXT, NativeName TEXT, RTL INTEGER);
CREATE TABLE Dictionary (en TEXT, nl TEXT, uk TEXT, us TEXT, fr TEXT, de TEXT, it TEXT, pt TEXT, ru TEXT, es TEXT, sl TEXT, sk TEXT, xd TEXT, xr TEXT, xh TEXT, v3 TEXT, v4 TEXT, pl TEXT, sr TEXT, hr TEXT, cz TEXT, ro TEXT);
CREATE TABLE Location (en TEXT, ar TEXT, br TEXT, bg TEXT, cn TEXT, zs TEXT, zt TEXT, hr TEXT, cs TEXT, da TEXT, nl TEXT, uk TEXT, us TEXT, fi TEXT, fr TEXT, de TEXT, el TEXT, he TEXT, hu TEXT, it TEXT, ja TEXT, ko TEXT, lt TEXT, no TEXT, pl TEXT, pt TEXT, ro TEXT, ru TEXT, si TEXT, sk TEXT, sr TEXT, es TEXT, sv TEXT, tr TEXT, ur TEXT, cy TEXT, xd TEXT, xr TEXT, xh TEXT);
