/*
 * Turns SimpleSOAPClient envelopes into XML text and back by way of parallel classes that hold
 * body and header content as XmlElement, which XmlSerializer reads and writes. Outgoing, each
 * XElement is loaded into its own XmlDocument, and the result is serialized with the internal
 * provider's writer settings and namespaces. Incoming, the XML is deserialized, and each
 * XmlElement's OuterXml is parsed back into an XElement. Failures in either direction come back
 * wrapped in the library's serialization exceptions.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SimpleSOAPClient;
using SimpleSOAPClient.Exceptions;
using SimpleSOAPClient.Models;

namespace CrmAddin.NetSuite
{
	/// <summary>
	/// Mono-compatible SOAP envelope serialization provider.
	/// </summary>
	public class MonoSoapEnvelopeSerializationProvider : ISoapEnvelopeSerializationProvider
	{
		/// <summary>
		/// A shared instance. The class keeps no per-call state.
		/// </summary>
		public static readonly MonoSoapEnvelopeSerializationProvider Instance = new MonoSoapEnvelopeSerializationProvider();

		/// <summary>
		/// Supplies only XmlWriterSettings and XmlSerializerNamespaces here; its own serialization
		/// methods are not called.
		/// </summary>
		public SoapEnvelopeSerializationProvider InternalProvider { get; } = new SoapEnvelopeSerializationProvider();

		public string ToXmlString(SoapEnvelope envelope)
		{
			// A null envelope gives null rather than an exception.
			if (envelope == null) return null;

			var monoEnvelope = new MonoSoapEnvelope
			{
				Body = ToMonoSoapEnvelopeBody(envelope.Body),
				Header = ToMonoSoapEnvelopeHeader(envelope.Header)
			};

			try
			{
				using (var swWriter = new StringWriter())
				using (var xmlWriter = XmlWriter.Create(swWriter, InternalProvider.XmlWriterSettings))
				{
					var serializer = new XmlSerializer(typeof(MonoSoapEnvelope));
					serializer.Serialize(xmlWriter, monoEnvelope, InternalProvider.XmlSerializerNamespaces);
					return swWriter.ToString();
				}
			}
			catch (Exception ex)
			{
				// Any failure, including in XmlSerializer construction, is rethrown with the
				// source envelope attached.
				throw new SoapEnvelopeSerializationException(envelope, ex);
			}
		}

		public SoapEnvelope ToSoapEnvelope(string xml)
		{
			// Null, empty or whitespace-only input returns null without parsing.
			if (string.IsNullOrWhiteSpace(xml)) return null;

			try
			{
				using (var sr = new StringReader(xml))
				{
					var serializer = new XmlSerializer(typeof(MonoSoapEnvelope));
					var monoEnvelope = (MonoSoapEnvelope)serializer.Deserialize(sr);

					return monoEnvelope == null
						? null
						: new SoapEnvelope
						{
							Body = ToSoapEnvelopeBody(monoEnvelope.Body),
							Header = ToSoapEnvelopeHeader(monoEnvelope.Header)
						};
				}
			}
			catch (Exception ex)
			{
				throw new SoapEnvelopeDeserializationException(xml, ex);
			}
		}

		private static MonoSoapEnvelopeBody ToMonoSoapEnvelopeBody(SoapEnvelopeBody body)
		{
			if (body == null) return null;
			var mono = new MonoSoapEnvelopeBody();

			// A body without a value still maps to an empty body object, not null.
			if (body.Value == null) return mono;

			// Reading the XElement into a fresh XmlDocument yields an equivalent XmlElement as its
			// DocumentElement.
			using (var monoReader = body.Value.CreateReader())
			{
				var xMonoValue = new XmlDocument();
				xMonoValue.Load(monoReader);
				mono.Value = xMonoValue.DocumentElement;
			}

			return mono;
		}

		private static MonoSoapEnvelopeHeader ToMonoSoapEnvelopeHeader(SoapEnvelopeHeader header)
		{
			if (header == null) return null;
			var mono = new MonoSoapEnvelopeHeader();

			if (header.Headers == null)
			{
				mono.Headers = null;
				return mono;
			}

			// The array keeps the source length and order. A null header entry throws, and
			// ToXmlString wraps the error.
			mono.Headers = new XmlElement[header.Headers.Length];

			for (var index = 0; index < mono.Headers.Length; index++)
			{
				using (var monoReader = header.Headers[index].CreateReader())
				{
					var xMonoValue = new XmlDocument();
					xMonoValue.Load(monoReader);
					mono.Headers[index] = xMonoValue.DocumentElement;
				}
			}

			return mono;
		}

		private static SoapEnvelopeBody ToSoapEnvelopeBody(MonoSoapEnvelopeBody monoBody)
		{
			if (monoBody == null) return null;
			// Reparsing OuterXml gives an XElement that does not depend on the deserialized
			// XmlDocument.
			return new SoapEnvelopeBody
			{
				Value = monoBody.Value == null ? null : XElement.Parse(monoBody.Value.OuterXml)
			};
		}

		private static SoapEnvelopeHeader ToSoapEnvelopeHeader(MonoSoapEnvelopeHeader monoHeader)
		{
			if (monoHeader == null) return null;
			var h = new SoapEnvelopeHeader();

			if (monoHeader.Headers == null)
			{
				h.Headers = null;
				return h;
			}

			h.Headers = new XElement[monoHeader.Headers.Length];
			for (var i = 0; i < monoHeader.Headers.Length; i++)
			{
				h.Headers[i] = XElement.Parse(monoHeader.Headers[i].OuterXml);
			}

			return h;
		}
	}

	/// <summary>
	/// Root SOAP envelope type.
	/// </summary>
	[XmlRoot("Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
	public class MonoSoapEnvelope
	{
		/// <summary>
		/// Order puts Header ahead of Body, as SOAP requires, whatever the order of these
		/// properties.
		/// </summary>
		[XmlElement("Body", Order = 2)]
		public MonoSoapEnvelopeBody Body { get; set; }

		[XmlElement("Header", Order = 1)]
		public MonoSoapEnvelopeHeader Header { get; set; }
	}

	public class MonoSoapEnvelopeBody
	{
		/// <summary>
		/// XmlAnyElement lets an element of any name or namespace fill this property.
		/// </summary>
		[XmlAnyElement]
		public XmlElement Value { get; set; }
	}

	public class MonoSoapEnvelopeHeader
	{
		/// <summary>
		/// As an array, this collects every child element of Header in document order.
		/// </summary>
		[XmlAnyElement]
		public XmlElement[] Headers { get; set; }
	}
}
