/*
 * Registers the Teams Graph add-in, taking all behaviour from BaseGraphAddin and supplying only
 * its settings panel.
 */
using System.Diagnostics.CodeAnalysis;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Addin.Graph;
using IXRIRIX.Common.Storage;

namespace Addin.Graph.X
{
    [SuppressMessage("ReSharper", "UnusedType.Global")]
    [IXRIRIX.Common.Addin.AddinDescription("GraphAddin", Description = "Addin for Teams (Graph)")]
    public class XGraphAddin : BaseGraphAddin
    {
        public XGraphAddin(IAddinHost addinHost, IKeyValueStorageFactory keyValueStorageFactory) : base(addinHost, keyValueStorageFactory) { }

        /// <summary>
        /// A new panel is built on every call, so branding flags are read again each time.
        /// </summary>
        public override IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl();
        }
    }
}
