/*
 * Reads DescriptionAttribute text from enum members by reflection and falls back to the member
 * name when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace CrmAddin.Dynamics365Crm
{
	public static class EnumExtensions
	{
		public static string GetDescription(this Enum e)
		{
			var type = e?.GetType() ?? throw new ArgumentNullException(nameof(e));
			var name = Enum.GetName(type, e)!;
			// Takes the first DescriptionAttribute's text, or the member name when the member has
			// none.
			return (type?.GetField(name)?.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[])
				?.Select(a => a.Description)?.FirstOrDefault() ?? name;
		}

		public static IEnumerable<string> GetDescriptions(this Enum e)
		{
			var type = e?.GetType() ?? throw new ArgumentNullException(nameof(e));

			// An enum's public static fields are its members, so this yields one string per member
			// whatever value e holds.
			return type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Select(f =>
				(f.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[])?.Select(a => a.Description)?.FirstOrDefault() ?? f.Name
			);
		}
	}
}
