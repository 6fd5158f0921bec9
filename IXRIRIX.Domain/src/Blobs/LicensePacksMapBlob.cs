/*
 * Serializable map of license packs keyed by string, compared ordinal and case-insensitive; each
 * pack lists features, CRM add-ins and an optional add-in cap.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIX.Domain.Blobs
{
    [Serializable]
    public class LicensePacksMapBlob
    {
        public Dictionary<string, LicensePackBlob> LicensePacks { get; set; } = new Dictionary<string, LicensePackBlob>(StringComparer.OrdinalIgnoreCase);

        [Serializable]
        public class LicensePackBlob
        {
            public string[] Features { get; set; }
            public string[] CrmAddins { get; set; }
            public int? MaxCrmAddins { get; set; }
        }
    }
}
