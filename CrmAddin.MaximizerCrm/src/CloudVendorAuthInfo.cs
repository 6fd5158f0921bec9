/*
 * Immutable bundle of a region, vendor ID and app key, set once through the constructor.
 */
namespace CrmAddin.MaximizerCrm {
	internal struct CloudVendorAuthInfo {
		internal string Region { get; }
		internal string VendorId { get; }
		internal string AppKey { get; }

		internal CloudVendorAuthInfo(string region, string vendor, string key) {
			Region = region;
			VendorId = vendor;
			AppKey = key;
		}
	}
}
