using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin.Dialing;

namespace Addin.Dialing
{
    // The platform's dialing sources (focused field, app windows, screen reading, clipboard); RunForever watches them until cancelled.
    public interface IDialingAddinEngine
    {
        bool SupportsFocusDialing { get; }

        bool SupportsAppDialing { get; }

        bool SupportsScreenReadDialing { get; }

        bool SupportsClipboardDialing { get; }

        Task RunForever(IAddinHost host, Configuration cfg, CancellationToken token);
    }
}
