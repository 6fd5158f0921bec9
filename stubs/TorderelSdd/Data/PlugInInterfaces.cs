// Stand-in for the vendor's Torderel.Sdd.Data.PlugInInterfaces: the request and response views and the exception translator.
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.Sdd.Data.ClientInterfaces;

namespace Torderel.Sdd.Data.PlugInInterfaces
{
    public interface IRequest
    {
        ServerOperation Operation { get; }

        IRequestTarget Target { get; }
    }

    // The server interface and method a request calls.
    public class ServerOperation
    {
        public string Interface { get; set; }

        public string Method { get; set; }
    }

    // The contract and data environment a request is meant for.
    public interface IRequestTarget
    {
        string ContractIdentifier { get; set; }

        string EnvironmentIdentifier { get; set; }
    }

    public interface IResponse
    {
        string Identifier { get; }

        ICollection<IResponseMessage> Messages { get; }
    }

    public interface IResponseMessage
    {
        string MessageType { get; }
    }

    public interface IExceptionTranslator
    {
        Exception Translate(List<ServiceException> exceptions);
    }

    // The default translation: the first error of a response stands for it.
    public class FrameworkExceptionTranslator : IExceptionTranslator
    {
        public Exception Translate(List<ServiceException> exceptions) => exceptions.First();
    }
}
