// Stand-in for the vendor's Torderel.Sdd.Data.TransferObjects: the request and response as they cross to the data server, in
// an XML form of this stand-in's own (behind Converter's kind byte).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Torderel.Sdd.Data.ClientInterfaces;
using Torderel.Sdd.Data.PlugInInterfaces;

namespace Torderel.Sdd.Data.TransferObjects
{
    public class Request : ClientInterfaces.Request, IRequest
    {
        private class RequestTarget : IRequestTarget
        {
            public string ContractIdentifier { get; set; }

            public string EnvironmentIdentifier { get; set; }
        }

        private readonly ServerOperation operation = new ServerOperation();
        private readonly RequestTarget target = new RequestTarget();

        ServerOperation IRequest.Operation => operation;

        IRequestTarget IRequest.Target => target;

        public static Request FromBaseRequest(ClientInterfaces.Request request)
        {
            var result = new Request { Data = request.Data };
            foreach (var p in request.Parameters)
                result.SetParameter(p.Key, p.Value);
            return result;
        }

        public byte[] ToBinary() => Converter.Convert(new XElement("Request",
            new XElement("Operation", new XAttribute("Interface", operation.Interface ?? ""), new XAttribute("Method", operation.Method ?? "")),
            new XElement("Target", new XAttribute("Contract", target.ContractIdentifier ?? ""), new XAttribute("Environment", target.EnvironmentIdentifier ?? "")),
            Parameters.Select(p => new XElement("Parameter", new XAttribute("Name", p.Key), p.Value)),
            Data == null ? null : new XElement("Data", Data)).ToString(SaveOptions.DisableFormatting));

        public static Request FromByteArray(byte[] data)
        {
            var x = XElement.Parse(Converter.Convert(data));
            var request = new Request { Data = (string)x.Element("Data") };
            request.operation.Interface = (string)x.Element("Operation").Attribute("Interface");
            request.operation.Method = (string)x.Element("Operation").Attribute("Method");
            request.target.ContractIdentifier = (string)x.Element("Target").Attribute("Contract");
            request.target.EnvironmentIdentifier = (string)x.Element("Target").Attribute("Environment");
            foreach (var p in x.Elements("Parameter"))
                request.SetParameter((string)p.Attribute("Name"), p.Value);
            return request;
        }
    }

    public class ResponseMessage : ClientInterfaces.ResponseMessage, IResponseMessage
    {
    }

    public class Response : ClientInterfaces.Response, IResponse
    {
        public string Identifier { get; set; }

        public IResponse AsIResponse => this;

        ICollection<IResponseMessage> IResponse.Messages => Messages.Cast<IResponseMessage>().ToList();

        public byte[] ToBinary() => Converter.Convert(new XElement("Response", new XAttribute("Identifier", Identifier ?? ""),
            Messages.Select(m => new XElement("Message", new XAttribute("Id", m.Id ?? ""), new XAttribute("Type", m.MessageType ?? ""),
                new XAttribute("AdditionalInformation", m.AdditionalInformation ?? ""), m.Message)),
            Data == null ? null : new XElement("Data", Data)).ToString(SaveOptions.DisableFormatting));

        public static Response FromByteArray(byte[] data)
        {
            var x = XElement.Parse(Converter.Convert(data));
            var response = new Response { Identifier = (string)x.Attribute("Identifier"), Data = (string)x.Element("Data") };
            response.Messages.AddRange(x.Elements("Message").Select(m => new ResponseMessage
            {
                Id = (string)m.Attribute("Id"), MessageType = (string)m.Attribute("Type"), AdditionalInformation = (string)m.Attribute("AdditionalInformation"), Message = m.Value
            }));
            return response;
        }
    }
}
