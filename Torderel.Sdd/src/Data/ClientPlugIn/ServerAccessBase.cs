namespace Torderel.Sdd.Data.ClientPlugIn
{
    using System;
    using System.Diagnostics;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Text;
    using System.Threading;
    using Torderel.Sdd.Data.ClientInterfaces;
    using Torderel.Sdd.Data.TransferObjects;
    using Request = Torderel.Sdd.Data.TransferObjects.Request;
    using Response = Torderel.Sdd.Data.TransferObjects.Response;

    /// <summary>
    /// gives access to the sdd server
    /// </summary>
    public abstract class ServerAccessBase
    {
        /// <summary>
        /// The communication proxy to use for exchanging data with the server.
        /// </summary>
        private ITransferService transferService;

        /// <summary>
        /// the handler to handle every kind of exceptions coming from the remote server
        /// </summary>
        private readonly IClientExceptionFactory exceptionFactory;

        /// <summary>
        /// time to wait between tries plus a random addition
        /// </summary>
        public TimeSpan TimeBetweenTries
        {
            // Each read draws a new random 0–499 ms. With the 1 s base this gives 1.000 to 1.499
            // s, so retries from several clients are spread out.
            get
            {
                int msecs = this.random.Next(500);
                TimeSpan randomTime = new TimeSpan(0, 0, 0, 0, msecs);
                return this.timeBetweenTries + randomTime;       
            }
        }

        /// <summary>
        /// random generator to spread the time between tries
        /// </summary>
        private Random random;

        /// <summary>
        /// maximum time to keep retrying
        /// </summary>
        private TimeSpan timeOut = new TimeSpan(0, 1, 0);
        
        /// <summary>
        /// wait some time between tries
        /// </summary>
        private TimeSpan timeBetweenTries = new TimeSpan(0,0,0,1,0);

        #region cTor
        /// <summary>
        /// default ctor
        /// </summary>
        /// <param name="transferService">
        /// transferService
        /// </param>
        /// <param name="exceptionFactory">
        /// the handler to handle every kind of exceptions coming from the remote server
        /// </param>
        protected internal ServerAccessBase(ITransferService transferService, IClientExceptionFactory exceptionFactory)
        {
            Guard.ArgumentNotNull(transferService, "transferService");
            this.transferService = transferService;

            Guard.ArgumentNotNull(exceptionFactory, "exceptionFactory");
            this.exceptionFactory = exceptionFactory;

            // seed random with current process id plus fraction of seconds
            this.random = new Random((Process.GetCurrentProcess().Id + DateTime.Now.Millisecond));
        }
        #endregion

        #region expected properties
        /// <summary>
        /// the exception handler to handle every kind of exceptions coming from the remote server
        /// </summary>
        protected IClientExceptionFactory ExceptionHandler
        {
            get
            {
                return this.exceptionFactory;
            }
        }
        #endregion

        #region helper methods

        /// <summary>
        /// Execute a Server.
        /// </summary>
        /// <param name="request">
        /// request to execute
        /// </param>
        /// <returns>
        /// the deserialized response
        /// </returns>
        private Response ExecuteServerRequest(Request request)
        {
            // The outer loop retries when the server reports shutdown; ExecuteRemoteCall retries
            // on transport failures. Each measures its own one-minute limit, so the total wait can
            // exceed one minute.
            bool connectSucceeded = false;
            bool retryTimedOut = false;
            DateTime beginOfRetryPeriod = DateTime.Now;
            Response response = null;

            while (!connectSucceeded && !retryTimedOut)
            {
                Stopwatch swWatch = Stopwatch.StartNew();

                // The request is serialized again on every attempt.
                byte[] binaryRequest = request.ToBinary();
                swWatch.Stop();
                Tracer.Information("Torderel.Sdd.Benchmark", "ExecuteServerRequest request.ToBinary ms={0} req.len={1}", BenchmarkUtility.TimeString(swWatch), binaryRequest.Length);

                swWatch.Reset();
                swWatch.Start();

                // With ExceptionHandler as the factory, a transport timeout inside this call
                // throws and ends the whole request.
                byte[] binaryResponse = ExecuteRemoteCall(binaryRequest);
                swWatch.Stop();
                Tracer.Information("Torderel.Sdd.Benchmark", "ExecuteServerRequest remote ms={0} resp.len={1}", BenchmarkUtility.TimeString(swWatch), binaryResponse.Length);

                swWatch.Reset();

                try
                {
                    swWatch.Reset();
                    swWatch.Start();
                    response = Response.FromByteArray(binaryResponse);
                    swWatch.Stop();
                    Tracer.Information("Torderel.Sdd.Benchmark", "ExecuteRemoteCall Response.FromByteArray ms={0} ", BenchmarkUtility.TimeString(swWatch));
                }
                catch (OutOfMemoryException)
                {
                    // OutOfMemoryException is rethrown. Every other deserialization failure goes
                    // to the handler and is then thrown wrapped in an InvalidOperationException.
                    throw;
                }
                catch (Exception ex)
                {
                    this.HandleResponseDeserializationException(ex);
                    throw new InvalidOperationException("The server response could not be deserialized.", ex);
                }

                // A response carrying the server engine identifier means the session is being shut
                // down. The request is retried after a pause and a server restart.
                if (response.AsIResponse.Identifier == "Torderel.Sdd.ServerEngine")
                {
                    // server shutdown session
                    Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "server shutdown requested");
                }
                else
                {
                    // do not try again
                    connectSucceeded = true;
                }

                if (!connectSucceeded)
                {
                    // The randomized pause is taken before measuring, so the elapsed time includes
                    // pauses and calls. With zero-length calls the limit allows about 40 to 60
                    // rounds.
                    Thread.Sleep(this.TimeBetweenTries);
                    DateTime now = DateTime.Now;
                    // Uses wall-clock time, so a clock change alters the measured retry period.
                    TimeSpan elapsedRetryTime = new TimeSpan(now.Ticks - beginOfRetryPeriod.Ticks);

                    // Strictly greater: retrying continues while the elapsed time is exactly at
                    // the limit.
                    retryTimedOut = elapsedRetryTime > this.timeOut;

                    if (retryTimedOut)
                    {
                        // There is no causing exception for a shutdown timeout, so null is passed
                        // as the inner exception.
                        this.ExceptionHandler.HandleRemotingTimeout(this.timeOut, elapsedRetryTime, null);
                    }
                    else
                    {
                        // The server is restarted only when another attempt will follow.
                        transferService.RestartServer();
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Handles deserialization exceptions
        /// </summary>
        /// <param name="deserializationException">deserialization exception</param>
        private void HandleResponseDeserializationException(Exception deserializationException)
        {
            // The server is not restarted here: if a transmission always returns data that cannot be deserialized,
            // this would end in an endless loop the client has no possibility to break.
            // We only catch the exception because we want to prevent the framework IsAlive resolver mechanism to become active.
        }

        /// <summary>
        /// Executes a remote call.
        /// <para>
        /// If a remoting exception is catched and the duration of this call is greater than timeout exception a TimeoutException will be thrown instead of the remoting exception.
        /// </para>
        /// </summary>
        /// <param name="binaryRequestXml">
        /// binary ITEM 3 Request Xml to transfer
        /// </param>
        /// <returns>
        /// binary ITEM 3 Response Xml
        /// </returns>
        private byte[] ExecuteRemoteCall(byte[] binaryRequestXml)
        {
            byte[] binaryResponseXml = null;
            bool connectSucceeded = false;
            bool retryTimedOut = false;
            DateTime beginOfRetryPeriod = DateTime.Now;

            // One IPC client channel scope covers all attempts and restarts. It is disposed after
            // the last attempt or when an exception leaves the loop.
            using (new IpcClientChannelScope())
            {
                while (!connectSucceeded && !retryTimedOut)
                {
                    try
                    {
                        binaryResponseXml = transferService.RequestHandlerTransfer.Execute(binaryRequestXml);
                        connectSucceeded = true;
                    }
                    catch (OutOfMemoryException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "ServerAccessBase.ExecuteRemoteCall {0} ms Exception=", ClientPlugInStartup.Time);
                        Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", ex);

                        // preferThrow is false, so the exception is only traced and the loop can
                        // retry.
                        this.ExceptionHandler.HandleRemotingException(ex, false);
                        // Uses the base pause without the random addition, unlike
                        // ExecuteServerRequest.
                        Thread.Sleep(this.timeBetweenTries);
                        DateTime now = DateTime.Now;
                        TimeSpan elapsedRetryTime = new TimeSpan(now.Ticks - beginOfRetryPeriod.Ticks);

                        retryTimedOut = elapsedRetryTime > this.timeOut;

                        if (retryTimedOut)
                        {
                            // The last transport exception becomes the inner exception of the
                            // timeout.
                            this.ExceptionHandler.HandleRemotingTimeout(this.timeOut, elapsedRetryTime, ex);
                        }
                        else
                        {
                            Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "ServerAccessBase.ExecuteRemoteCall before RestartServer {0} ms", ClientPlugInStartup.Time);
                            transferService.RestartServer();
                            Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "ServerAccessBase.ExecuteRemoteCall after RestartServer {0} ms", ClientPlugInStartup.Time);
                        }
                    }
                }
            }

            return binaryResponseXml;
        }
        #endregion

        #region internal static methods
        /// <summary>
        /// Converts and byte array to a string.
        /// </summary>
        /// <param name="data">
        /// byte array to convert
        /// </param>
        /// <returns>
        /// the string as it were encoded in
        /// </returns>
        internal static string Convert(byte[] data)
        {
            return Converter.Convert(data);
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Executes a request without checking if the connection is still valid.
        /// </summary>
        /// <param name="request">
        /// Request
        /// </param>
        /// <param name="throwOnServerError">
        /// If set to true then a exception is thrown on server error of the request's messages
        /// </param>
        protected ClientInterfaces.Response DoExecute(ClientInterfaces.Request request, bool throwOnServerError)
        {
            // Requests built by RequestHelper are already TransferObjects.Request and are used as
            // they are. Any other implementation is converted first.
            Request requestInst = request as Request;

            // convert to a transfer object request
            if (requestInst == null)
            {
                requestInst = Request.FromBaseRequest(request);
            }

            Response response = ExecuteServerRequest(requestInst);

            // With false, server error messages stay inside the returned response for the caller
            // to inspect.
            if (throwOnServerError)
            {
                this.ThrowIfResponseHasErrors(response, requestInst);
            }

            return response;
        }

        /// <summary>
        /// Throws exception if message container contains error info.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="request">The request.</param>
        private void ThrowIfResponseHasErrors(Response response, Request request)
        {
            // ask exception handler to check response for error messages
            if (this.ExceptionHandler.ResponseHasError(response))
            {
                throw this.ExceptionHandler.BuildServerException(response, request);
            }
        }
        #endregion
    }
}
