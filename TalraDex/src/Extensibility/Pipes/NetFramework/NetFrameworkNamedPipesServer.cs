using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensibility.Pipes;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Extensibility.Pipes.NetFramework
{
    // Serves each handler on the named pipe it is added under: the client's bytes go to ProcessBytes, the handler's events back to the client.
    public class NetFrameworkNamedPipesServer : INamedPipesExtensibility
    {
        private readonly ConcurrentDictionary<string, CancellationTokenSource> _servers = new ConcurrentDictionary<string, CancellationTokenSource>();

        public async Task Run(CancellationToken token)
        {
            try
            {
                await Task.Delay(Timeout.Infinite, token);
            }
            finally
            {
                foreach (var name in _servers.Keys.ToArray())
                    await RemoveHandler(name);
            }
        }

        public async Task AddHandler(string name, IPipesMessageHandler handler)
        {
            await RemoveHandler(name);
            var cts = new CancellationTokenSource();
            _servers[name] = cts;
            _ = Task.Run(() => Serve(name, handler, cts.Token));
        }

        public Task RemoveHandler(string name)
        {
            if (_servers.TryRemove(name, out var cts))
            {
                cts.Cancel();
                cts.Dispose();
            }

            return Task.CompletedTask;
        }

        private static async Task Serve(string name, IPipesMessageHandler handler, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    using (var pipe = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        await pipe.WaitForConnectionAsync(token);
                        EventHandler<PipesEventEventArgs> send = (s, e) =>
                        {
                            try
                            {
                                lock (pipe)
                                    pipe.Write(e.Data, 0, e.Data.Length);
                            }
                            catch (Exception ex)
                            {
                                Logger.Warning($"Pipe {name}: send failed: {ex.Message}");
                            }
                        };

                        handler.Reset();
                        handler.Event += send;
                        try
                        {
                            var buffer = new byte[4096];
                            int read;
                            while ((read = await pipe.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                                await handler.ProcessBytes(buffer, read);
                        }
                        finally
                        {
                            handler.Event -= send;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    await Task.Delay(1000).ConfigureAwait(false);
                }
            }
        }
    }
}
