namespace Torderel.Sdd.Data.ClientPlugIn
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using Torderel.Sdd.Data.ClientInterfaces;

    /// <summary>
    /// help class to create IRequestHandler
    /// </summary>
    public class ClientRequestHandlerFactory
    {
        /// <summary>
        /// to be read only
        /// </summary>
        private const string HostingClientAssemblyFullName = "Torderel.Sdd.Hosting.Client, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cbc631f1c682336b, processorArchitecture=x86";

        /// <summary>
        /// to be read only
        /// </summary>
        private const string RequestHandlerTypeName = "Torderel.Sdd.Hosting.Client.FrameworkHostingStreamingClientRequestHandler";

        /// <summary>
        /// Creates an pattfom specifc IRequestHandler instance
        /// </summary>
        /// <returns>IRequestHandler</returns>
        public IRequestHandler CreateClientRequestHandler()
        {
            IRequestHandler requestHandler = null;

            FeatureToggle toggle = new FeatureToggle();
            // A new FeatureToggle is queried on every call, so each created handler uses whatever
            // protocol is active at that moment.
            CommunicationProtocol protocol = toggle.GetActiveCommunicationProtocol();

            switch (protocol)
            {
                case CommunicationProtocol.Remoting:
                    // Each Remoting handler gets its own ExceptionHandler, but all of them share
                    // the static translator.
                    requestHandler = new CustomRemotingClientRequestHandler(this.TransferService, new ExceptionHandler());
                    break;

                case CommunicationProtocol.FrameworkHosting:
                    requestHandler = this.CreateFrameworkHostingStreamingClientRequestHandler();
                    break;

                default:
                    {
                        // A protocol value outside the two handled cases fails here instead of
                        // returning a null handler.
                        throw new InvalidOperationException("CommunicationProtocol is not a valid choice: " + protocol.ToString());
                    }
            }

            return requestHandler;
        }

        /// <summary>
        /// gets the transfer service instance app configured or default insance of the default implementation
        /// </summary>
        private ITransferService TransferService
        {
            get
            {
                if (this.transferService == null)
                {
                    // Double-checked creation, so each factory instance builds at most one
                    // TransferService. It is built on the first Remoting use.
                    lock (Proxy.staticSyncRoot)
                    {
                        if (this.transferService == null)
                        {
                            this.transferService = new TransferService();
                        }
                    }
                }

                return this.transferService;
            }
        }

        /// <summary>
        /// the transfer service instance
        /// </summary>
        private ITransferService transferService;

        /// <summary>
        /// creates the request handler using full reflection in order that only the assemblies needed are loaded on demand
        /// </summary>
        /// <returns>
        /// the request handler instance
        /// </returns>
        private IRequestHandler CreateFrameworkHostingStreamingClientRequestHandler()
        {
            // Fully specify assembly
            AssemblyName assemblyName = new AssemblyName(HostingClientAssemblyFullName);
            // The assembly is loaded only when this protocol is chosen. Loading is by full
            // identity: version, culture, token and x86 architecture. It fails if that exact
            // assembly cannot be found.
            Assembly assembly = Assembly.Load(assemblyName);

            object[] args = new object[] 
            { 
                // FrameworkHostingStreamingClientRequestHandler ctor
                new ExceptionHandler()
            };

            // The type name is matched ignoring case. The binder picks the public constructor that
            // accepts the single ExceptionHandler argument.
            object obj = assembly.CreateInstance(
                RequestHandlerTypeName, 
                true,                 
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance,
                null,
                args,
                (CultureInfo)null,
                null);

            // CreateInstance returns null when the type is not found, and that null is returned
            // unchanged. A type that does not implement IRequestHandler throws
            // InvalidCastException.
            return (IRequestHandler)obj;
        }
    }
}
