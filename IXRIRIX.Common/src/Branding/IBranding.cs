namespace IXRIRIX.Common.Branding
{
	public interface IBranding
	{
		string Checksum { get; }
		void Load();
		bool TryGet(string name, out object value);
		/// <summary>
		/// Call Has first: TryGet alone cannot separate a branded null from an absent key.
		/// </summary>
		bool Has(string name); // Returns true even if branded value is explicitly null, use it before calling TryGet to disambiguate from "no config"
	}

	public interface IBrandingValueConverter
	{
		/// <summary>
		/// Converts a branding resource into the given property type.
		/// </summary>
		object ConvertValue(IBranding branding, string resName, System.Type propertyType);
	}
}
