using System.Collections;
using System.Collections.Generic;

using Torderel.Sdd.Data.ClientInterfaces;
using Torderel.Sdd.Data.PlugInInterfaces;
using Torderel.Sdd.Data.TransferObjects;

namespace Torderel.Sdd.Data.ClientPlugIn
{
    /// <summary>
    /// The request helper is used by client plug in developers to easily create requests 
    /// without deep knowledge about the Sdd server side infrastructure.
    /// </summary>
    public sealed class RequestHelper : IRequestHelper
    {
        /// <summary>
        /// default ctor
        /// </summary>
        internal RequestHelper()
        {
        }
        #region IRequestHelper Members

        /// <summary>
        /// Creates an IDataObjectCollectionAccess read request
        /// </summary>
        /// <param name="elementName">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectCollectionAccess"/>
        /// </param>
        /// <param name="contractIdentifier">
        /// the targeted contract
        /// </param>
        /// <param name="filterExpression">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess.Read"/>
        /// </param>
        /// <param name="dataEnvironmentIdentifier">
        /// dataEnvironmentIdentifier to address
        /// </param>
        /// <returns>
        /// AccessReadRequest
        /// </returns>
        public ClientInterfaces.Request CreateDataObjectCollectionAccessReadRequest(
            string elementName,
            string contractIdentifier,
            string dataEnvironmentIdentifier,
            string filterExpression)
        {
            // Argument order is element, contract, environment, then filter. All four are strings,
            // so a swapped environment and filter still compiles.
            return DoCreateDataObjectCollectionAccessReadRequest(elementName, contractIdentifier, dataEnvironmentIdentifier, filterExpression);
        }

        /// <summary>
        /// Create an IDataObjectAccess read request
        /// </summary>
        /// <param name="elementName">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess"/>
        /// </param>
        /// <param name="contractIdentifier">
        /// the targeted contract
        /// </param>
        /// <param name="filterExpression">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess.Read"/>
        /// </param>
        /// <param name="dataEnvironmentIdentifier">
        /// the targeted contract environment
        /// </param>
        /// <returns>
        /// Request
        /// </returns>
        public ClientInterfaces.Request CreateDataObjectAccessReadRequest(
            string elementName, 
            string contractIdentifier,
            string dataEnvironmentIdentifier, 
            string filterExpression)
        {
            // Same argument order as the collection read: the environment comes before the filter
            // expression.
            return DoCreateDataObjectAccessReadRequest(elementName, contractIdentifier, dataEnvironmentIdentifier, filterExpression);
        }

        /// <summary>
        /// Creates an IDataObjectAccess write request
        /// </summary>
        /// <param name="elementName">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess"/>
        /// </param>
        /// <param name="contractIdentifier">
        /// the targeted contract
        /// </param>
        /// <param name="data">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess.Write"/>
        /// </param>
        /// <param name="customData">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess.Write"/>
        /// </param>
        /// <returns>Request</returns>
        /// <param name="dataEnvironmentIdentifier">
        /// the targeted contract environment
        /// </param>
        public ClientInterfaces.Request CreateDataObjectAccessWriteRequest(
            string elementName,
            string contractIdentifier,
            string dataEnvironmentIdentifier,
            string data,
            IDictionary<string, string> customData)
        {
            // Each customData entry becomes an extra request parameter, set after ElementName.
            return DoCreateDataObjectAccessWriteRequest(elementName, contractIdentifier, dataEnvironmentIdentifier, data, customData);
        }

        /// <summary>
        /// Creates an IDataObjectAccess write request
        /// </summary>
        /// <param name="elementName">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess"/>
        /// </param>
        /// <param name="contractIdentifier">
        /// the targeted contract
        /// </param>
        /// <param name="data">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess.Write"/>
        /// </param>
        /// <returns>Request</returns>
        /// <param name="dataEnvironmentIdentifier">
        /// the targeted contract environment
        /// </param>
        public ClientInterfaces.Request CreateDataObjectAccessWriteRequest(
            string elementName,
            string contractIdentifier,
            string dataEnvironmentIdentifier,
            string data)
        {
            // Without custom data, only ElementName and Data are set on the write request.
            return DoCreateDataObjectAccessWriteRequest(elementName, contractIdentifier, dataEnvironmentIdentifier, data, null);
        }

        /// <summary>
        /// Creates a generic request.
        /// </summary>
        /// <param name="contractIdentifier">
        /// the targeted contract
        /// </param>
        /// <param name="dataEnvironmentIdentifier">
        /// <see cref="IRequestTarget.EnvironmentIdentifier"/>
        /// </param>
        public ClientInterfaces.Request CreateRequest(string contractIdentifier, string dataEnvironmentIdentifier)
        {
            // The operation interface and method are left null on the returned request.
            return DoCreateRequest(contractIdentifier, dataEnvironmentIdentifier, null, null);
        }

        /// <summary>
        /// Creates a generic request
        /// </summary>
        /// <returns>Request</returns>
        public ClientInterfaces.Request CreateRequest()
        {
            // Contract, environment, interface and method are all null. Every field is left to be
            // filled in on the returned request.
            return DoCreateRequest(null, null, null, null);
        }

        /// <summary>
        /// Creates a generic request
        /// </summary>
        /// <param name="contractIdentifier">
        /// the targeted contract
        /// </param>
        /// <param name="dataEnvironmentIdentifier">
        /// <see cref="IRequestTarget.EnvironmentIdentifier"/>
        /// </param>
        /// <param name="interfaceName">
        /// <see cref="ServerOperation.Interface"/>
        /// </param>
        /// <param name="method">
        /// <see cref="ServerOperation.Method"/>
        /// </param>
        public ClientInterfaces.Request CreateRequest(string contractIdentifier,  string dataEnvironmentIdentifier, string interfaceName, string method)
        {
            return DoCreateRequest(contractIdentifier, dataEnvironmentIdentifier, interfaceName, method);
        }
        #endregion

        #region internal static
        /// <summary>
        /// Creates a generic request.
        /// </summary>
        /// <param name="contractIdentifier">
        /// the targeted contract
        /// </param>
        /// <param name="dataEnvironmentIdentifier">
        /// <see cref="IRequestTarget.EnvironmentIdentifier"/>
        /// </param>
        /// <param name="interfaceName">
        /// <see cref="ServerOperation.Interface"/>
        /// </param>
        /// <param name="method">
        /// <see cref="ServerOperation.Method"/>
        /// </param>
        /// <returns>Request</returns>
        internal static ClientInterfaces.Request DoCreateRequest(string contractIdentifier, string dataEnvironmentIdentifier, string interfaceName, string method)
        {
            // Built as a TransferObjects.Request, so DoExecute can use it directly without a
            // FromBaseRequest conversion.
            TransferObjects.Request request_ = new TransferObjects.Request();
            // Operation and Target are written through the IRequest view of the new request.
            IRequest requestAccess = request_;

            // operation
            requestAccess.Operation.Interface = interfaceName;
            // Values are stored as given. Null is accepted for every field and nothing is
            // validated here.
            requestAccess.Operation.Method = method;

            // target
            requestAccess.Target.ContractIdentifier = contractIdentifier;
            requestAccess.Target.EnvironmentIdentifier = dataEnvironmentIdentifier;
   
            return request_;
        }

        /// <summary>
        /// Creates an IDataObjectAccess write request
        /// </summary>
        /// <param name="elementName">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess"/>
        /// </param>
        /// <param name="contractIdentifier">
        /// the targeted contract
        /// </param>
        /// <param name="data">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess.Write"/>
        /// </param>
        /// <param name="customData">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess.Write"/>
        /// </param>
        /// <returns>Request</returns>
        /// <param name="dataEnvironmentIdentifier">
        /// the targeted contract environment
        /// </param>
        internal static ClientInterfaces.Request DoCreateDataObjectAccessWriteRequest(
           string elementName,
            string contractIdentifier,
           string dataEnvironmentIdentifier,
           string data,
           IDictionary<string, string> customData)
        {
            // The full interface name and the method name together identify the server operation
            // for a write.
            ClientInterfaces.Request request_ = DoCreateRequest(contractIdentifier, dataEnvironmentIdentifier,
                "Torderel.Sdd.Data.ClientInterfaces.IDataObjectAccess", "Write");

            // ElementName is set first. A customData entry with the key "ElementName" is set
            // later, so its value is the last one written for that key.
            request_.SetParameter("ElementName", elementName);

            if (customData != null)
            {
                // A null dictionary adds nothing. Entries are applied in the dictionary's
                // enumeration order.
                foreach (string key in customData.Keys)
                {
                    request_.SetParameter(key, customData[key]);
                }
            }

            // The payload goes into Data, not into a parameter.
            request_.Data = data;

            return request_;
        }

        /// <summary>
        /// Create an IDataObjectAccess read request
        /// </summary>
        /// <param name="elementName">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess"/>
        /// </param>
        /// <param name="contractIdentifier">
        /// the targeted contract
        /// </param>
        /// <param name="filterExpression">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess.Read"/>
        /// </param>
        /// <returns>Request</returns>
        /// <param name="dataEnvironmentIdentifier">
        /// the targeted contract environment
        /// </param>
        internal static ClientInterfaces.Request DoCreateDataObjectAccessReadRequest(
            string elementName,
            string contractIdentifier,
            string dataEnvironmentIdentifier,
            string filterExpression)
        {
            ClientInterfaces.Request request_ = DoCreateRequest(contractIdentifier, dataEnvironmentIdentifier,
                "Torderel.Sdd.Data.ClientInterfaces.IDataObjectAccess", "Read");

            request_.SetParameter("ElementName", elementName);
            // The filter is set even when it is null, and is passed on unchanged.
            request_.SetParameter("FilterExpression", filterExpression);

            return request_;
        }

        /// <summary>
        /// Creates an IDataObjectCollectionAccess read request
        /// </summary>
        /// <param name="elementName">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectCollectionAccess"/>
        /// </param>
        /// <param name="contractIdentifier">
        /// the targeted contract
        /// </param>
        /// <param name="filterExpression">
        /// <see cref="Torderel.Sdd.Data.PlugInInterfaces.IDataObjectAccess.Read"/>
        /// </param>
        /// <param name="dataEnvironmentIdentifier">
        /// the targeted contract environment
        /// </param>
        /// <returns>Request</returns>
        internal static ClientInterfaces.Request DoCreateDataObjectCollectionAccessReadRequest(
           string elementName,
           string contractIdentifier,
           string dataEnvironmentIdentifier,
           string filterExpression)
        {
            // Same parameters as the single-object read. Only the interface name differs.
            ClientInterfaces.Request request_ = DoCreateRequest(contractIdentifier, dataEnvironmentIdentifier,
                "Torderel.Sdd.Data.ClientInterfaces.IDataObjectCollectionAccess", "Read");

            request_.SetParameter("ElementName", elementName);
            request_.SetParameter("FilterExpression", filterExpression);

            return request_;
        }
        #endregion
    }
}
