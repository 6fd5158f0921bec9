using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// Base of CRM add-ins. Subclass constructors keep the parameter name "id" (the factory passes
    /// it by name) and do no I/O; Load reads the settings, logs in and fills RecordTypes.
    /// </summary>
    public abstract class CrmAddinBase : ICrmAddin
    {
        protected CrmAddinBase(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public abstract string Description { get; }

        public IEnumerable<AddressBookRecordType> RecordTypes { get; protected set; } = new AddressBookRecordType[0];

        public virtual AddressBookRecordType FindAddressBookRecordTypeById(string id) =>
            RecordTypes?.FirstOrDefault(t => string.Equals(t.Id, id, System.StringComparison.Ordinal));

        /// <summary>
        /// Null means the add-in has no settings page.
        /// </summary>
        public virtual ICrmConfiguration CreateConfiguration() => null;

        public abstract Task Load(IKeyValueStorage storage);

        public abstract Task Unload();

        /// <summary>
        /// Wraps the handler so this add-in's HTTP traffic goes to the data log under its name.
        /// </summary>
        public HttpMessageHandler CreateLoggingHttpHandler(HttpMessageHandler inner)
        {
            var tag = Description ?? Id;
            return new HttpClientLoggingHandler2(inner,
                rq => DataLogger.Log(tag, DataDirection.Sent, rq),
                rp => DataLogger.Log(tag, DataDirection.Received, rp));
        }

        public override string ToString() => $"{Description}#{Id}";
    }
}
