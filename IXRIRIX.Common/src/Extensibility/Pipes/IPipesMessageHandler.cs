/*
 * Declares a handler that is fed byte buffers with an int count, raises Event, and can be reset.
 */
using System;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensibility.Pipes {
    public interface IPipesMessageHandler {

        Task ProcessBytes(byte[] received, int read);
        event EventHandler<PipesEventEventArgs> Event;
        void Reset();
    }
}
