using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CrmAddin.NetSuite;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using SimpleSOAPClient.Models;
using Xunit;

namespace CrmNetSuite.Tests
{
    // NetSuite (CrmAddin.NetSuite) over SuiteTalk SOAP against its stand-in (stubs/StubServers/Crm/NetSuite.cs): caller lookup, name
    // search (an employee by first and last name), a record by id, related calls and contacts, a new customer, a refused
    // token, and the envelope's header written ahead of its body.
    [Collection("App")]
    public class NetSuiteTests
    {
        private readonly App _app;
        private readonly NetSuiteAddin _addin;

        public NetSuiteTests(App app)
        {
            _app = app;
            _addin = Configure("netsuite1", "ns-token-secret");
            _addin.Load(Crm.Storage(app, "netsuite1")).Wait();
        }

        private NetSuiteAddin Configure(string id, string tokenSecret)
        {
            var addin = Crm.Create<NetSuiteAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string>
            {
                ["Account ID"] = "TSTDRV2416",
                ["Consumer key"] = "ns-consumer-key",
                ["Consumer secret"] = "ns-consumer-secret",
                ["Token ID"] = "ns-token-id",
                ["Token secret"] = tokenSecret,
            });
            return addin;
        }

        private AddressBookRecord[] Search(SearchParameters p)
        {
            p.Count = 20;
            return _addin.Search(p).Result;
        }

        private static PhoneNumber Number(string tel) => AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420));

        [Fact]
        public void FindsTheCallerByNumber()
        {
            var caller = Assert.Single(Search(new SearchParameters { TelephoneNumber = Number("+1 415 555 0101") }));

            Assert.Equal("Customer:101", caller.Id);
            Assert.Equal("Harbour Freight Ltd", caller.CompanyName);
            Assert.Equal("San Francisco", caller.City);
        }

        [Fact]
        public void SearchesByNameAndShowsARecordById()
        {
            var lindqvist = Search(new SearchParameters { Names = new[] { "Lindqvist" } });
            var osei = Assert.Single(Search(new SearchParameters { Names = new[] { "Osei" } }));
            var byId = Assert.Single(Search(new SearchParameters { Id = "Vendor:301" }));

            Assert.Equal("Ms Nora Lindqvist", Assert.Single(lindqvist).ContactName);
            Assert.Equal("Contact:201", osei.Id);
            Assert.Equal("Harbour Freight Ltd", osei.CompanyName);
            Assert.Equal("Bright Paper Supplies", byId.CompanyName);
        }

        [Fact]
        public void SearchesAnEmployeeByFirstAndLastName()
        {
            Assert.Equal("Employee:501", Assert.Single(Search(new SearchParameters { Names = new[] { "Sam", "Reyes" } })).Id);
            Assert.Equal("Employee:501", Assert.Single(Search(new SearchParameters { Names = new[] { "Sam" } })).Id);
            Assert.Empty(Search(new SearchParameters { Names = new[] { "Sam", "Smith" } }));
        }

        [Fact]
        public void WritesTheSoapHeaderBeforeTheBody()
        {
            var xml = MonoSoapEnvelopeSerializationProvider.Instance.ToXmlString(new SoapEnvelope
            {
                Header = new SoapEnvelopeHeader { Headers = new[] { new XElement("tokenPassport") } },
                Body = new SoapEnvelopeBody { Value = new XElement("search") }
            });

            Assert.Equal(new[] { "Header", "Body" }, XElement.Parse(xml).Elements().Select(e => e.Name.LocalName));
        }

        [Fact]
        public void ShowsRelatedCallsAndContacts()
        {
            var customer = Search(new SearchParameters { Id = "Customer:101" }).Single();
            var types = customer.Type.RelatedDataRecordTypes.Where(t => t.Id == "Call" || t.Id == "Contact").ToArray();

            var related = _addin.GetRelatedData(customer, types, 0, 10).Result.Cast<RelatedDataRecord>().ToArray();

            Assert.Equal(new[] { "Delivery delays", "Quarterly review" }, related.Where(r => r.Type.Id == "Call").Select(r => r.Title).OrderBy(s => s));
            Assert.Equal(new[] { "Contact:201", "Contact:202" }, related.Where(r => r.Type.Id == "Contact").Select(r => r.Id).OrderBy(s => s));
        }

        [Fact]
        public void AddsACustomer()
        {
            var digits = new Random().Next(1000000, 9999999).ToString();
            var record = _addin.CreateEmptyRecord("Customer");
            record.SetValue(FieldWellKnownName.ContactName, "Mr Tom Abara");
            record.SetValue(FieldWellKnownName.Phone, "+1 646 " + digits);
            record.SetValue(FieldWellKnownName.City, "Boston");

            var saved = _addin.Save(record).Result;
            var found = Assert.Single(Search(new SearchParameters { TelephoneNumber = Number("+1 646 " + digits) }));

            Assert.StartsWith("Customer:", saved.Id);
            Assert.Equal(saved.Id, found.Id);
            Assert.Equal("Mr Tom Abara", found.ContactName);
            Assert.Equal("Boston", found.City);
        }

        [Fact]
        public void RefusesAWrongTokenSecret()
        {
            var addin = Configure("netsuite2", "not-the-secret");

            var e = Crm.Error(() => addin.Load(Crm.Storage(_app, "netsuite2")).Wait());

            Assert.IsType<SuiteTalkException>(e);
            Assert.Equal("Invalid login attempt.", e.Message);
        }
    }
}
