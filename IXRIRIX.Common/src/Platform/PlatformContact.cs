using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Common.Platform
{
    public class PlatformContact
    {
        public string Id { get; set; }

        public RawImage Image { get; set; }

        public string DisplayName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Department { get; set; }

        public string Location { get; set; }

        public string JobTitle { get; set; }

        public LabeledObject<string>[] Emails { get; set; }

        public LabeledObject<string>[] ImAddresses { get; set; }

        public LabeledObject<string>[] Numbers { get; set; }

        // Tag that marks a contact written by this client.
        public string IntegratorExtra { get; set; }
    }
}
