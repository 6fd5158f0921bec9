/*
 * Holds switches for four dialing modes plus a list of per-application match rules, and converts
 * the whole object to and from a JSON string through Newtonsoft's JsonConvert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace IXRIRIX.Common.Addin
{
	[Serializable]
	public class DialingAddinConfiguration
	{		
		public enum InfoType
		{
			[Description("Windows")] StandardWindowsApp = 0,
			Unknown = 1,
		}

		public bool ClipboardDialing { get; set; }
		public bool FocusDialing { get; set; }		
		public bool AppDialing { get; set; }
		public bool OcrDialing { get; set; }

		/// <summary>
		/// Starts as an empty list, so a new instance, or JSON that omits this property, gives an
		/// empty list rather than null.
		/// </summary>
		public List<AppDialingInfo> AppDialingInfos { get; set; } = new List<AppDialingInfo>();

		public static DialingAddinConfiguration Load(string str)
		{
			return JsonConvert.DeserializeObject<DialingAddinConfiguration>(str);
		}

		public string Save() => JsonConvert.SerializeObject(this);

		public class AppDialingInfo
		{
			public InfoType InfoType { get; set; }
			public bool Exclude { get; set; }
			public string ClassName { get; set; }
			public string ProcessName { get; set; }
			public string FormName { get; set; }
		}

	}	
}
