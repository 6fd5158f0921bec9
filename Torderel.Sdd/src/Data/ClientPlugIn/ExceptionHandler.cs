namespace Torderel.Sdd.Data.ClientPlugIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.Remoting;
    using Torderel.Sdd.Data.ClientInterfaces;
    using Torderel.Sdd.Data.PlugInInterfaces;
    using Torderel.Sdd.Data.TransferObjects;
    using Request = Torderel.Sdd.Data.TransferObjects.Request;
    using Response = Torderel.Sdd.Data.TransferObjects.Response;

    /// <summary>
    /// Class handling exceptions thrown by the client plugin.
    /// </summary>
    public class ExceptionHandler : IClientExceptionFactory
    {
        #region constants and fields

        /// <summary> default instance of the IExceptionTranslator</summary>
        private static IExceptionTranslator translator;

        #endregion

        #region internal static methods

        /// <summary>
        /// Internally used to set the client exception translator.
        /// <para>
        /// If this method is not called, an instance of FrameworkExceptionTranslator is used as a default fall back.
        /// </para>
        /// </summary>
        /// <param name="newTranslator">new translator responsible for the translation of plugin spezific exceptions to Torderel exceptions</param>
        internal static void SetExceptionTranslator(IExceptionTranslator newTranslator)
        {
            // Null is rejected, so once a translator has been set, BuildServerException never
            // falls back to building the default one.
            Guard.ArgumentNotNull(newTranslator, "newTranslator");
            // The translator is a static field. Setting it here replaces it for every
            // ExceptionHandler in the process, including handlers already given to request
            // handlers.
            translator = newTranslator;
        }

        #endregion

        #region public methods

        /// <summary>
        ///    Determins if response has error.
        /// </summary>
        /// <param name="response">response</param>
        /// <returns>true if response contains error messages</returns>
        public bool ResponseHasError(Response response)
        {
            Guard.ArgumentNotNull(response, "response");

            // A response without the interface view is treated as a caller error and throws,
            // rather than being reported as having no error.
            if (response.AsIResponse == null)
            {
                throw new ArgumentException("response.AsIResponse == null");
            }

            // A null message list and an empty message list both mean no error.
            if (response.AsIResponse.Messages == null)
            {
                return false;
            }

            if (response.AsIResponse.Messages.Count == 0)
            {
                return false;
            }

            // Returns on the first message with an exception type. Any later messages are not
            // inspected.
            foreach (IResponseMessage message in response.AsIResponse.Messages)
            {
                if (this.MessageIsException(message))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region private helper methods

        /// <summary>
        /// Determines if message is an exception.
        /// </summary>
        /// <param name="message">message to check</param>
        /// <returns>true if message contains an exception</returns>
        private bool MessageIsException(IResponseMessage message)
        {
            Guard.ArgumentNotNull(message, "message");

            // Only the exact, case-sensitive types "Exception" and "UncriticalException" count. A
            // missing type or any other type is not an error.
            if (string.IsNullOrEmpty(message.MessageType))
            {
                return false;
            }

            if (message.MessageType == "Exception")
            {
                return true;
            }

            if (message.MessageType == "UncriticalException")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles error messages occured during request execution.
        /// </summary>
        /// <param name="response">
        /// response containing the messages which cause errors
        /// </param>
        /// <param name="request">
        /// request involved
        /// </param>
        /// <returns>response exception</returns>
        public static Exception BuildServerException(Response response, Request request)
        {
            Guard.ArgumentNotNull(response, "response");
            Guard.ArgumentNotNull(request, "request");

            // Returns null instead of an exception when there are no messages, so callers must
            // check the result for null.
            if (response.AsIResponse.Messages == null)
            {
                return null;
            }

            // On first use without a prior SetExceptionTranslator or ExceptionTranslator
            // assignment, FrameworkExceptionTranslator is installed and then kept for the whole
            // process.
            if (translator == null)
            {
                translator = BuildTranslator();
            }

            ServiceException exception = null;
            List<ServiceException> exceptions = new List<ServiceException>();
            foreach (ClientInterfaces.ResponseMessage tempMessage in ((ClientInterfaces.Response)response).Messages)
            {
                // Only TransferObjects.ResponseMessage instances are converted. Messages of any
                // other concrete type are skipped, even when their type is "Exception".
                TransferObjects.ResponseMessage message = tempMessage as TransferObjects.ResponseMessage;
                if (message != null)
                {
                    // These type strings must stay identical to those in MessageIsException.
                    // Otherwise ResponseHasError could report an error that yields no exception
                    // here.
                    if (tempMessage.MessageType == "Exception")
                    {
                        exception = new ServiceException(tempMessage.Id, tempMessage.Message, null);
                        if (!string.IsNullOrEmpty(tempMessage.AdditionalInformation))
                        {
                            // AdditionalInformation is put into Exception.Data under this key only
                            // when it is non-empty.
                            exception.Data["AdditionalInformation"] = tempMessage.AdditionalInformation;
                        }

                        // All matching messages are collected in message order. The translator
                        // receives the whole list and decides which single exception results.
                        exceptions.Add(exception);
                    }
                    else if (tempMessage.MessageType == "UncriticalException")
                    {
                        // Uncritical messages become the subtype, so translators and catch blocks
                        // can tell them apart from a plain ServiceException.
                        exception = new UncriticalServiceException(tempMessage.Id, tempMessage.Message, null);
                        if (!string.IsNullOrEmpty(tempMessage.AdditionalInformation))
                        {
                            exception.Data["AdditionalInformation"] = tempMessage.AdditionalInformation;
                        }

                        exceptions.Add(exception);
                    }
                }
            }

            // The list can be empty even when messages exist, for example when every message has a
            // non-exception type.
            if (exceptions.Count == 0)
            {
                return null;
            }

            return translator.Translate(exceptions);
        }

        /// <summary>
        /// Builds a IExceptionTranslator.
        /// </summary>
        /// <returns>default instance of IExceptionTranslator</returns>
        private static IExceptionTranslator BuildTranslator()
        {
            return new FrameworkExceptionTranslator();
        }

        /// <summary>
        /// Handles the RemotingException.
        /// </summary>
        /// <param name="e">exception to handle</param>
        /// <param name="preferThrow">if true the exception will be thrown</param>
        public void HandleRemotingException(System.Exception e, bool preferThrow)
        {
            // When preferThrow is false the exception is only traced and swallowed.
            // ServerAccessBase passes false so that it can retry.
            if (preferThrow)
            {
                throw e;
            }
            else
            {
                Tracer.Error("Torderel.Sdd.Data.ClientPlugIn", e);
            }
        }

        /// <summary>
        /// Handle different identifiers in response and request.
        /// </summary>
        /// <param name="responseIdentifier">response identifier'</param>
        /// <param name="requestIdentifier">request identifier</param>
        public void HandleDifferentIdentifiers(string responseIdentifier, string requestIdentifier)
        {
            // The literal "(identifier)" as response id is only traced as a warning. Any other
            // mismatch throws.
            if (responseIdentifier == "(identifier)")
            {
                Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", string.Format(CultureInfo.InvariantCulture, "response identifier lost for request {0}", requestIdentifier));
            }
            else
            {
                throw new ServiceException(string.Format(CultureInfo.InvariantCulture, "Identifiers don't match: response id = {0}, request id = {1}", responseIdentifier, requestIdentifier));
            }
        }

        /// <summary>
        /// Gets or sets exception translator.
        /// </summary>
        public object ExceptionTranslator
        {
            get
            {
                return translator;
            }

            set
            {
                // A null value fails the type test, so null is rejected too. The getter can return
                // null until the first BuildServerException call.
                if (value is IExceptionTranslator)
                {
                    translator = (IExceptionTranslator)value;
                }
                else
                {
                    throw new ArgumentException("must implement IExceptionTranslator", "value");
                }
            }
        }

        /// <summary>
        /// handle timebout
        /// </summary>
        /// <param name="timeOut">timeOut</param>
        /// <param name="elapsedTime">elapsed time</param>
        /// <param name="e">exception</param>
        public void HandleRemotingTimeout(TimeSpan timeOut, TimeSpan elapsedTime, Exception e)
        {
            // This method always throws and never returns. The e argument may be null;
            // ExecuteServerRequest passes null.
            throw new TimeoutException(string.Format(CultureInfo.CurrentUICulture, "SDD DataServer call time out ({0}) after {1}", timeOut, elapsedTime), e);
        }

        /// <summary>
        /// Builds Exception from response.
        /// </summary>
        /// <param name="response">response</param>
        /// <param name="request">request</param>
        /// <returns>response exception</returns>
        Exception IClientExceptionFactory.BuildServerException(ClientInterfaces.Response response, ClientInterfaces.Request request)
        {
            Guard.ArgumentNotNull(response, "response");
            Guard.ArgumentNotNull(request, "request");
            // Hard casts: arguments of any other Response or Request implementation throw
            // InvalidCastException.
            Response response_inst = (Response)response;
            Request request_inst = (Request)request;
            return BuildServerException(response_inst, request_inst);
        }

        /// <summary>
        /// Handles identifiers in response and request messages
        /// </summary>
        /// <param name="responseIdentifier">identifier from response message</param>
        /// <param name="requestIdentifier">identified from request</param>
        void IClientExceptionFactory.HandleDifferentIdentifiers(string responseIdentifier, string requestIdentifier)
        {
            this.HandleDifferentIdentifiers(responseIdentifier, requestIdentifier);
        }

        /// <summary>
        /// Handles exceptions thrown by remoting
        /// </summary>
        /// <param name="e">exception</param>
        /// <param name="preferThrow">flag to to tell, it exception should be thrown</param>
        void IClientExceptionFactory.HandleRemotingException(Exception e, bool preferThrow)
        {
            this.HandleRemotingException(e, preferThrow);
        }

        /// <summary>
        /// Handles remoting timeout
        /// </summary>
        /// <param name="timeOut">time out</param>
        /// <param name="elapsedTime">elapsed time</param>
        /// <param name="exception">exception</param>
        void IClientExceptionFactory.HandleRemotingTimeout(TimeSpan timeOut, TimeSpan elapsedTime, Exception exception)
        {
            this.HandleRemotingTimeout(timeOut, elapsedTime, exception);
        }

        /// <summary>
        /// Determins if response has error.
        /// </summary>
        /// <param name="response">response</param>
        /// <returns>true if response contains error messages</returns>
        bool IClientExceptionFactory.ResponseHasError(ClientInterfaces.Response response)
        {
            Guard.ArgumentNotNull(response, "response");
            // Hard cast to TransferObjects.Response; any other implementation throws
            // InvalidCastException.
            return this.ResponseHasError((Response)response);
        }

        #endregion
    }
}
