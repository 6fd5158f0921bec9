/*
 * Wraps a legacy CRM add-in that is reached through a WindowsLegacyClient. The constructor creates
 * the add-in by sending a CreateRequest, and every later operation sends another request object
 * and usually parses an XML string reply. Search, the cache cursor and contact lookups turn reply
 * elements into AddressBookRecord objects through GetAddressBookRecord and GetFields. Hook and
 * call changes become XML packets sent as DeviceEvents, and _knownCalls carries per-call state
 * from one call event to the next. Action names are translated one way in MakeAction and back
 * again in DoAction. Failed replies go through the EnsureDbResultSuccess helpers, which throw
 * LegacyAddinException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Legacy
{
    /// <summary>
    /// Owns the client connection for its whole lifetime, and Dispose releases it. None of the
    /// members guard against concurrent calls, including the shared _knownCalls and _cacheCount
    /// state.
    /// </summary>
    internal class Shim : IDisposable
    {
        /// <summary>
        /// Created in the constructor and used for every request. Requests return object, so each
        /// caller casts or type-tests the reply itself.
        /// </summary>
        private readonly WindowsLegacyClient _server;
        private readonly LegacyAddin _host;
        /// <summary>
        /// Counts the records returned since the last CacheStart and is used only for progress
        /// logging.
        /// </summary>
        private int _cacheCount = 0;

        /// <summary>
        /// Keyed by call id. An entry lives from the first ConnectionEvent that lists the call
        /// until the first event that no longer lists it.
        /// </summary>
        private readonly Dictionary<string, LegacyCallInfo> _knownCalls = new Dictionary<string, LegacyCallInfo>();

        /// <summary>
        /// Built lazily by ActionIcons and never rebuilt once set.
        /// </summary>
        private ImageSet _actionIcons;

        private ImageSet _icons;
        /// <summary>
        /// Fetched lazily from the add-in as 16- and 32-pixel pictures. A failed fetch is logged
        /// and skipped, so the set may hold one size or none. It is cached even when empty and is
        /// not retried.
        /// </summary>
        private ImageSet Icons
        {
            get {
                if (_icons == null) {
                    _icons = new ImageSet();
                    foreach (string name in new[] { "ICON16", "ICON32" }) {
                        try {
                            byte[] data = _server.Send(new GetPictureRequest { Picture = name }) as byte[];
                            if (data != null) {
                                RawImage rawImage = new RawImage(data);
                                // The requested name decides the size slot, so ICON16 goes into
                                // 16×16 and any other name into 32×32.
                                _icons = _icons.WithImage(name == "ICON16" ? new UcSizeF(16, 16) : new UcSizeF(32, 32), rawImage);
                            }
                        } catch (Exception ex) {
                            Logger.Exception(ex, nameof(Icons));
                        }
                    }
                }

                return _icons;
            }
        }

        internal string AssemblyName { get; private set; }

        internal string TypeName { get; private set; }

        internal Shim(string assemblyName, string typeName, LegacyAddin host)
        {
            _host = host;
            _server = new WindowsLegacyClient();
            // Creation fails unless the reply is exactly the string "OK". An Exception reply is
            // rethrown with its type and message. Any other value, such as null, gets the generic
            // message.
            object result = _server.Send(new CreateRequest { AssemblyName = assemblyName, TypeName = typeName });
            if (result is Exception ex) {
                throw new LegacyAddinException("Creating legacy addin failed with " + ex.GetType().Name + ": " + ex.Message, ex);
            }
            if (!"OK".Equals(result)) {
                throw new LegacyAddinException("Failed to create legacy addin. Check the logs for further details.");
            }
            AssemblyName = assemblyName;
            TypeName = typeName;
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        /// <summary>
        /// Any failure while asking or converting is logged and reads as false, so callers never
        /// see an exception from this property.
        /// </summary>
        internal bool IsResidential
        {
            get {
                try {
                    object result = _server.Send(new GetPropertyRequest { Property = "RESIDENTIAL" });
                    // A bool reply is used as is. A string reply is matched case-insensitively
                    // against the listed tokens, so "yes" becomes "YES" and is true, while "0" is
                    // false. Any other type goes through Convert.ToBoolean.
                    if (result is bool b) {
                        return b;
                    }
                    if (result is string response) {
                        return Enumerable.Contains(new[] { "1", "YES", "TRUE", "ON", "Y" }, Convert.ToString(response, CultureInfo.InvariantCulture).ToUpperInvariant());
                    }

                    return Convert.ToBoolean(result, CultureInfo.InvariantCulture);
                } catch (Exception ex) {
                    Logger.Exception(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// The cast throws if the add-in answers with anything other than a string or null.
        /// </summary>
        internal string GetName() => (string)_server.Send(new GetPropertyRequest { Property = "NAME" });

        /// <summary>
        /// Returns the add-in's reply only when it is XML whose Result element says Success.
        /// Otherwise the caller keeps the config it passed in.
        /// </summary>
        internal string Configure(string config)
        {
            object result = _server.Send(new ConfigureRequest { Config = config });
            // An Exception reply is shown to the user and then falls through, so the original
            // config is returned.
            if (result is Exception ex) {
                MessageBox.Show(ex.ToString(), "Critical error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            // A string reply that is not well-formed XML makes XElement.Parse throw out of this
            // method.
            if (result is string configResponse && IsSuccess(XElement.Parse(configResponse))) {
                return configResponse;
            }

            return config;
        }

        internal void Load(string config)
        {
            // Initialize must succeed before Load is sent. A failure throws, and the exception
            // carries "Load" as the operation name through CallerMemberName.
            EnsureDbResultSuccess((string)_server.Send(new InitializeRequest { Config = config }));
            EnsureDbResultSuccess((string)_server.Send(new LoadRequest()));
        }

        internal void Unload() => EnsureDbResultSuccess((string)_server.Send(new UnloadRequest()));

        /// <summary>
        /// This is an iterator, so nothing is sent to the add-in until the result is enumerated.
        /// Each new enumeration sends the search again.
        /// </summary>
        internal IEnumerable<AddressBookRecord> Search(SearchParameters search)
        {
            // Null name, place or other lists become empty elements. MaxRows asks for Offset +
            // Count rows so the paging can be done locally below. For example, Offset 20 and Count
            // 10 request 30 rows.
            XDocument filter = new XDocument(
                new XElement("dbFilter",
                    new XElement("Who", string.Join(" ", search.Names ?? Enumerable.Empty<string>())),
                    new XElement("Where", string.Join(" ", search.Places ?? Enumerable.Empty<string>())),
                    new XElement("What", string.Join(" ", search.Others ?? Enumerable.Empty<string>())),
                    new XElement("Email", search.EmailAddress),
                    new XElement("MaxRows", search.Count + search.Offset)
                )
            );

            // Telephone criteria are added only when a number is given. A missing formatting area
            // or country leaves the country-related elements empty.
            if (search.TelephoneNumber != null) {
                Country country = search.TelephoneNumber.FormattingArea?.Country;
                filter.Document.Root!.Add(
                    new XElement("Telephone", search.TelephoneNumber?.DialString),
                    new XElement("CountryCallingCode", country?.PhoneCode),
                    new XElement("InternationalAccess", country?.IntAccess),
                    new XElement("StdAccess", country?.StdAccess)
                );
            }
            
            XElement xml = XElement.Parse((string)_server.Send(new SearchRequest { Filter = filter.ToString() }));
            // A NoData reply, or a DataError with "No results", yields an empty sequence instead
            // of throwing.
            EnsureDbResultSuccessOrNoData(xml);
            // Drops the first Offset entities and keeps the next Count. With the example above,
            // rows 21 to 30 of the 30 requested are returned.
            IEnumerable<XElement> entities = CaseInsensitiveElement(xml, "Entities")?.Elements()?.Skip(search.Offset)?.Take(search.Count) ?? Enumerable.Empty<XElement>();
            foreach (XElement record in entities) {
                AddressBookRecord addressBookRecord = GetAddressBookRecord(record);
                yield return addressBookRecord;
            }
        }

        internal void HookStateEvent(HookStateChangedEventModel hookstateChanged)
        {
            // The enum name is placed straight into the packet text without XML escaping.
            string state = hookstateChanged.HookState.ToString();
            _server.Send(new DeviceEvent { Packet = "<packet><Event>StateUpdate</Event><State>" + state + "</State></packet>" });
        }

        /// <summary>
        /// Each event lists the current calls. Listed calls are updated and reported as
        /// CONNECTIONUPDATE, and known calls missing from the list are reported as CONNECTIONREMOVE
        /// and forgotten.
        /// </summary>
        internal void ConnectionEvent(CallsChangedEventModel.CallsChangedModel callsChanged)
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;

            foreach (MergedCallModel call in callsChanged.Calls) {
                bool known = _knownCalls.ContainsKey(call.Id);
                if (!known) {
                    // A new call starts as Missed unless it is already Connected. Its Call is the
                    // current model, so it is reported with LastState None.
                    _knownCalls.Add(call.Id, new LegacyCallInfo {
                        Call = call,
                        Missed = call.CallState != CallState.Connected,
                        LastState = CallState.None
                    });
                }

                // LastState is read from the call stored on the previous event, before Call is
                // replaced below. So LastState ends up as the previous state and State carries the
                // new one, which lets the plug-in see the transition. A call seen for the first
                // time has no previous event and keeps Invalid.
                CallState state = _knownCalls[call.Id].Call?.CallState ?? CallState.None;
                if (known && state != _knownCalls[call.Id].LastState) {
                    _knownCalls[call.Id].LastState = state;
                }

                // Adds the time since LastRinging to DurationRinging. LastRinging is only set
                // while the call is Held or HeldXfer, so the total grows across events spent in
                // those states.
                if (_knownCalls[call.Id].LastRinging != null) {
                    _knownCalls[call.Id].DurationRinging += now - _knownCalls[call.Id].LastRinging.Value;
                }

                // Restarts the timer at this event when the call is now Held or HeldXfer, and
                // clears it otherwise so the next event adds nothing.
                if (!new[] { CallState.HeldXfer, CallState.Held }.Contains(call.CallState)) {
                    _knownCalls[call.Id].LastRinging = null;
                } else {
                    _knownCalls[call.Id].LastRinging = now;
                }

                // Uses the Duration of the model stored on the previous event, because Call is
                // replaced only on the next line. For a new call, both are the same model.
                _knownCalls[call.Id].DurationOther = _knownCalls[call.Id].Call.Duration - _knownCalls[call.Id].DurationRinging;
                _knownCalls[call.Id].Call = call;

                // Once the call is seen Connected, Missed is cleared for good. A call that never
                // connects stays Missed until it is removed.
                if (_knownCalls[call.Id].Missed) {
                    if (call.CallState == CallState.Connected || call.CallState == CallState.Connected) {
                        _knownCalls[call.Id].Missed = false;
                    }
                }

                // The owner contact supplies the Device number and the Contact block of every
                // packet.
                _server.Send(new DeviceEvent {Packet = GetConnectionEventString("CONNECTIONUPDATE", _knownCalls[call.Id], _host.AddinHost.OwnerContactInt)});
            }

            // ToList takes a snapshot of the ids to remove, because the dictionary is changed
            // inside the loop. The removal packet still carries the last stored state of the call.
            foreach (string id in _knownCalls.Keys.Where(id => !callsChanged.Calls.Any(mc => mc.Id == id)).ToList()) {
                _server.Send(new DeviceEvent { Packet = GetConnectionEventString("CONNECTIONREMOVE", _knownCalls[id], _host.AddinHost.OwnerContactInt) });
                _knownCalls.Remove(id);
            }
        }

        /// <summary>
        /// A null contact gives an Id element holding an empty string.
        /// </summary>
        private static XElement GetLegacyContactDataPacket(ContactModel contact) =>
            new XElement("Contact",
                new XElement("Id", contact?.Id ?? "")
            );

        /// <summary>
        /// Swaps the country's international access prefix for "+". For example, with an access
        /// prefix of "00", "004412345" becomes "+4412345". With no area, an empty prefix, a null
        /// tel or a non-matching tel, the input is returned unchanged.
        /// </summary>
        private static string ReplaceIntlPrefixWithPlus(string tel, PhoneNumberModel number)
        {
            Area area = number?.GetFormattingArea();
            if (area != null) {
                string intlAccessPrefix = area.Country?.IntAccess ?? "";
                if (!String.IsNullOrEmpty(intlAccessPrefix) && tel?.StartsWith(intlAccessPrefix, StringComparison.Ordinal) == true) {
                    return "+" + tel.Substring(intlAccessPrefix.Length);
                }
            }

            return tel;
        }

        /// <summary>
        /// Builds the VarsXml sent with call-related actions. Direction is the first letter of the
        /// enum name. Missed is "0" for completed calls and empty otherwise.
        /// </summary>
        private static string GetCallActivityString(CallActivityObject call) => new XElement("xml",
            new XElement("Call",
                new XElement("Id", call.CallId),
                new XElement("Start", call.Start),
                new XElement("DurationTotal", (int)call.Duration.TotalSeconds),
                new XElement("External", call.Direction == CallDirection.Internal ? "0" : "1"),
                new XElement("CallerContact", new XElement("Tel", call.Caller?.DisplayTel)),
                new XElement("CalledContact", new XElement("Tel", call.Called?.DisplayTel))
            ),
            new XElement("State", call.Completed ? "Completed" : ""),
            new XElement("Completed", call.Completed ? "1" : "0"),
            new XElement("Subject", call.Subject),
            new XElement("Description", call.Description),
            new XElement("Direction", call.Direction.ToString().Substring(0, 1)),
            new XElement("CallId", call.CallId),
            new XElement("Missed", call.Completed ? "0" : "")
        ).ToString();

        /// <summary>
        /// Returns an empty string when there is no call. Otherwise it wraps the event elements in
        /// a packet root.
        /// </summary>
        private static string GetConnectionEventString(string eventName, LegacyCallInfo callInfo, ContactModel ownerContact)
        {
            if (callInfo?.Call == null) {
                return "";
            }

            return new XDocument(
                new XElement("packet",
                    GetLegacyConnectionEventPacket(eventName, callInfo, ownerContact)
                )
            ).ToString();
        }
            
        /// <summary>
        /// Id, HostId, ConnectionId and CallId all carry the same call id. The owner contact is
        /// reported both as the Device number and as the Contact block.
        /// </summary>
        private static XElement[] GetLegacyConnectionEventPacket(string eventName, LegacyCallInfo callInfo, ContactModel ownerContact)
        {
            MergedCallModel call = callInfo?.Call;
            if (call == null) {
                return [];
            }

            return new[] {
                new XElement("Event", eventName),
                new XElement("Id", call.Id),
                new XElement("HostId", call.Id),
                new XElement("ConnectionId", call.Id),
                new XElement("CallId", call.Id),
                new XElement("Start", call.StartTimeUtc),
                new XElement("DurationTotal", (int)call.Duration.TotalSeconds),
                new XElement("State", GetLegacyCallState(call.CallState)),
                new XElement("LastState", GetLegacyCallState(callInfo.LastState)),
                new XElement("Completed", call.Completed ? "1" : "0"),
                new XElement("Missed", callInfo.Missed ? "1" : "0"),
                new XElement("Direction", GetLegacyDirection(call.Direction)),
                new XElement("External", call.Direction == CallDirection.Internal ? "0" : "1"),
                new XElement("Device", ReplaceIntlPrefixWithPlus(ownerContact.DialString, ownerContact.Number)),
                new XElement("Contact", GetLegacyContactPacket(ownerContact)),
                new XElement("Call", GetLegacyCallPacket(callInfo))
            };
        }

        /// <summary>
        /// _StateTime is the time the packet is built, not a time taken from the call. Durations
        /// are whole seconds, with fractions truncated by the int cast.
        /// </summary>
        private static XElement[] GetLegacyCallPacket(LegacyCallInfo callInfo)
        {
            MergedCallModel call = callInfo?.Call;
            if (call == null) {
                return [];
            }

            return new[] {
                new XElement("_StateTime", DateTime.UtcNow),
                new XElement("Id", call.Id),
                new XElement("Start", call.StartTimeUtc),
                new XElement("DurationTotal", (int)call.Duration.TotalSeconds),
                new XElement("Missed", callInfo.Missed ? "1" : "0"),
                new XElement("State", GetLegacyCallState(call.CallState)),
                new XElement("External", call.Direction == CallDirection.Internal ? "0" : "1"),
                new XElement("Direction", GetLegacyDirection(call.Direction)),
                new XElement("DurationOther", (int)callInfo.DurationOther.TotalSeconds),
                new XElement("DurationRinging", (int)callInfo.DurationRinging.TotalSeconds),
                new XElement("CalledContact", GetLegacyContactPacket(call.CalledContact)),
                new XElement("CallerContact", GetLegacyContactPacket(call.CallerContact))
            };
        }

        /// <summary>
        /// A null contact gives an empty array, which leaves the surrounding element empty. Name
        /// joins first and last name and trims, so a missing first name leaves no leading space.
        /// </summary>
        private static XElement[] GetLegacyContactPacket(ContactModel contact)
        {
            if (contact == null) {
                return [];
            }

            return new[] {
                new XElement("Id", contact.Id),
                new XElement("ForeignId", ""),
                new XElement("Name", (contact.FirstName + " " + contact.LastName).Trim()),
                new XElement("DisplayName", contact.DisplayName),
                new XElement("Tel", ReplaceIntlPrefixWithPlus(contact.DialString, contact.Number)),
                new XElement("DisplayTel", contact.DisplayTel),
                new XElement("Location", GetLegacyLocationPacket(contact.Number)),
                new XElement("Data", GetLegacyContactDataPacket(contact))
            };
        }

        /// <summary>
        /// No location data is produced when the number cannot be turned into a PhoneNumber. Flags
        /// are written as "1" or "0", and a missing area counts as "0".
        /// </summary>
        private static XElement[] GetLegacyLocationPacket(PhoneNumberModel number)
        {
            PhoneNumber num = number?.ToPhoneNumber();
            if (num == null) {
                return [];
            }

            Area area = num.Area;
            return new[] {
                new XElement("Mobile", area?.Mobile == true ? "1" : "0"),
                new XElement("NonGeographic", area?.NonGeographic == true ? "1" : "0"),
                new XElement("Valid", num.IsValid ? "1" : "0"),
                new XElement("DisplayName", num.DisplayName),
                new XElement("Country", GetLegacyLocationCountryPacket(area?.Country)),
                new XElement("Area", GetLegacyLocationAreaPacket(area)),
                new XElement("TimeZone", GetLegacyLocationTimeZonePacket(area?.TimeZone))
            };
        }

        /// <summary>
        /// GmtOffset is in hours and is written as a TimeSpan string. For example, 5.5 gives
        /// "05:30:00" and -3 gives "-03:00:00".
        /// </summary>
        private static object GetLegacyLocationTimeZonePacket(IXRIRIX.Common.Localization.TimeZone tz)
        {
            if (tz == null) {
                return new XElement[] { };
            }

            return new[] {
                new XElement("Code", tz.Code),
                new XElement("Name", tz.Name),
                new XElement("GmtOffset", TimeSpan.FromHours(tz.GmtOffset).ToString())
            };
        }

        private static object GetLegacyLocationAreaPacket(Area area)
        {
            if (area == null) {
                return new XElement[] { };
            }

            // Name goes through the TranslatedString conversion, while LocalName takes area.Name
            // as it stands.
            return new[] {
                new XElement("Code", area.Code),
                new XElement("Name", (TranslatedString)area.Name),
                new XElement("LocalName", area.Name),
                new XElement("Mobile", area.Mobile ? "1" : "0"),
                new XElement("NonGeographic", area.NonGeographic ? "1" : "0"),
            };
        }

        private static XElement[] GetLegacyLocationCountryPacket(Country country)
        {
            if (country == null) {
                return [];
            }

            // Code and CountryCode both carry the phone code, and LanguageCode carries the
            // two-letter code.
            return new[] {
                new XElement("Code", country.PhoneCode),
                new XElement("Name", country.Name),
                new XElement("LocalName", country.LocalName),
                new XElement("InternationalAccess", country.IntAccess),
                new XElement("StdAccess", country.StdAccess),
                new XElement("CountryCode", country.PhoneCode),
                new XElement("LanguageCode", country.TwoLetterCode)
            };
        }

        /// <summary>
        /// Only Incoming and Outgoing have letters. Every other direction becomes an empty string.
        /// </summary>
        private static string GetLegacyDirection(CallDirection direction)
        {
            if (CallDirection.Incoming == direction) {
                return "I";
            }

            if (CallDirection.Outgoing == direction) {
                return "O";
            }

            return "";
        }

        /// <summary>
        /// Every state is its enum name in upper case, so Held becomes "HELD".
        /// </summary>
        private static string GetLegacyCallState(CallState state)
        {
            if (CallState.Disconnected == state) {
                return "DISCONNECTED";
            }

            return state.ToString().ToUpperInvariant();
        }

        /// <summary>
        /// Resets the progress counter before the add-in starts its cache pass. The returned cursor
        /// holds this Shim and the parameters.
        /// </summary>
        internal LegacyCacheCursor CacheStart(CursorParameters parameters)
        {
            _cacheCount = 0;
            EnsureDbResultSuccess(XElement.Parse((string)_server.Send(new CacheStartRequest())));
            return new LegacyCacheCursor(this, parameters);
        }

        /// <summary>
        /// Each call fetches one record. A reply with Eof "1" ends the pass with null, and any
        /// failure throws before Eof is checked.
        /// </summary>
        internal CursorOperation CacheRecord()
        {
            XElement xml = XElement.Parse((string)_server.Send(new CacheRecordRequest()));
            EnsureDbResultSuccess(xml);

            if ("1".Equals(xml.Element("Eof")?.Value ?? "", StringComparison.Ordinal)) {
                Logger.Info($"Legacy cache finished. {_cacheCount} records returned");
                return null;
            } else {
                // The test is made before the increment, so progress is logged at the 1st, 101st,
                // 201st record, and so on.
                if (_cacheCount++ % 100 == 0) {
                    Logger.Debug($"Legacy cache progress: {_cacheCount} records");
                }

                return new CursorOperation(CursorOperationType.Added, GetAddressBookRecord(xml));
            }
        }

        internal void CacheStop() => EnsureDbResultSuccess((string)_server.Send(new CacheStopRequest()));

        /// <summary>
        /// Fetches one record by id. A failed reply throws through EnsureDbResultSuccess instead of
        /// returning null.
        /// </summary>
        internal AddressBookRecord GetContactData(string id)
        {
            XElement xml = XElement.Parse((string)_server.Send(new GetContactDataRequest { Id = id }));
            EnsureDbResultSuccess(xml);
            return GetAddressBookRecord(xml);
        }

        /// <summary>
        /// Every record uses the host's first record type. A record without an Id gets a freshly
        /// generated LEGACY-GUID id, so the same record gets a different id on each fetch.
        /// GetActions recognises that prefix.
        /// </summary>
        private AddressBookRecord GetAddressBookRecord(XElement record)
        {
            string id = (string)CaseInsensitiveElement(record, "Id");
            if (String.IsNullOrEmpty(id)) {
                id = string.Format("LEGACY-GUID::{0}", Guid.NewGuid());
                Logger.Error("Legacy record has no id. Faking it as '" + id + "'.");
            }
            return new AddressBookRecord(_host.RecordTypes.First(), id, GetFields(record).ToArray());
        }

        /// <summary>
        /// Only direct children are examined. Address and Telephone are handled specially, other
        /// leaf elements become fields, and any other element with children is ignored.
        /// </summary>
        private IEnumerable<AddressBookField> GetFields(XElement packet)
        {
            // Keys are upper case and element names are upper-cased before lookup, so matching
            // ignores case.
            Dictionary<string, AddressBookFieldDescriptor> descriptors = new Dictionary<string, AddressBookFieldDescriptor> {
                { "TOWN", AddressBookFieldDescriptor.City },
                { "COUNTRY", AddressBookFieldDescriptor.Country },
                { "COUNTY", AddressBookFieldDescriptor.State },
                { "STREET", AddressBookFieldDescriptor.Street },
                { "POSTALCODE", AddressBookFieldDescriptor.PostalCode },
                { "COMPANYNAME", AddressBookFieldDescriptor.CompanyName },
                { "CONTACTNAME", AddressBookFieldDescriptor.ContactName },
                { "CONTACTTYPE", AddressBookFieldDescriptor.ContactType },
                { "EMAIL", AddressBookFieldDescriptor.Email },
                { "NOTES", AddressBookFieldDescriptor.Notes },
                { "PHOTO", AddressBookFieldDescriptor.Picture },
                { "WEB", AddressBookFieldDescriptor.Website }
            };

            List<AddressBookField> result = new List<AddressBookField>();
            foreach (XElement descendant in packet.Elements()) {
                if ("Address".Equals(descendant.Name.LocalName, StringComparison.OrdinalIgnoreCase)) {
                    // Takes the Business block, or else the first child block, and keeps only the
                    // fields whose names are in the table. Unknown address parts are dropped.
                    foreach (XElement addressField in (CaseInsensitiveElement(descendant, "Business") ?? descendant.Elements().FirstOrDefault())?.Elements() ?? Enumerable.Empty<XElement>()) {
                        if (descriptors.ContainsKey(addressField.Name.LocalName.ToUpperInvariant())) {
                            result.Add(new AddressBookField(descriptors[addressField.Name.LocalName.ToUpperInvariant()], addressField.Value));
                        }
                    }
                } else if ("Telephone".Equals(descendant.Name.LocalName, StringComparison.OrdinalIgnoreCase)) {
                    foreach (XElement phone in descendant.Elements()) {
                        // Each telephone child becomes its own phone field, labelled with the
                        // element name, so several numbers can appear on one record.
                        AddressBookFieldDescriptor d = new AddressBookFieldDescriptor(AddressBookFieldDescriptor.Phone.Id, FieldType.Phone, FieldWellKnownName.Phone, phone.Name.LocalName, int.MaxValue);
                        result.Add(new AddressBookField(d, phone.Value));
                    }
                } else {
                    if (!descendant.HasElements) {
                        if (descriptors.TryGetValue(descendant.Name.LocalName.ToUpperInvariant(), out AddressBookFieldDescriptor fieldDescriptor)) {
                            if (FieldWellKnownName.Custom != fieldDescriptor.WellKnownName) { //Ignore delete field from the address book record.
                                if (FieldWellKnownName.Picture == fieldDescriptor.WellKnownName) {
                                    // The element text is passed as State to fetch the photo
                                    // bytes. A reply that is not a byte array adds no picture
                                    // field.
                                    byte[] data = _server.Send(new GetPictureRequest { Picture = "PHOTO", State = (string)descendant }) as byte[];
                                    if (data != null) {
                                        RawImage picture = new RawImage(data);
                                        result.Add(new AddressBookField(fieldDescriptor, picture));
                                    }
                                } else {
                                    result.Add(new AddressBookField(fieldDescriptor, descendant.Value));
                                }
                            }
                        } else {
                            // Unknown leaf elements, including the Id element itself, are kept as
                            // Custom text fields whose id and label are the element name.
                            AddressBookFieldDescriptor fieldDescriptor2 = new AddressBookFieldDescriptor(descendant.Name.LocalName, FieldType.Text, FieldWellKnownName.Custom, descendant.Name.LocalName, int.MaxValue);
                            result.Add(new AddressBookField(fieldDescriptor2, descendant.Value));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Looks for a Result child case-insensitively. A missing element counts as failure.
        /// </summary>
        private static bool IsSuccess(XElement result) =>
            "Success".Equals((string)CaseInsensitiveElement(result, "Result"), StringComparison.OrdinalIgnoreCase);

        private static void EnsureDbResultSuccess(string result, [CallerMemberName] string operation = "Operation") =>
            EnsureDbResultSuccess(XElement.Parse(result), operation);

        /// <summary>
        /// On failure, logs the whole reply and throws with the calling member's name and the
        /// ErrorCode and Description texts, either of which may be null.
        /// </summary>
        private static void EnsureDbResultSuccess(XElement xml, [CallerMemberName] string operation = "Operation")
        {
            if (IsSuccess(xml)) {
                return;
            }

            Logger.Error(xml.ToString());
            throw new LegacyAddinException(operation, (string)CaseInsensitiveElement(xml, "ErrorCode"), (string)CaseInsensitiveElement(xml, "Description"));
        }

        /// <summary>
        /// Like EnsureDbResultSuccess, but lets two empty-result replies through and does not log
        /// before throwing.
        /// </summary>
        private static void EnsureDbResultSuccessOrNoData(XElement xml, [CallerMemberName] string operation = "Operation")
        {
            if (IsSuccess(xml)) {
                return;
            }

            string errorCode = (string)CaseInsensitiveElement(xml, "ErrorCode");

            if ("NoData".Equals(errorCode, StringComparison.OrdinalIgnoreCase)) {
                return;
            }

            string description = (string)CaseInsensitiveElement(xml, "Description");
            if ("DataError".Equals(errorCode, StringComparison.OrdinalIgnoreCase) && "No results".Equals(description, StringComparison.OrdinalIgnoreCase)) {
                return;
            }

            throw new LegacyAddinException(operation, errorCode, description);
        }

        /// <summary>
        /// Looks only at direct children and returns the first whose local name matches ignoring
        /// case. A null element gives null.
        /// </summary>
        private static XElement CaseInsensitiveElement(XElement element, string name)
        {
            if (element == null) {
                return null;
            }

            return element.Elements()?.FirstOrDefault(e => name.Equals(e.Name?.LocalName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Offers ShowRecord only for records with a real id, then adds each action the add-in
        /// lists for the record.
        /// </summary>
        internal IEnumerable<AddinAction> GetActions(AddinRecord record)
        {
            List<AddinAction> result = new List<AddinAction>();

            if (!record.Id.StartsWith("LEGACY-GUID::") && !String.IsNullOrEmpty(record.Id)) {
                result.Add(MakeAction(record, "ShowRecord", "Show contact", Icons));
            }

            string xmlActions = (string)_server.Send(new GetActionsRequest { RecordId = record.Id });
            if (!String.IsNullOrEmpty(xmlActions)) {
                try {
                    // If the action list is malformed, actions parsed before the error are kept
                    // and the error is only logged.
                    foreach (XElement action in XElement.Parse(xmlActions).Elements()) {
                        result.Add(MakeAction(record, (string)CaseInsensitiveElement(action, "Action"), (string)CaseInsensitiveElement(action, "Text"), ActionIcons));
                    }
                } catch (XmlException ex) {
                    Logger.Exception(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Draws an overlay from the client assembly's resources on each contact icon size. For a
        /// 32-pixel icon, qs is 16, so the closest overlay to 16×16 is drawn in the rectangle built
        /// from (16, 0, 16, 16) over the full base icon.
        /// </summary>
        private ImageSet ActionIcons
        {
            get {
                if (_actionIcons == null) {
                    // Without overlay resources, action icons fall back to the plain contact
                    // icons. If Icons is empty, the action icon set stays empty but is still
                    // cached.
                    ImageSet iconSet = ImageSet.FromResources(_server.GetType().Assembly);

                    if (iconSet?.Images?.Count() > 0) {
                        _actionIcons = new ImageSet();
                        foreach (ImageSet.Item icon in Icons.Images) {
                            UcSizeF iconSize = icon.ExactSizeOrApproximate;
                            using (IImage image = GraphicsEngine.Default.CreateBlankImage((int)iconSize.Width, (int)iconSize.Height)) {
                                using (IPaint paint = image.CreatePaint()) {
                                    paint.HighQuality = true;
                                    float qs = iconSize.Width * 0.5f;
                                    IImage lightning = iconSet.GetClosest(new UcSizeF(qs, qs), out bool failed)?.CreateImage();
                                    paint.DrawWholeImage(icon.Image.CreateImage(), new UcRectF(0, 0, iconSize.Width, iconSize.Height));
                                    if (lightning != null) {
                                        paint.DrawWholeImage(lightning, new UcRectF(qs, 0, qs, qs));
                                    }

                                    _actionIcons = _actionIcons.WithImage(iconSize, image.ToRawImage());
                                }
                            }
                        }
                    } else {
                        _actionIcons = Icons; // Fall back to contact icons if there are no overlay icons.
                    }
                }

                return _actionIcons;
            }
        }

        /// <summary>
        /// Translates the add-in's phone-activity actions into the host's call action names.
        /// CREATEPHONEACTIVITY is compared after removing spaces, so "Create Phone Activity" also
        /// matches. Anything else keeps its name as a default action.
        /// </summary>
        private static AddinAction MakeAction(AddinRecord record, string action, string displayText, ImageSet icons)
        {
            if ("ADDPHONEACTIVITY".Equals(action, StringComparison.OrdinalIgnoreCase)) {
                return new AddinAction(record, "CreatePhoneActivity", AddinActionKind.CallAction, null) { DisplayText = displayText, ImageSet = icons };
            }

            if ("CREATEPHONEACTIVITY".Equals(action.RemoveSpaces(), StringComparison.OrdinalIgnoreCase)) {
                return new AddinAction(record, "CreatePhoneActivityAndShow", AddinActionKind.CallAction, null) { DisplayText = displayText, ImageSet = icons };
            }

            return new AddinAction(record, action, AddinActionKind.Default, null) { DisplayText = displayText, ImageSet = icons };
        }

        internal void DoAction(AddinAction action, ActivityObject activity)
        {
            // Reverses MakeAction. ShowRecord becomes SHOWCONTACT, and the phone-activity names
            // are mapped back only when the activity is a call.
            string actionName = "ShowRecord".Equals(action.Action, StringComparison.OrdinalIgnoreCase) ? "SHOWCONTACT" : action.Action;

            string varsXml = null;
            if (activity is CallActivityObject call) {
                if ("CreatePhoneActivity".Equals(action.Action, StringComparison.OrdinalIgnoreCase)) {
                    actionName = "ADDPHONEACTIVITY";
                } else if ("CreatePhoneActivityAndShow".Equals(action.Action, StringComparison.OrdinalIgnoreCase)) {
                    actionName = "CREATEPHONEACTIVITY";
                }

                // Call details go with the action only for call activities. Other activities send
                // null VarsXml.
                varsXml = GetCallActivityString(call);
            }

            // A failed reply throws with "DoAction" as the operation name.
            EnsureDbResultSuccess((string)_server.Send(new DoActionRequest { RecordId = action.Record.Id, Action = actionName, VarsXml = varsXml }));
        }
    }
}
