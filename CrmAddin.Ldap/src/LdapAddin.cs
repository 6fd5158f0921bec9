/*
 * Connects a CRM add-in to an LDAP directory and exposes its entries as address book records. Load
 * runs in a fixed order: it reads settings from storage, stamps their version, sorts the
 * configured attributes into field descriptor groups and opens and tests an LdapClient. Search,
 * BuildFilter and GetAbr all depend on that state, so they work only after Load. Search turns
 * search parameters into an LDAP filter, pages through the server results and converts each entry
 * with GetAbr. It then re-checks each record locally and applies the offset and count. Unload
 * disposes the client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CrmAddin.Common;
using Novell.Directory.Ldap;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Ldap
{
    /// <summary>
    /// LDAP CRM add-in.
    /// </summary>
    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public sealed class LdapAddin : CrmAddinBase, IActionFeature, ICursorFeature, ISearchFeature
    {
        /// <summary>
        /// Shared by the class attribute and the Description property, so both report the same
        /// text.
        /// </summary>
        private const string AddinDescription = "LDAP";
        /// <summary>
        /// Static, so all add-in instances share one image per record type name for the life of the
        /// process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
            new ConcurrentDictionary<string, ImageSet>();

        internal static ImageSet GetImage(string type)
        {
            // ConcurrentDictionary may run the factory more than once for the same key under
            // contention, but only one result is stored and returned.
            return _cachedImages.GetOrAdd(type, key =>
            {
                // The resource name is the type name prefixed with "Ldap", so type "Entry" looks
                // up "LdapEntry".
                var images = ImageSet.FromResourcesOfCallingAssembly(string.Concat("Ldap", key));
                // The fallback applies only when a set was returned with an empty Images
                // collection. A null set or null Images makes the comparison false, and that
                // result is cached unchanged.
                if (images?.Images?.Any() == false)
                    images = ImageSet.FromResourcesOfCallingAssembly("LdapAddin");
                return images;
            });
        }

        /// <inheritdoc />
        public override string Description => AddinDescription;

        /// <summary>
        /// Gets the LDAP conection definitions.
        /// </summary>
        internal LdapSettings Settings { get; private set; }

        /// <summary>
        /// Gets the LDAP connection.
        /// </summary>
        internal LdapClient Ldap { get; private set; }


        /// <summary>
        /// Gets the descriptors for all attribute.
        /// </summary>
        internal AddressBookFieldDescriptor[] Descriptors { get; private set; }

        /// <summary>
        /// Gets the descriptors for email addresses.
        /// </summary>
        internal AddressBookFieldDescriptor[] EmailDescriptors { get; private set; }

        /// <summary>
        /// Gets the descriptors for phone numbers.
        /// </summary>
        internal AddressBookFieldDescriptor[] PhoneDescriptors { get; private set; }

        /// <summary>
        /// Gets the descriptors for name parts.
        /// </summary>
        internal AddressBookFieldDescriptor[] NameDescriptors { get; private set; }

        /// <summary>
        /// Gets the descriptors for addresses.
        /// </summary>
        internal AddressBookFieldDescriptor[] AddressDescriptors { get; private set; }

        /// <summary>
        /// Gets the descriptors for other attributes.
        /// </summary>
        internal AddressBookFieldDescriptor[] OtherDescriptors { get; private set; }


        /// <summary>
        /// Initializes a new instance of a <see cref="LdapAddin"/>.
        /// </summary>
        /// <param name="id">
        /// The ID of this instance.
        /// </param>
        public LdapAddin(string id)
            : base(id)
        {
            // empty by design
        }

        /// <inheritdoc />
        public override ICrmConfiguration CreateConfiguration()
        {
            // The configuration object receives this instance so it can work with the add-in it
            // configures.
            return new LdapConfig(this);
        }

        /// <inheritdoc/>
        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist before they are upgraded, and descriptors and the client read
            // from them, so this step has to run first.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);
            // GetAbr stamps every record with RecordTypes.First(), so this single type must be set
            // before any entry is converted.
            RecordTypes = new[] { new AddressBookRecordType(this, "LdapEntry", "Entry") };
            // Needs Settings.Attributes, so it must follow settings loading.
            InitializeDescriptors();

            // connect to LDAP server
            Ldap = new LdapClient(Settings.ServerUrl, Settings.ValidateServerCertificate, Settings.TimeoutMilliseconds,
                Settings.Username, Settings.Password, Settings.StayConnected);
            // Load completes only after the connection test has been awaited.
            await Ldap.TestConnectionAsync().ConfigureAwait(false);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // Without storage, default settings are used and nothing is read or saved here.
            if (storage is null)
            {
                Settings = new LdapSettings();
                return;
            }
            var settings = await LdapSettings.LoadAsync(storage).ConfigureAwait(false);
            Settings = settings;
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings below version 2 are only stamped as version 2 and saved. No other field is
            // changed.
            if (2 > Settings.Version)
            {
                Logger.Info($"Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = 2;
                await Settings.Save().ConfigureAwait(false);
            }
        }
        private void InitializeDescriptors()
        {
            var emailDescriptors = new List<AddressBookFieldDescriptor>();
            var phoneDescriptors = new List<AddressBookFieldDescriptor>();
            var nameDescriptors = new List<AddressBookFieldDescriptor>();
            var addressDescriptors = new List<AddressBookFieldDescriptor>();
            var otherDescriptors = new List<AddressBookFieldDescriptor>();
            var descriptors = new List<AddressBookFieldDescriptor>();

            foreach (var m in Settings.Attributes)
            {
                var type = FieldType.Text;
                // Spaces are removed before a case-insensitive parse, so a name such as "Home
                // Phone" is tried as "HomePhone". A name that does not parse becomes Custom and
                // keeps the Text type.
                if (!Enum.TryParse(m.DescriptorTypeName.Replace(" ", ""), true, out FieldWellKnownName fwkn))
                    fwkn = FieldWellKnownName.Custom;
                else
                {
                    // Only Phone, Fax, Email and Picture change the field type. Every other parsed
                    // name stays Text.
                    switch (fwkn)
                    {
                    case FieldWellKnownName.Phone:
                    case FieldWellKnownName.Fax:
                        type = FieldType.Phone;
                        break;

                    case FieldWellKnownName.Email:
                        type = FieldType.Email;
                        break;

                    case FieldWellKnownName.Picture:
                        type = FieldType.Image;
                        break;
                    }
                }
                var descriptor = new AddressBookFieldDescriptor(m.ColumnName, type, fwkn, m.DescriptorName);
                // Every attribute goes into Descriptors, but the if/else chain adds it to at most
                // one group. A Text name found in none of the helper sets and not Custom lands in
                // Descriptors only, so it is read by GetAbr but never searched.
                descriptors.Add(descriptor);

                // fill special descriptors
                if (type == FieldType.Phone)
                    phoneDescriptors.Add(descriptor);
                else if (type == FieldType.Email)
                    emailDescriptors.Add(descriptor);
                else if (Helpers.NameFwkns.Contains(fwkn))
                    nameDescriptors.Add(descriptor);
                else if (Helpers.AddressFwkns.Contains(fwkn))
                    addressDescriptors.Add(descriptor);
                else if (Helpers.OtherFwkns.Contains(fwkn) || (fwkn == FieldWellKnownName.Custom))
                    otherDescriptors.Add(descriptor);
            }

            // Each array is replaced as a whole, so readers never see a partly filled list.
            Descriptors = descriptors.ToArray();
            EmailDescriptors = emailDescriptors.ToArray();
            PhoneDescriptors = phoneDescriptors.ToArray();
            NameDescriptors = nameDescriptors.ToArray();
            AddressDescriptors = addressDescriptors.ToArray();
            OtherDescriptors = otherDescriptors.ToArray();
        }

        /// <inheritdoc />
        public override Task Unload()
        {
            // Ldap is still null if Load did not reach the connect step.
            Ldap?.Dispose();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Universal search function; searches for entries depending on the filter parameters provided by the specified record type.
        /// </summary>
        public async Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            var results = new List<AddressBookRecord>();
            // A null request yields an empty array rather than an exception.
            if (searchParameters is null)
                return results.ToArray();

            var filter = BuildFilter(searchParameters);
            var dn = Settings.SearchBase;
            var scope = Settings.SearchScope;
            // The page size is capped at 20. For example, Offset 5 and Count 10 give 15, while
            // Offset 30 and Count 10 give 20.
            var pageSize = Math.Min(20, searchParameters.Offset + searchParameters.Count);
            // An Id is used as the entry DN. Base scope with a page size of 1 reads just that
            // entry.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                dn = searchParameters.Id;
                scope = LdapSearchScope.Base;
                pageSize = 1;
            }
            // BuildFilter returns this match-all filter when no criterion was given, so the
            // records then have to be checked locally.
            var noFilter = filter == "(objectClass=*)";
            // An empty filter means a criterion had no descriptors to search. Without an Id,
            // nothing can match.
            if (string.IsNullOrEmpty(filter) && string.IsNullOrEmpty(searchParameters.Id))
                return Array.Empty<AddressBookRecord>();
            var skipped = 0;
            byte[] cookie = null;
            try
            {
                // get paged results
                while (results.Count < searchParameters.Count)
                {
                    // The first call passes a null cookie, which starts a new paged search. Each
                    // later call passes the cookie from the previous page.
                    var (entries, resultCookie) = await Ldap.DoPagedSearchAsync(
                        dn,
                        scope,
                        filter,
                        pageSize: pageSize,
                        retry: true,
                        cookie).ConfigureAwait(false);
                    foreach (var entry in entries)
                    {
                        var record = GetAbr(entry);
                        // With the match-all filter, each record is checked locally against all
                        // search parameters with all name match flags. With a server-side filter,
                        // only the phone number check is repeated locally.
                        if ((noFilter && record.MatchesSearchParameters(searchParameters, match: AddressBookRecordExtensions.NameMatchFlags.All))
                            || (!noFilter && record.PhoneNumbersMatchSearchParameters(searchParameters)))
                        {
                            // The offset counts matching records only. With Offset 2, the first
                            // two matches are skipped and the third is the first one kept.
                            if (skipped >= searchParameters.Offset)
                            {
                                results.Add(record);
                                if (results.Count < searchParameters.Count)
                                    continue;

                                // This leaves only the foreach. The while condition then fails
                                // because the count has been reached.
                                break;
                            }

                            skipped++;
                        }
                    }
                    // no more cookies, we're done
                    if (resultCookie is null || resultCookie.Length == 0)
                        break;
                    // A non-empty cookie means the server has more pages, so the next iteration
                    // continues from it.
                    cookie = resultCookie;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and rethrown, so records collected so far are discarded.
                Logger.Exception(ex, nameof(Search));
                throw;
            }

            return results.ToArray();
        }

        /// <summary>
        /// Builds the LDAP filter statement.
        /// </summary>
        internal string BuildFilter(SearchParameters searchParameters)
        {
            // A null request matches every entry.
            if (searchParameters is null)
                return "(objectClass=*)";
            var filter = new StringBuilder();
            var processedFields = 0;
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                // AppendIfExist fails only when no email descriptors are configured. A given email
                // criterion that cannot be searched makes the whole filter empty, which Search
                // treats as no result.
                if (AppendIfExist(filter, EmailDescriptors, new string[] { searchParameters.EmailAddress }))
                    processedFields++;
                else
                    return ""; // Invalid
            }
            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                if (PhoneDescriptors.Length == 0)
                    return ""; // Invalid
                // Every character of the unformatted number is joined with '*', so "123" becomes
                // "1*2*3". Combined with the surrounding wildcards, this matches stored numbers
                // that contain separators between the digits.
                var telephone = string.Join("*", Helpers.UnformatTel(searchParameters.TelephoneNumber?.SearchDigits)
                                                        .AsEnumerable());
                AppendOrAttributesContain(filter, PhoneDescriptors.Select(d => d.Id), telephone);
                processedFields++;
            }
            // Each place adds its own OR group and counts as one field, so two places need both to
            // match.
            var places = searchParameters.Places
                .SelectNonEmptyAndTrim();
            if (places.Any())
            {
                if (AppendIfExist(filter, AddressDescriptors, places))
                    processedFields += places.Count();
                else
                    return ""; // Invalid
            }
            // Names work like places: each non-empty trimmed name is a separate OR group over the
            // name attributes.
            var names = searchParameters.Names
                .SelectNonEmptyAndTrim();
            if (names.Any())
            {
                if (AppendIfExist(filter, NameDescriptors, names))
                    processedFields += names.Count();
                else
                    return ""; // Invalid
            }
            // All other terms are joined with spaces into one value, so they form a single OR
            // group and count as one field.
            var others = string.Join(" ", searchParameters.Others
                .SelectNonEmptyAndTrim());
            if (!string.IsNullOrEmpty(others))
            {
                if (AppendIfExist(filter, OtherDescriptors, new string[] { others }))
                    processedFields++;
                else
                    return ""; // Invalid
            }
            // No criterion at all gives the match-all filter, which Search then re-checks locally.
            if (processedFields == 0)
                return "(objectClass=*)"; // Everything, actually... (no filter)
            // Several groups are combined with AND. For example, an email and two names give
            // "(&(|…)(|…)(|…))". The string concatenation converts the StringBuilder via ToString.
            if (processedFields > 1)
                return "(&" + filter.Append(')');
            return filter.ToString();
        }

        /// <summary>
        /// Each value is escaped and appended as one OR group over the attribute IDs of the
        /// descriptors. A false return signals that the category has no descriptors, and nothing is
        /// appended in that case.
        /// </summary>
        private static bool AppendIfExist(StringBuilder filter, AddressBookFieldDescriptor[] descriptors,
            IEnumerable<string> values)
        {
            if (descriptors is null || descriptors.Length == 0)
                return false;

            var attributes = descriptors.Select(d => d.Id);
            foreach (var escapedValue in values.Select(v => LdapEscape(v)))
            {
                AppendOrAttributesContain(filter, attributes, escapedValue);
            }

            return true;
        }

        /// <summary>
        /// Replaces the listed filter metacharacters with backslash hex escapes so user input
        /// cannot change the filter structure. For example, "a*(b)" becomes "a\2a\28b\29". All
        /// other characters are copied unchanged.
        /// </summary>
        private static string LdapEscape(string unescaped)
        {
            /*
             * Character List
             * *: \2a
             * (: \28
             * ): \29
             * \: \5c
             * NUL: \00
             * /: \2f
             */
            var builder = new StringBuilder();
            for (var i = 0; i < unescaped.Length; i++)
            {
                switch (unescaped[i])
                {
                    case '*':
                        builder.Append("\\2a");
                        break;
                    case '(':
                        builder.Append("\\28");
                        break;
                    case ')':
                        builder.Append("\\29");
                        break;
                    case '\\':
                        builder.Append("\\5c");
                        break;
                    case '\0':
                        builder.Append("\\00");
                        break;
                    case '/':
                        builder.Append("\\2f");
                        break;
                    default:
                        builder.Append(unescaped[i]);
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Builds a substring match on any of the attributes. With attributes A and B and the value
        /// x, it appends "(|(A=*x*)(B=*x*))". An empty attribute list appends "(|)".
        /// </summary>
        private static StringBuilder AppendOrAttributesContain(StringBuilder filter, IEnumerable<string> attributes,
            string escapedValue)
        {
            filter.Append("(|");
            foreach (var attribute in attributes)
                filter.AppendFormat("({0}=*{1}*)", attribute, escapedValue);
            return filter.Append(')');
        }

        /// <summary>
        /// Creates an <see cref="AddressBookRecord" /> from a <see cref="LdapEntry" />.
        /// </summary>
        internal AddressBookRecord GetAbr(LdapEntry entry)
        {
            // Only configured descriptors are read. Directory attributes without a descriptor are
            // ignored.
            var attributes = entry.GetAttributeSet();
            var fields = new List<AddressBookField>();
            foreach (var d in Descriptors)
            {
                try
                {
                    // Missing attributes add no field rather than an empty one.
                    if (attributes.TryGetValue(d.Id, out LdapAttribute attr) && (attr != null))
                    {
                        if (d.FieldType == FieldType.Image)
                        {
                            // Each non-empty binary value becomes its own image field, so a
                            // multi-valued attribute yields several fields with the same
                            // descriptor.
                            foreach (var b in attr.ByteValueArray)
                            {
                                if (b.Length == 0)
                                    continue;
                                var value = new RawImage(b);
                                fields.Add(new AddressBookField(d, value));
                            }
                        }
                        else
                        {
                            // Text attributes likewise add one field per value.
                            foreach (var v in attr.StringValueArray)
                                fields.Add(new AddressBookField(d, v));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one attribute is logged and skipped, so the rest of the record
                    // is still built.
                    Logger.Error($"Failed to read attribute: {d.Id}: {ex}.");
                }
            }

            // The DN is the record ID. Search treats a given Id as a base DN, which lets a record
            // be read again by its ID.
            return new AddressBookRecord(RecordTypes.First(), entry.Dn, fields.ToArray());
        }

        /// <inheritdoc />
        public AddinAction[] GetActions(AddinRecord record)
        {
            var actions = new List<AddinAction>();
            // Only address book records get actions. Any other record yields an empty array.
            if (record is AddressBookRecord abr)
            {
                actions.Add(new AddinAction(record, "ShowRecord", AddinActionKind.Default)
                {
                    DisplayText = "Show " + abr.Type.Name,
                    ImageSet = GetImage(abr.Type.Name)
                });
                // The edit-mode action is offered only when the record type allows it, and it
                // shares the image of the default action.
                if ((abr.Type.CanShowInEditMode))
                {
                    actions.Add(new AddinAction(record, "ShowRecordInEditMode", AddinActionKind.Default)
                    {
                        DisplayText = "Show " + abr.Type.Name + " in edit mode",
                        ImageSet = GetImage(abr.Type.Name)
                    });
                }
            }
            return actions.ToArray();
        }

        /// <inheritdoc />
        public Task DoAction(AddinAction addinAction)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public bool SupportsDelta => false;

        /// <inheritdoc />
        public ICursor GetCursor(CursorParameters p)
        {
            // A null p throws before any cursor is created.
            return new LdapCursor(this, p ?? throw new ArgumentNullException(nameof(p)));
        }
    }
}
