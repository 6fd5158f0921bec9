using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

#nullable enable
namespace CrmAddin.Vtiger
{
	/// <summary>
	/// Generic API response that follows the pattern used by most Vtiger API operations.
	/// Ref https://docs.vtiger.com/vtiger_crm/webservice_api/user-guide/understanding-vtiger-webservice-api-responses
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class Response<T>
	{
		/// <summary>
		/// Checked together with Error: ProcessResponse treats a response as failed if Success is
		/// false or Error is present.
		/// </summary>
		public bool Success { get; set; }
		public T Result { get; set; } = default!; // a null result is always accompanied by an error
		/// <summary>
		/// ProcessResponse reads Code from this whenever Success is false, so a failed response is
		/// expected to carry it.
		/// </summary>
		public ErrorDetails Error { get; set; } = default!; // this is null if success is true
	}

	/// <summary>
	/// Details of an error that occurred while processing a Vtiger API request
	/// </summary>
	// ReSharper disable once ClassNeverInstantiated.Global, AutoPropertyCanBeMadeGetOnly.Global, UnusedAutoPropertyAccessor.Global
	public class ErrorDetails
	{
		/// <summary>
		/// Compared ordinally against "INVALID_SESSIONID" to detect an expired session, so the
		/// exact casing matters.
		/// </summary>
		public string Code { get; set; } = default!;
		public string Message { get; set; } = default!;
	}

	/// <summary>
	/// Result of operation 'listTypes'
	/// </summary>
	public class ListTypesResult
	{
		// This lists all module names occuring in Information - but in random order, so unusable in the UI
		public string[] Types { get; set; } = default!;

		// Keys in the dictionary exactly correspond to the Types (case sensitive)
		[SuppressMessage("ReSharper", "ReturnTypeCanBeEnumerable.Global", Justification = "Better for debugging")]
		public IReadOnlyDictionary<string, TypeInfo> Information { get; set; } = default!;
	}

	/// <summary>
	/// Information about a Vtiger Element Type
	/// </summary>
	// ReSharper disable once ClassNeverInstantiated.Global
	public class TypeInfo
	{
		public string Label { get; set; } = default!;
		public string Singular { get; set; } = default!;
	}

	/// <summary>
	/// A module that has been configured in the add-in and persisted locally
	/// </summary>
	public class ConfiguredModule
	{
		public string Name { get; set; } = default!;
		public DescribeResult Description { get; set; } = default!;
		public TypeInfo? Labels { get; set; }
		/// <summary>
		/// Passed as modifiedTime to SyncAsync and replaced from SyncResult.LastModifiedTime; zero
		/// means nothing has been synced yet.
		/// </summary>
		public long LastSyncTime { get; set; } // "application" time of last module value synced
		/// <summary>
		/// Initialised empty rather than null so persisted modules without this member can be
		/// enumerated directly.
		/// </summary>
		public string[] DefaultRelatedItems { get; set; } = new string[] { };

		[SuppressMessage("ReSharper", "InconsistentNaming")]
		public override string ToString() => Labels?.Label ?? Name ?? base.ToString();
	}

	/// <summary>
	/// Result of 'describe' operation
	/// </summary>
	// ReSharper disable once ClassNeverInstantiated.Global
	public class DescribeResult
	{
        public string Name { get; set; } = default!;

		/// <summary>
		/// The JSON name keeps the server's spelling; renaming it here would leave Creatable always
		/// false.
		/// </summary>
		[JsonProperty("createable")]
        public bool Creatable { get; set; }
		
		[JsonProperty("retrieveable")] // [sic] that's not a typo but what Vtiger uses
        public bool Retrievable { get; set; }
        
        public string IdPrefix { get; set; } = default!; // should always be set
        public FieldDef[] Fields { get; set; } = default!;
        /// <summary>
        /// Nullable because the server may omit it entirely, unlike Fields.
        /// </summary>
        public FieldDef[]? Inactivefields { get; set; } = default!;
	}

	/// <summary>
	/// Field definition
	/// </summary>
	// ReSharper disable AutoPropertyCanBeMadeGetOnly.Global
	public class FieldDef
	{
		public string Name { get; set; } = default!;
		public string Label { get; set; } = default!;
		public bool Mandatory { get; set; }
		public string? Default { get; set; }
		public FieldType Type { get; set; } = default!;
		public bool Nullable { get; set; } // not necessarily supported by Vtiger, but may be added
		public bool Editable { get; set; } // only applicable to Inactivefields
		public string? Data { get; set; } // only present in Inactivefields of Users module, when editable is false

		// The Descriptor is derived from this object, not a member returned by the API
		internal AddressBookFieldDescriptor Descriptor { get; set; } = default!;
	}

	/// <summary>
	/// Additional information about a FieldDef
	/// </summary>
	/// <seealso cref="CrmAddin.Vtiger.VtigerAdbklCrmAddin.GetAllAddressBookFields"/>
	public class FieldType
	{
		public string Name { get; set; } = default!;
		/// <summary>
		/// Kept as text because values such as "Infinite" or comma-separated numbers would fail
		/// integer parsing.
		/// </summary>
		public string? Length { get; set; } // string due to representing integers, comma-separated integers and 'Infinite' as length for owner
		public LabelValuePair[]? PicklistValues { get; set; }
		public string? DefaultValue { get; set; }
		public string? Picklisttype { get; set; }

		/// <summary>
		/// For name = "reference"
		/// </summary>
		public string[]? RefersTo { get; set; }
    }

	/// <summary>
	/// Generic representation of labelled value items occuring as part of results of various operations
	/// </summary>
	public class LabelValuePair
	{
		public string Label { get; set; } = default!;
		public string Value { get; set; } = default!;
	}

	public class GetChallengeResult
	{
		public string Token { get; set; } = default!;
		public int ServerTime { get; set; }
		public int ExpireTime { get; set; }
	}

	public class LoginResult
	{
		public string SessionName { get; set; } = default!;
		public string UserId { get; set; } = default!;
		public string Version { get; set; } = default!;
		public string VtigerVersion { get; set; } = default!;
	}
	
	public class RetrieveFileResult
	{
		public string Fileid { get; set; } = default!;
		public string Filename { get; set; } = default!;
		public string Filetype { get; set; } = default!;
		public int Filesize { get; set; }
		/// <summary>
		/// Base64 text; decode it before use, and Filesize refers to the decoded bytes.
		/// </summary>
		public string Filecontents { get; set; } = default!; // base64
	}

	/// <summary>
	/// Return model for <c>VtigerApiClient.SyncAsync</c>
	/// </summary>
	public class SyncResult
	{
		public JObject[] Updated { get; set; } = default!;
		public string[] Deleted { get; set; } = default!;
		public bool More { get; set; }
		/// <summary>
		/// Feed this back into the next SyncAsync call while More is true to fetch the remaining
		/// changes.
		/// </summary>
		public long LastModifiedTime { get; set; }
	}
}
