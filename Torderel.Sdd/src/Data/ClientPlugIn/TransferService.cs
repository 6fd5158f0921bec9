/*
 * Connects a client to a separate data server process over .NET Remoting, and launches that
 * process when no server answers. The constructor starts a background thread that resolves the
 * server, and the RequestHandlerTransfer getter does the same on demand. Both paths go through a
 * double-checked test on the proxy's inner reference under syncRoot. GetServerAccess repeatedly
 * reads the server URL from the registry, builds a remoting proxy and pings it. From the second
 * pass onward it first calls StartServer, which launches the server and waits on a named event
 * whose name is passed on the server's command line. Dispose sends a ByeBye request, drops the
 * connection and closes the per-client mutex taken after a successful ping.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Torderel.Sdd.Data.ClientInterfaces;
using Torderel.Sdd.Data.TransferObjects;
using Torderel.Sdd.TransportInterfaces.DataServer;
using Microsoft.Win32;
using Process = System.Diagnostics.Process;
using Thread = System.Threading.Thread;

namespace Torderel.Sdd.Data.ClientPlugIn
{
   /// <summary>
   /// Deriving from CriticalFinalizerObject makes the runtime treat the finalizer as critical, so
   /// the ByeBye in Dispose(false) has a chance to run even when Dispose is never called.
   /// </summary>
   internal sealed class TransferService : CriticalFinalizerObject, ITransferService, IDisposable
   {
      /// <summary>
      /// Position of the named "server initialized" event in StartServer's waitHandles array;
      /// WaitAny returns this index when the server sets it.
      /// </summary>
      private const int IndexServerInitialized = 0;

      /// <summary>
      /// Position of the unnamed event that StartServerProcess sets once its start call has
      /// returned, whether or not the start succeeded.
      /// </summary>
      private const int IndexProcessStartCallOver = 1;

      /// <summary>
      /// Callers always receive this same proxy object; only its inner reference is swapped on
      /// connect, restart or dispose, so references callers hold stay valid.
      /// </summary>
      private readonly RequestHandlerTransferProxy requestHandlerTransferProxy = new RequestHandlerTransferProxy();

      /// <summary>
      /// Guards the first connection and the whole retry loop in GetServerAccess. Monitor locks are
      /// reentrant, so EnsureRequestHandlerInitialisation can call GetServerAccess while it already
      /// holds this lock.
      /// </summary>
      private readonly object syncRoot = new object();
      
      /// <summary>
      /// A fresh GUID per instance, sent in Ping and ByeBye requests and used in the client mutex
      /// name.
      /// </summary>
      private readonly string clientId = Guid.NewGuid().ToString();
      
      /// <summary>
      /// Named mutex created, initially owned, by each PingExistingServer call. It is kept only
      /// after a successful ping and closed by the next ping or by Dispose.
      /// </summary>
      private Mutex clientMutex;
      
      /// <summary>
      /// Seeded from the current millisecond; supplies the randomized timeouts in StartServer and
      /// WaitUntilOtherClientHasStartedServer.
      /// </summary>
      private readonly Random random = new Random(DateTime.Now.Millisecond);

      /// <summary>
      /// Static, so one implementation serves every instance; it is either injected through
      /// ServerProcessActivationImplementation or defaulted by the first constructor.
      /// </summary>
      private static IServerProcessActivation serverProcessActivation;

      /// <summary>
      /// Built on first use and then reused; StartServer overwrites its Arguments on each launch.
      /// </summary>
      private static ProcessStartInfo dataServerProcessStartInfo;

      internal TransferService()
      {
         ClientPlugInStartup.Start();

         Process currentProcess = Process.GetCurrentProcess();

         Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn",
            "TransferService instance created {0} ms. [{2} pid={1} started={3}] (T{4})",
            ClientPlugInStartup.Time, currentProcess.Id, currentProcess.MainModule.ModuleName,
            currentProcess.StartTime, Thread.CurrentThread.ManagedThreadId);

         // Keeps an implementation injected earlier through the static setter; the registry-based
         // default is used only when none was set.
         if (serverProcessActivation == null)
         {
            serverProcessActivation = new LowLevelServerProcessActivation();
         }

         // Returns at once; connecting happens on the background thread, so the constructor does
         // not wait for the server.
         InitializeAsync();
      }

      private void InitializeAsync()
      {
         // 64 KB stack. IsBackground keeps this thread from holding the process open, which
         // matters because the thread never ends.
         new Thread(InitializeAndRun, 64 * 1024) { IsBackground = true }.Start();
      }

      private void InitializeAndRun()
      {
         try
         {
            // Registered before connecting, so the server receives a ByeBye at process exit even
            // if connecting is still running or has failed.
            AppDomain.CurrentDomain.ProcessExit += this.CurrentDomain_ProcessExit;
            // A failure here is only traced. The inner reference stays null, so the next
            // RequestHandlerTransfer access tries again on the caller's thread.
            this.EnsureRequestHandlerInitialisation();
            Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService Initialize finished at {0} ms. (T{1})", ClientPlugInStartup.Time, Thread.CurrentThread.ManagedThreadId);
         }
         catch (OutOfMemoryException)
         {
            throw;
         }
         catch (Exception ex)
         {
            Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", ex, "Exception in TransferService Initialize at {0} ms. (T{1})", ClientPlugInStartup.Time, Thread.CurrentThread.ManagedThreadId);
         }

         // Parks the thread permanently instead of letting it finish; being a background thread,
         // it does not block process exit.
         Thread.Sleep(Timeout.Infinite);
      }

      /// <summary>
      /// Errors during exit-time disposal are swallowed so they cannot disturb shutdown;
      /// OutOfMemoryException alone is rethrown.
      /// </summary>
      private void CurrentDomain_ProcessExit(object sender, EventArgs e)
      {
         try
         {
            ((IDisposable)this).Dispose();
         }
         catch (OutOfMemoryException)
         {
            throw;
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Blocks the caller until a server answers a ping, or throws ServiceException after the
      /// roughly three-minute retry window in GetServerAccess.
      /// </summary>
      public IRequestHandlerTransfer RequestHandlerTransfer
      {
         get
         {
            EnsureRequestHandlerInitialisation();
            return this.requestHandlerTransferProxy;
         }
      }

      /// <summary>
      /// The unlocked first test skips the lock once connected. The second test inside the lock
      /// stops two threads that both saw null from connecting twice.
      /// </summary>
      private void EnsureRequestHandlerInitialisation()
      {
         if (this.requestHandlerTransferProxy.InnerRequestHandlerTransfer == null)
         {
            lock (this.syncRoot)
            {
               if (this.requestHandlerTransferProxy.InnerRequestHandlerTransfer == null)
               {
                  Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService get RequestHandlerTransfer {0} ms. Not yet initialized. Call GetServerAccess. (T{1})", ClientPlugInStartup.Time, Thread.CurrentThread.ManagedThreadId);
                  this.requestHandlerTransferProxy.InnerRequestHandlerTransfer = this.GetServerAccess();
               }
            }
         }
      }

      /// <summary>
      /// Replaces the inner server without the null test. Its first loop only reconnects to the URL
      /// in the registry; a launch is attempted only if that ping fails.
      /// </summary>
      public void RestartServer()
      {
         this.requestHandlerTransferProxy.InnerRequestHandlerTransfer = this.GetServerAccess();
      }

      /// <summary>
      /// Returns a server proxy that has answered a ping; otherwise it throws ServiceException once
      /// the time limit passes.
      /// </summary>
      private IRequestHandlerTransfer GetServerAccess()
      {
         int currentThreadId = Thread.CurrentThread.ManagedThreadId;
         Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService GetServerAccess {0} ms. (T{1})", ClientPlugInStartup.Time, currentThreadId);

         IRequestHandlerTransfer server = null;

         lock (this.syncRoot)
         {
            bool serverAccess = false;
            bool timeout = false;
            // 3 minutes in ticks (1,800,000,000). The limit is checked only at the end of each
            // pass, so a pass already running finishes and the total can exceed it.
            var waitingTimeout = new TimeSpan(0, 3, 0).Ticks;
            long startTime = DateTime.Now.Ticks;
            // This local generator shadows the field and only drives the 1–2 s back-off sleep.
            var random = new Random(DateTime.Now.Millisecond);
            int loopCounter = 0;

            while (!timeout && !serverAccess)
            {
               Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService GetServerAccess {0} ms - loop {1}. (T{2})", ClientPlugInStartup.Time, loopCounter, currentThreadId);

               bool serverStartCalled = false;

               // Pass 0 only tries an existing server. Passes 1 to 3 launch under the per-user
               // start mutex; from pass 4 on the mutex is skipped. For example, if another client
               // holds the mutex through three passes, pass 4 launches anyway.
               if (loopCounter >= 1)
               {
                  bool requireMutex = true;
                  if (loopCounter >= 4)
                  {
                     requireMutex = false;
                  }
                  
                  serverStartCalled = this.StartServer(requireMutex);
                  Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService GetServerAccess {0} ms - loop {1}. StartServer returned {3}. (T{2})", ClientPlugInStartup.Time, loopCounter, currentThreadId, serverStartCalled);
               }

               // Returns null only when no URL is stored. A proxy for a URL with no live server is
               // still returned, and the failure surfaces in the ping.
               server = this.ConnectRemotingToExistingServer();
               try
               {
                  // PingExistingServer either returns true or throws. A missing URL on pass 0
                  // skips the sleep, so pass 1 can start the server at once.
                  if (server != null)
                  {
                     serverAccess = this.PingExistingServer(server);
                  }
                  else if (loopCounter >= 1)
                  {
                     Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService GetServerAccess Sleep (loop {0}) {1} ms (T{2})", loopCounter, ClientPlugInStartup.Time, currentThreadId);
                     Thread.Sleep(random.Next(1000, 2000));
                  }
               }
               catch (OutOfMemoryException)
               {
                  throw;
               }
               catch (Exception ex)
               {
                  Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", "TransferService Exception after Ping {0} ms. (T{1})", ClientPlugInStartup.Time, currentThreadId);
                  Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", ex);
                  // Clearing the proxy after a failed ping lets the loop continue and, at timeout,
                  // lets the null check below report failure.
                  server = null;
               }
               
               var currentTime = DateTime.Now.Ticks;
               if (currentTime - startTime > waitingTimeout)
               {
                  timeout = true;
                  Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService GetServerAccess reached timeout after {3} sec (loop {0}) {1} ms (T{2})", loopCounter, ClientPlugInStartup.Time, currentThreadId, new TimeSpan(currentTime - startTime).TotalSeconds);
               }

               loopCounter++;
            }
         }

         // When the loop ends, server is non-null exactly when a ping succeeded, because every
         // failed ping clears it.
         if (server == null)
         {
            Tracer.Error("Torderel.Sdd.Data.ClientPlugIn", "TransferService GetServerAccess could not connect to a RequestHandler. (T{0})", currentThreadId);
            throw new ServiceException("Could not connect to a SDD data server.");
         }
         
         return server;
      }
      
      [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.GC.Collect", Justification = "Will be disposed in Release Mutex")]
      private string GetMutexName()
      {
         // Includes the per-instance GUID, so every TransferService gets its own mutex name.
         return $"{"sdd_mutex"}_{this.clientId}";
      }

      /// <summary>
      /// Returns true when the server answers with text starting "PingResponse"; any other answer
      /// and any transport error become exceptions.
      /// </summary>
      private bool PingExistingServer(IRequestHandlerTransfer server)
      {
         var success = false;

         int currentThreadId = Thread.CurrentThread.ManagedThreadId;
         Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService PingExistingServer before Ping {0} ms. (T{1})", ClientPlugInStartup.Time, currentThreadId);
         
         // Drops the mutex from the previous ping before creating a new one, so each instance
         // holds at most one client mutex.
         if (this.clientMutex != null)
         {
            this.clientMutex.Close();
         }

         try
         {
            string mutexName = this.GetMutexName();

            // With initiallyOwned true, the calling thread owns the mutex only if this call
            // creates it; the GUID in the name makes an existing one unlikely.
            this.clientMutex = new Mutex(true, mutexName);

            string pingResponse = ServerAccessBase.Convert(server.Execute(this.GetPingRequest()));
            Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService PingExistingServer after Ping {0} ms Response={1} (T{2})", ClientPlugInStartup.Time, pingResponse, currentThreadId);

            // The prefix test ignores case; text after it is optional.
            if (pingResponse.StartsWith("PingResponse", StringComparison.InvariantCultureIgnoreCase))
            {
               try
               {
                  if (pingResponse.Contains(","))
                  {
                     string[] responses = pingResponse.Split(',');
                     string returnedClientInstanceId = responses[1];

                     // ReSharper disable once UnusedVariable
                     bool sameInstance = (this.clientId == returnedClientInstanceId);
                  }
               }
               catch (OutOfMemoryException)
               {
                  throw;
               }
               catch (Exception ex)
               {
                  Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", ex);
               }

               // Set even if reading the part after the comma failed, because a recognised prefix
               // is enough.
               success = true;
            }
            else
            {
               // Thrown inside the try, so the finally below still releases and clears the client
               // mutex before the exception reaches GetServerAccess.
               throw new InvalidOperationException($"Invalid Ping response '{pingResponse}' from SDD data server");
            }
         }
         finally
         {
            // The mutex is kept only on success and remains held for as long as this connection is
            // used.
            if (!success && this.clientMutex != null)
            {
               ReleaseMutexCompletely(this.clientMutex);
               this.clientMutex = null;
            }
         }

         return success;
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Avoid breaking finally.")]
      private bool TryUnregisterFromExistingServer(IRequestHandlerTransfer server)
      {
         bool success = false;

         int currentThreadId = Thread.CurrentThread.ManagedThreadId;
         Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService UnregisterFromExistingServer before ByeBye {0} ms. (T{1})", ClientPlugInStartup.Time, currentThreadId);

         string response = string.Empty;
         try
         {
            response = ServerAccessBase.Convert(server.Execute(this.GetByeByeRequest()));
            success = true;
         }
         catch (OutOfMemoryException)
         {
            throw;
         }
         catch (Exception)
         {
            // ignore
         }

         Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService UnregisterFromExistingServer after Ping {0} ms Response={1} (T{2})", ClientPlugInStartup.Time, response, currentThreadId);

         return success;
      }

      private IRequestHandlerTransfer ConnectRemotingToExistingServer()
      {
         IRequestHandlerTransfer server = null;

         int currentThreadId = Thread.CurrentThread.ManagedThreadId;
         string serverUrl = this.GetUrlFromConfigDb();
         if (!string.IsNullOrEmpty(serverUrl))
         {
            Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService ConnectToExistingServer before Activator.GetObject {0} ms (T{1})", ClientPlugInStartup.Time, currentThreadId);
            
            // The proxy is created inside an IpcClientChannelScope that is disposed right after
            // Activator.GetObject returns.
            using (new IpcClientChannelScope())
            {
               // ReSharper disable once AssignNullToNotNullAttribute
               server = Activator.GetObject(typeof(IRequestHandlerTransfer), serverUrl) as IRequestHandlerTransfer;
            }

            Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService ConnectToExistingServer after Activator.GetObject {0} ms (T{1})", ClientPlugInStartup.Time, currentThreadId);
         }
         else
         {
            Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService ConnectToExistingServer - cannot connect to server: could not find the URL {0} ms (T{1})", ClientPlugInStartup.Time, currentThreadId);
         }
         
         return server;
      }

      private string GetUrlFromConfigDb()
      {
         int currentThreadId = Thread.CurrentThread.ManagedThreadId;
         Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "TransferService GetUrlFromConfigDb {0} ms. (T{1})", ClientPlugInStartup.Time, currentThreadId);

         // Goes through the shared static activation implementation, so an injected implementation
         // also controls where the URL comes from.
         return this.TryGetServerUrl();
      }

      /// <summary>
      /// Builds "Ping,&lt;clientId&gt;,&lt;process description&gt;,&lt;user description&gt;". The
      /// converted bytes are sent as they are, except that the first byte is set to 1, as in
      /// GetByeByeRequest.
      /// </summary>
      private byte[] GetPingRequest()
      {
         var sb = new StringBuilder();
         sb.AppendFormat("{0},", "Ping");
         sb.AppendFormat("{0},", this.clientId);
         string pd = GetProcessDescription();
         sb.AppendFormat("{0},", pd);
         string ud = GetUserDescription();
         sb.AppendFormat("{0}", ud);

         byte[] request = Converter.Convert(sb.ToString());
         request[0] = 1;
         return request;
      }

      /// <summary>
      /// Yields "domain/user", or the literal "&lt;user&gt;" when reading the environment fails
      /// with one of the caught exception types.
      /// </summary>
      private static string GetUserDescription()
      {
         string userDescription = "<user>";
         try
         {
            userDescription = string.Format(CultureInfo.InvariantCulture, "{0}/{1}", Environment.UserDomainName, Environment.UserName);
         }
         catch (PlatformNotSupportedException ex)
         {
            Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", ex);
         }
         catch (InvalidOperationException ex)
         {
            Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", ex);
         }
         catch (ArgumentNullException ex)
         {
            Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", ex);
         }
         catch (FormatException ex)
         {
            Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", ex);
         }
         catch (OutOfMemoryException)
         {
            throw;
         }
         return userDescription;
      }

      /// <summary>
      /// Yields "name|pid|start time", with the start time in UTC round-trip ("o") format. Any
      /// failure except OutOfMemoryException leaves the literal "&lt;process&gt;".
      /// </summary>
      private static string GetProcessDescription()
      {
         string processDescription = "<process>";
         Process process = null;

         try
         {
            process = Process.GetCurrentProcess();
            processDescription = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", process.ProcessName, process.Id, process.StartTime.ToUniversalTime().ToString("o", CultureInfo.CurrentCulture));
         }
         catch (OutOfMemoryException)
         {
            throw;
         }
         catch (Exception ex)
         {
            Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", ex);
         }

         return processDescription;
      }

      /// <summary>
      /// Builds "ByeBye,&lt;clientId&gt;", the unregister counterpart of the ping request.
      /// </summary>
      private byte[] GetByeByeRequest()
      {
         var sb = new StringBuilder();
         sb.AppendFormat("{0},", "ByeBye");
         sb.AppendFormat("{0}", this.clientId);

         byte[] request = Converter.Convert(sb.ToString());
         request[0] = 1;
         return request;
      }

      /// <summary>
      /// Returns true only when the launched server sets the named event within the waits below. A
      /// client that does not launch only waits on the start mutex and returns false, and
      /// GetServerAccess then pings again.
      /// </summary>
      private bool StartServer(bool requireMutex)
      {
         int currentThreadId = Thread.CurrentThread.ManagedThreadId;
         Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", "StartServer requireMutex={0} {1} ms (T{2})", requireMutex, ClientPlugInStartup.Time, currentThreadId);

         // A new event name for every attempt. It reaches the server as "-waithandle(<name>)" so
         // the server can open and set this event once it is initialized.
         var handleName = Guid.NewGuid().ToString();

         EventWaitHandle handle = null;

         EventWaitHandle signalServerProcessStartCall = null;

         bool success = false;
         
         Mutex startMutex = null;

         try
         {
            // A named manual-reset event, so another process can open it by name and it stays set
            // once signalled.
            handle = new EventWaitHandle(false, EventResetMode.ManualReset, handleName);
            // Unnamed and local to this process; only StartServerProcess sets it.
            signalServerProcessStartCall = new EventWaitHandle(false, EventResetMode.ManualReset);

            // index 0 must be success        
            var waitHandles = new WaitHandle[2] { handle, signalServerProcessStartCall };

            bool waiting = false;

            StartServerInfo startInfoObject = new StartServerInfo();

            startInfoObject.Signal = signalServerProcessStartCall;

            bool acquired = false;

            // The per-user start mutex limits launching to one client at a time when several start
            // together.
            if(requireMutex)
            {
               startMutex = TryCreateStartMutex();

               if (startMutex != null)
               {
                  try
                  {
                     // A zero timeout tries once without blocking. AbandonedMutexException means
                     // ownership passed from a holder that exited, so it counts as acquired.
                     acquired = startMutex.WaitOne(0, true);
                  }
                  catch (AbandonedMutexException)
                  {
                     acquired = true;
                  }
               }
               else
               {
                  // Without a start mutex this client launches the server unconditionally rather
                  // than waiting.
                  Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", "Fallback: set requireMutex to false");
                  requireMutex = false;
               }

               Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "StartServer after starter.WaitOne(1, true) (1) (Mutex acquired = {0} req = true ){1} ms. (T{2})", 
							acquired, ClientPlugInStartup.Time, currentThreadId);	
            }

            Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "StartServer after starter.WaitOne(1, true) (2) {0} ms. (T{1})", ClientPlugInStartup.Time, currentThreadId);

            // Launch when the mutex was taken or is not used. The only other case is a required
            // mutex held by another client, which leads to the wait below.
            if (acquired || !requireMutex)
            {
               Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "StartServer after starter.WaitOne(1, true) (Mutex acquired){0} ms. (T{1})", ClientPlugInStartup.Time, currentThreadId);

               ProcessStartInfo startInfo = GetDataServerProcessStartInfo();

               var arguments = new StringBuilder();
               arguments.AppendFormat("-waithandle({0})", handleName);
               startInfo.Arguments = arguments.ToString();

               // The start call runs on its own thread so this thread can time out in WaitAny even
               // when the start call blocks.
               var processCallThread = new Thread(StartServerProcess);

               processCallThread.Priority = ThreadPriority.AboveNormal;

               startInfoObject.ProcessStarterApi = ProcessStarter.Api.Win32;
               startInfoObject.StartInfo = startInfo;

               processCallThread.Start(startInfoObject);
               waiting = true;
            }
            else
            {
               Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "StartServer (Mutex not acquired) {0} ms. (T{1})", ClientPlugInStartup.Time, currentThreadId);
            }
      
            if (waiting)
            {
               Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "StartServer (this Client starts) before WaitAny {0} ms {1} (T{2})", ClientPlugInStartup.Time, DateTime.Now.ToString("HH:mm:ss:FFF", CultureInfo.CurrentCulture), currentThreadId);
               // Waits a random 2–4 s for whichever event comes first; the spread keeps clients
               // from retrying in lockstep.
               int index = WaitHandle.WaitAny(waitHandles, this.random.Next(2000, 4000), false);
               if (index != WaitHandle.WaitTimeout)
               {
                  Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "StartServer (this Client starts) after WaitAny {0} ms {1} (T{2}) index = {3}", ClientPlugInStartup.Time, DateTime.Now.ToString("HH:mm:ss:FFF", CultureInfo.CurrentCulture), currentThreadId, index);
                  
                  if (index == IndexServerInitialized)
                  {
                     success = true;		
                     // Releases the mutex at once. The finally repeats the call on the now closed
                     // mutex, and ReleaseMutexCompletely traces rather than throws the resulting
                     // errors.
                     ReleaseMutexCompletely(startMutex);						
                  }

                  // The start call finished first. If it succeeded, waiting up to 30 s more on the
                  // named event covers a server that is still initializing; if the start threw,
                  // success stays false.
                  if (index == IndexProcessStartCallOver)
                  {                  
                     Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "StartServer ProcessStartCallOver signalled {0} successful={3} now={1} (T{2})", ClientPlugInStartup.Time, DateTime.Now.ToString("HH:mm:ss:FFF", CultureInfo.CurrentCulture), currentThreadId, startInfoObject.ProcessStartCallSuccessful);
                     
                     // if Process.Start has not thrown
                     bool over = false;
                     lock (startInfoObject)
                     {
                        over = startInfoObject.ProcessStartCallSuccessful;
                     }
                     if(over)
                     {
                        // wait for the WaitHandle "Handle" for 30 sec - maybe the Server has been started (and initialized) faster
                        // than Server.Run was executed.
                        success = waitHandles[IndexServerInitialized].WaitOne(30000, false);
                     }
                  }
               }

               Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "StartServer (this Client starts) after WaitAny {0} ms, {1} index = {2}, success = {3} (T{4})", ClientPlugInStartup.Time, DateTime.Now.ToString("HH:mm:ss:FFF", CultureInfo.CurrentCulture), index, success, currentThreadId);
            }
            else
            {
               // Reached only when the start mutex exists but another client owns it.
               this.WaitUntilOtherClientHasStartedServer(startMutex);
				}
         }
         finally
         {
            // Closing these events may race with StartServerProcess still calling Set; that thread
            // catches ObjectDisposedException.
            if (handle != null)
            {
               handle.Close();
            }

            if (signalServerProcessStartCall != null)
            {
               signalServerProcessStartCall.Close();
            }

            // Runs on every path. When this thread never owned the mutex, ReleaseMutex throws and
            // ReleaseMutexCompletely traces the exception before closing it.
            ReleaseMutexCompletely(startMutex);
         }

         return success;
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Mutex resources cannot be checked, exception must be interpreted.")]
      [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long", Justification = "Ignore.")]
      private static Mutex TryCreateStartMutex()
      {
         Mutex start = null;

         string mutexPathName = null;
         try
         {         
            string userDomainAndName = Environment.UserDomainName + "\\" + Environment.UserName;
            var mutexSecurity = new MutexSecurity();
            var mutexAccessRule = new MutexAccessRule(userDomainAndName, MutexRights.FullControl, AccessControlType.Allow);
            mutexSecurity.AddAccessRule(mutexAccessRule);
            var mutexAccessRuleDenyChangePermissions = new MutexAccessRule(userDomainAndName, MutexRights.ChangePermissions | MutexRights.TakeOwnership, AccessControlType.Deny);
            mutexSecurity.AddAccessRule(mutexAccessRuleDenyChangePermissions);

            mutexPathName = string.Format(CultureInfo.InvariantCulture, @"Local\Torderel.Sdd.DataServerStart.Mutex/{0}", userDomainAndName.Replace(@"\", "/"));

            bool created;
            start = new Mutex(false, mutexPathName, out created, mutexSecurity);
         }
         catch (IOException ex)
         {
            Tracer.Error("Torderel.Sdd.Data.ClientPlugIn", ex.ToString());
         }
         catch (UnauthorizedAccessException ex)
         {
            Tracer.Error("Torderel.Sdd.Data.ClientPlugIn", ex.ToString());
         }
         catch (ArgumentException ex)
         {
            Tracer.Error("Torderel.Sdd.Data.ClientPlugIn", ex.ToString());
         }
         catch (IdentityNotMappedException ex)
         {
            Tracer.Error("Torderel.Sdd.Data.ClientPlugIn", ex.ToString());
         }
         catch (OutOfMemoryException ex)
         {
            Tracer.Error("Torderel.Sdd.Data.ClientPlugIn", ex.ToString());
            throw;
         }

         // Logged whether or not the mutex exists, with its name or "<null>" if building the name
         // failed.
         Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", "Mutex could {0}be opened or created:", (start == null) ? "not " : "");
         Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", mutexPathName ?? "<null>");

         return start;
      }

      /// <summary>
      /// Waits 2–3 s for the client that is launching to release the start mutex, then returns
      /// without launching. Any ownership gained here is released by StartServer's finally, and the
      /// result is only traced.
      /// </summary>
      private void WaitUntilOtherClientHasStartedServer(Mutex startMutex)
      {
         int currentThreadId = Thread.CurrentThread.ManagedThreadId;
         Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "StartServer (other Client starts) before WaitOne for Mutex {0} ms {1} (T{2})", ClientPlugInStartup.Time, DateTime.Now.ToString("HH:mm:ss:FFF", CultureInfo.CurrentCulture), currentThreadId);

         int millisecondsTimeout = this.random.Next(2000, 3000);

         bool signalled = false;

         if (startMutex != null)
         {
            try
            {
               signalled = startMutex.WaitOne(millisecondsTimeout, false);
            }
            catch (AbandonedMutexException)
            {
               // It is not a problem: we can still act as if it were fired
               signalled = true;
            }
         }

         Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "StartServer (other Client starts) after WaitOne for Mutex signalled={3} {0} ms {1} (T{2})", ClientPlugInStartup.Time, DateTime.Now.ToString("HH:mm:ss:FFF", CultureInfo.CurrentCulture), currentThreadId, signalled);
      }

      /// <summary>
      /// Replaces the implementation for all instances. Because GetDataServerProcessStartInfo
      /// caches its first result, a later replacement changes URL lookup but not the start info
      /// once built.
      /// </summary>
      public static IServerProcessActivation ServerProcessActivationImplementation
      {
         set
         {
            serverProcessActivation = value;
         }
      }

      /// <summary>
      /// The first call fixes the start info for the rest of the process; a registry change after
      /// that is not seen.
      /// </summary>
      private static ProcessStartInfo GetDataServerProcessStartInfo()
      {
         if (dataServerProcessStartInfo != null)
         {
            return dataServerProcessStartInfo;
         }

         dataServerProcessStartInfo = serverProcessActivation.CreateDataServerProcessStartInfo();

         return dataServerProcessStartInfo;
      }

      public string TryGetServerUrl()
      {
         return serverProcessActivation.TryGetServerUrl();
      }

      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Ok.")]
      private static void StartServerProcess(object startInfoObject)
      {
         int currentThreadId = Thread.CurrentThread.ManagedThreadId;
         StartServerInfo info = (StartServerInfo)startInfoObject;
         info.ProcessStartCallSuccessful = false;
         ProcessStartInfo start = info.StartInfo;

         try
         {
            Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "** StartServerProcess before Process.Start {0} ms t={1} (T{2})", ClientPlugInStartup.Time, DateTime.Now.ToString("HH:mm:ss.FFF", CultureInfo.CurrentCulture), currentThreadId);
            
            // On exception ProcessStartCallSuccessful stays false, so StartServer skips the 30 s
            // extra wait.
            ProcessStarter.Start(start, info.ProcessStarterApi);

            lock (info)
            {
               info.ProcessStartCallSuccessful = true;
            }

            Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "** StartServerProcess after Process.Start {0} ms t={1} Server (T{2}) {3} {4}", ClientPlugInStartup.Time, DateTime.Now.ToString("HH:mm:ss.FFF", CultureInfo.CurrentCulture), currentThreadId, info.ProcessStartCallSuccessful, info.GetHashCode());
         }
         catch (OutOfMemoryException)
         {
            throw;
         }
         catch (Exception ex)
         {
            Tracer.Error("Torderel.Sdd.Data.ClientPlugIn", ex, "TransferService.StartServerProcess Server start failed.");
         }

         try
         {
            // even if Server start is not successful - signal to other clients that this client is working on Startup
            info.Signal.Set();
         }
         catch (ObjectDisposedException)
         {
            // maybe the startup is no longer waiting because Server start has succeeded meanwhile:
            //  the other waiting Clients will have disposed the WaitEventHandle already          
            Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "** StartServerProcess ObjectDisposedException after Signal.Set {0} ms t={1} Server (T{2}) {3} {4}", ClientPlugInStartup.Time, DateTime.Now.ToString("HH:mm:ss.FFF", CultureInfo.CurrentCulture), currentThreadId, info.ProcessStartCallSuccessful, info.GetHashCode());
         }
      }
 
      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Mutex-handling must not throw an exception.")]
      private static void ReleaseMutexCompletely(Mutex mutex)
      {
         if (mutex != null)
         {
            try
            {
               mutex.ReleaseMutex();
            }
            catch (AbandonedMutexException ex)
            {
               Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", ex);
            }
            catch (ObjectDisposedException ex)
            {
               Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", ex);
            }
            catch (OutOfMemoryException)
            {
               throw;
            }
            catch (Exception ex)
            {
               Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", ex);
            }
            finally
            {
               Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "TransferService.ReleaseMutexCompletely. ");
            }

            try
            {
               mutex.Close();
            }
            catch (ObjectDisposedException ex)
            {
               Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", ex);
            }
               
            catch (OutOfMemoryException)
            {
               throw;

            }
            catch (Exception ex)
            {
               Tracer.Verbose("Torderel.Sdd.Data.ClientPlugIn", ex);
            }
            finally
            {
               Tracer.Information("Torderel.Sdd.Data.ClientPlugIn", "TransferService.ReleaseMutexCompletely. Closed (disposed) the Mutex.");
            }
         }
      }

      /// <summary>
      /// Also sends ByeBye and closes the client mutex, but leaves Diagnostic open, which only
      /// explicit disposal closes.
      /// </summary>
      ~TransferService()
      {
         this.Dispose(false);
      }

      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Clears the inner reference after ByeBye, so a later RequestHandlerTransfer access would
      /// connect again.
      /// </summary>
      private void Dispose(bool disposing)
      {
         if (this.requestHandlerTransferProxy != null && this.requestHandlerTransferProxy.InnerRequestHandlerTransfer != null)
         {
            this.TryUnregisterFromExistingServer(this.requestHandlerTransferProxy.InnerRequestHandlerTransfer);
            this.requestHandlerTransferProxy.InnerRequestHandlerTransfer = null;
         }

         if (this.clientMutex != null)
         {
            this.clientMutex.Close();
         }

         if (disposing)
         {
            Diagnostic.Close();
         }
      }

      #region RequestHandlerTransferProxy
      /// <summary>
      /// Gives callers a stable object whose target can change. Reads and writes of the target are
      /// locked, while Execute forwards to whatever target is current.
      /// </summary>
      private class RequestHandlerTransferProxy : IRequestHandlerTransfer
      {
         private IRequestHandlerTransfer innerRequestHandlerTransfer;
         private readonly object syncRoot = new object(); 	
        
         public IRequestHandlerTransfer InnerRequestHandlerTransfer
         {
            get
            {
               lock (this.syncRoot)
               {
                  return this.innerRequestHandlerTransfer;
               }
            }

            set
            {
               lock (this.syncRoot)
               {
                  this.innerRequestHandlerTransfer = value;
               }
            }
         }

         public byte[] Execute(byte[] request)
         {
            return this.innerRequestHandlerTransfer.Execute(request);
         }
      }
      #endregion

      /// <summary>
      /// Default activation backed by the registry. The server path comes from HKLM values
      /// FixedProgDir and ProgDir, and the URL from a per-session HKCU value.
      /// </summary>
      private class LowLevelServerProcessActivation : IServerProcessActivation
      {
         // registry
         private const string registryKeyServerUrl = "Software\\CynoTro\\Components\\K0005003\\Versions\\1.0\\Settings";

         private const string registryKeyProgPathK0005003 = @"SOFTWARE\CynoTro\Components\K0005003\Versions\1.0\ProtectedDirectories";

         /// <summary>
         /// Nothing is caught here, and StartServer and GetServerAccess do not catch either, so a
         /// missing key or value ends GetServerAccess with that exception.
         /// </summary>
         public ProcessStartInfo CreateDataServerProcessStartInfo()
         {
            var result = new ProcessStartInfo();

            RegistryKey keyProtectedDirectories = Registry.LocalMachine.OpenSubKey(registryKeyProgPathK0005003);
            string fixedProgDir = keyProtectedDirectories.GetValue("FixedProgDir", null) as string;
            string progDir = keyProtectedDirectories.GetValue("ProgDir", null) as string;
            string serverPath = Path.Combine(fixedProgDir, progDir);

            result.FileName = Path.Combine(serverPath, "Torderel.Sdd.DataServer.exe");
            result.WorkingDirectory = serverPath;
            // UseShellExecute false makes the process start directly from FileName, honouring
            // WorkingDirectory.
            result.UseShellExecute = false;
            return result;
         }

         [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Ignore.")]
         [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes", Justification = "Ignore.")]
         [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.GC.Collect", Justification = "Ignore.")]
         public string TryGetServerUrl()
         {
            string url = null;

            try
            {
               // A missing key leaves urlKey null; the resulting exception is traced and the
               // method returns null, which ConnectRemotingToExistingServer treats as "no URL".
               RegistryKey urlKey = Registry.CurrentUser.OpenSubKey(registryKeyServerUrl);
               string keyName = GetSddDataServerUrlSubKey();
               url = urlKey.GetValue(keyName, null) as string;
            }
            catch (OutOfMemoryException)
            {
               throw;
            }
            catch (Exception ex)
            {
               Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", ex);
            }

            return url;
         }

         private static string GetSddDataServerUrlSubKey()
         {
            int sessionId = Process.GetCurrentProcess().SessionId;
            // Keyed by Windows session, so clients in session 1 read "SddServerUrl.1" and never
            // pick up a server from another session.
            return $"{"SddServerUrl"}{"."}{sessionId.ToString(CultureInfo.InvariantCulture)}";
         }        
      }	

      #region StartServerInfo
      /// <summary>
      /// Shared between StartServer and the helper thread: start parameters in, completion flag and
      /// signal out.
      /// </summary>
      private class StartServerInfo
      {
         public ProcessStartInfo StartInfo { get; set; }
         public EventWaitHandle Signal { get; set; }
         public bool ProcessStartCallSuccessful { get; set; }   
         public ProcessStarter.Api ProcessStarterApi { get; set; }
      }
      #endregion
   }
}
