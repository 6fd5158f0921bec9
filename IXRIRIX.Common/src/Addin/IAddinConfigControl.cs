namespace IXRIRIX.Common.Addin
{
	/// <summary>
	/// Do not derive from this class. Derive for <see cref="AddinConfigControl"/> class instead.
	/// </summary>
	public interface IAddinConfigControl
	{
		void Disable();
		/// <summary>
		/// LoadConfig and SaveConfig round-trip the same string that Load receives.
		/// </summary>
		void LoadConfig(string config);
		string SaveConfig();
		void Destroy();
	}
}
