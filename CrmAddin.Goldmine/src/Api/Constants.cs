using System.Linq;

namespace CrmAddin.Goldmine.Api
{
	/// <summary>
	/// Shared constants for the GoldMine command XML: the end-of-file marker, the contact query,
	/// response XPaths, field name lists and history record types.
	/// </summary>
	internal static class Constants
	{
		/// <summary>
		/// Indicates that a piece of data is the last in a channel, e.g. the end of a query result set
		/// </summary>
		internal const char EndOfFile = '3';

		/// <summary>
		/// SQL statement to select one contact from the GoldMine database
		/// </summary>
		/// <remarks>
		/// RECID is a special field that identifies a specific record with all record types in the database, including contacts.
		///
		/// ACCOUNTNO is a generated "Contact Code" that's unique for each contact record in the system. It doesn't seems to be a
		/// primary key, however, and I don't know if it's preserved if you do a major database re-index.
		/// </remarks>
		internal const string SelectContact1 = @"SELECT
	CONTACT1.ACCOUNTNO       ,
	CONTACT1.RECID           ,
	CONTACT1.CONTACT         ,
	CONTACT1.COMPANY         ,
	CONTACT1.DEPARTMENT      ,
	CONTACT1.TITLE           ,
	CONTACT1.FAX             ,
	CONTACT1.PHONE1          ,
	CONTACT1.PHONE2          ,
	CONTACT1.PHONE3          ,
	CONTACT1.ADDRESS1        ,
	CONTACT1.ADDRESS2        ,
	CONTACT1.ADDRESS3        ,
	CONTACT1.CITY            ,
	CONTACT1.STATE           ,
	CONTACT1.ZIP             ,
	CONTACT1.COUNTRY         ,
	PRIMARYEMAIL.EMAILADDRESS,
	PRIMARYWEB.WEBSITEADDRESS
FROM
	CONTACT1
	LEFT JOIN
		(
			SELECT
				ACCOUNTNO,
					CONCAT(CONTSUPREF, CONTSUPP.ADDRESS1) AS EMAILADDRESS
			FROM
				CONTSUPP
			WHERE
				CONTSUPP.CONTACT                 ='E-Mail Address'
				AND SUBSTRING(CONTSUPP.ZIP, 2, 1)='1'
		)
		AS PRIMARYEMAIL
		ON
			PRIMARYEMAIL.ACCOUNTNO = CONTACT1.ACCOUNTNO
	LEFT JOIN
		(
			SELECT
				ACCOUNTNO,
				IIF(CONTSUPP.STATUS='00', CONTSUPREF, CONTSUPP.NOTES) AS WEBSITEADDRESS
			FROM
				CONTSUPP
			WHERE
				CONTSUPP.CONTACT  ='Web Site'
				AND CONTSUPP.PHONE='mProfRef'
		)
		AS PRIMARYWEB
		ON
			PRIMARYWEB.ACCOUNTNO = CONTACT1.ACCOUNTNO ";

		/// <summary>
		/// The XPath to the count data element of a response
		/// </summary>
		internal const string CountDataXPath = "data[@name = 'Return']/data[@name = 'CountData']";

		/// <summary>
		/// The XPath to the rows of a response
		/// </summary>
		internal const string RowsXPath = "data[@name='Return']/data[@name='Rows']/data";

		/// <summary>
		/// These fields contain the raw phone number information. Upper-cased presumably for a good reason.
		/// </summary>
		internal static readonly string[] Contact1PhoneFields =
		{
			"CONTACT1.PHONE1", "CONTACT1.PHONE2", "CONTACT1.PHONE3", "CONTACT1.FAX"
		};

		/// <summary>
		/// These fields contain the raw address information. Upper-cased presumably for a good reason.
		/// </summary>
		internal static readonly string[] Contact1AddressFields =
		{
			"CONTACT1.ADDRESS1", "CONTACT1.ADDRESS2", "CONTACT1.ADDRESS3", "CONTACT1.CITY", "CONTACT1.STATE",
			"CONTACT1.ZIP", "CONTACT1.COUNTRY"
		};

		/// <summary>
		/// Values passed as the recType argument of GoldmineClient.InsertHistory and sent unchanged
		/// as the "RecType" parameter of the InsHist command.
		/// </summary>
		internal static class HistoryRecordTypes
		{
			/// <summary>
			/// A call with no direction, for when it is not known whether the call was incoming or
			/// outgoing.
			/// </summary>
			internal const string UndirectedCall = "C";
			/// <summary>
			/// Keep these codes exactly as they are: GoldMine gets them as strings, so a changed
			/// value is not caught at compile time.
			/// </summary>
			internal const string IncomingCall  = "CI";
			internal const string OutgoingCall  = "CO";
		}
	}
}
