using System.Net.Http;
using System.Threading;

using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

using Newtonsoft.Json.Linq;

namespace CrmAddin.RecruitNowCockpit.Api
{
    /// <inheritdoc />
    /// <summary>
    ///     A "related data" record consisting of RecruitNow Cockpit's contact moments (the Cockpit equivalent of Message Thread).
    /// </summary>
    internal class ContactMomentRecord : AddinRecord
    {
        /// <summary>
        /// The contact moment id becomes the record id directly.
        /// </summary>
        internal ContactMomentRecord(RecruitNowCockpitAddin addin, string contactMomentId)
            : base(addin, contactMomentId)
        {
        }
    }
}
