/*
 * Declares the shared vocabulary for CRM addins: enums for fields, activities and availability,
 * plus interfaces for creating, configuring and loading addins. An ICrmAddin exposes its record
 * types and creates an ICrmConfiguration, which saves and loads through an IKeyValueStorage.
 * Searching, editing, cursors, related data, appointments and actions are separate feature
 * interfaces that ICrmAddin does not inherit. Cache persistence, callback endpoints, provider
 * contracts, and graphics engine and font interfaces are declared alongside in other namespaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Utility;

namespace IXRIRIX.Common.CrmAddin {
    /// <summary>
    /// Unknown comes first, so it has value 0 and is what default(CausesActivityContact) yields.
    /// </summary>
    public enum CausesActivityContact {
        Unknown,
        Caller,
        Called
    }
    public enum ActivityType {
        CallActivity,
    }

    public enum AddinActionKind {
        Default,
        ApplicationToPerform,
        CallAction
    }

    /// <summary>
    /// Members take implicit values counting up from 0 in declaration order, so inserting a member
    /// shifts the numeric value of every member after it.
    /// </summary>
    public enum FieldType {
        Text,
        Phone,
        Email,
        Image,
        List,
        Password,
        DateTime,
        Link,
        DynamicDescriptorId,
    }

    /// <summary>
    /// Custom has value 0, so an unset FieldWellKnownName reads as Custom.
    /// </summary>
    public enum FieldWellKnownName {
        Custom,
        Title,
        ContactName,
        CompanyName,
        Department,
        Phone,
        Email,
        Website,
        Notes,
        Street,
        City,
        Country,
        County,
        State,
        PostalCode,
        Picture,
        Building,
        Address,
        ContactType,
        JobTitle,
        FirstName,
        LastName,
        Fax,
        AccountNumber,
        MiddleName,
        Mobile
    }
}
namespace IXRIRIX.Common.Core {
    public interface IProvider {
        string Id { get; }
    }
    /// <summary>
    /// Every member takes LoginCredentials, so user profiles, device profiles and password changes
    /// are all requested for a given set of credentials.
    /// </summary>
    public interface IProfileProvider : IProvider {
        Task<UserProfile> GetUserProfile(LoginCredentials credentials);
        Task<IXRIRIX.Common.Device.DeviceProfile[]> GetDeviceProfiles(LoginCredentials credentials);
        Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword);
    }
    /// <summary>
    /// Sorts a record's searchable strings into five separate index collections, alongside its Id.
    /// </summary>
    public interface ISearchable {
        string Id { get; }
        IEnumerable<string> EmailsIndex { get; }
        IEnumerable<string> TelephonesIndex { get; }
        IEnumerable<string> NamesIndex { get; }
        IEnumerable<string> PlacesIndex { get; }
        IEnumerable<string> OthersIndex { get; }
    }
}
namespace IXRIRIX.Common.CrmAddin {
    /// <summary>
    /// Busy is declared first, so default(AvailabilityState) is Busy rather than Unknown.
    /// </summary>
    public enum AvailabilityState {
        Busy,
        Available,
        Away,
        Tentative,
        WorkingElsewhere,
        Unknown
    }

    /// <summary>
    /// Pairs an addin with an array of BaseControl; SaveConfig and LoadConfig write and read
    /// through whatever IKeyValueStorage is passed in.
    /// </summary>
    public interface ICrmConfiguration {
        ICrmAddin Addin { get; }
        BaseControl[] Controls { get; }
        Task SaveConfig(IKeyValueStorage storage);
        Task LoadConfig(IKeyValueStorage storage);
    }

    /// <summary>
    /// The regular factory picks the addin by a System.Type and the legacy factory by a
    /// CrmAddinType value; both also take an addin id.
    /// </summary>
    public interface ICrmAddinFactory {
        ICrmAddin CreateCrmAddin(System.Type addingType, string addinId);
    }

    public interface ICrmAddinLegacyFactory {
        ICrmAddin CreateLegacyCrmAddin(CrmAddinType infoType, string addinId);
    }

    /// <summary>
    /// Load takes the same IKeyValueStorage type that ICrmConfiguration saves to and loads from.
    /// </summary>
    public interface ICrmAddin {
        AddressBookRecordType FindAddressBookRecordTypeById(string id);
        IEnumerable<AddressBookRecordType> RecordTypes { get; }
        string Id { get; }
        ICrmConfiguration CreateConfiguration();
        Task Load(IKeyValueStorage storage);
        Task Unload();
    }
    public interface IModifyFeature {
        AddressBookRecord CreateEmptyRecord(string typeId);
        Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord);
        Task Delete(AddressBookRecord addressBookRecord);
    }
    public interface ICursorFeature {
        ICursor GetCursor(CursorParameters p);
        bool SupportsDelta { get; }
    }
    public interface ISearchFeature {
        Task<AddressBookRecord[]> Search(SearchParameters searchParameters);
    }
    /// <summary>
    /// GetRelatedData pages its results with offset and limit, whereas
    /// GetRelatedDataBySearchParameters takes no paging arguments.
    /// </summary>
    public interface IRelatedDataFeature {
        Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit);
        Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes);
    }

    public interface IAppointmentFeature {
        Task<AppointmentRecord[]> GetAppointments(DateTimeOffset start, DateTimeOffset end);
    }
    public interface IActionFeature {
        AddinAction[] GetActions(AddinRecord addinRecord);
        Task DoAction(AddinAction addinAction);
    }

    /// <summary>
    /// Adds DoActivityAction on top of GetActions and DoAction; it pairs an action with an
    /// ActivityObject and returns an AddinRecord.
    /// </summary>
    public interface IActivityActionFeature : IActionFeature {
        Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call);
    }

    /// <summary>
    /// Adds a second load path, taking LoginCredentials and a partner id, next to the inherited
    /// Load from storage.
    /// </summary>
    public interface IPersistentCrmAddin : ICrmAddin {
        Task LoadWithCredentials(LoginCredentials creds, string partnerId);
    }
    /// <summary>
    /// Every member except Initialize and Search is keyed by an addin id string; Search instead
    /// receives the ICrmAddin itself.
    /// </summary>
    public interface ICachePersisitence {
        Task Initialize(string username);
        Task<DateTime?> GetLastCacheWriteTime(string addinId);
        Task DeleteStorage(string addinId);
        Task<int> GetRecordsCount(string addinId);
        Task Complete(string addinId, bool removeOld);
        Task Prepare(string addinId);
        /// <summary>
        /// Each item arrives paired with a CursorOperationType, which is the key of its
        /// KeyValuePair.
        /// </summary>
        Task<int> UpdateItems(string addinId, IEnumerable<KeyValuePair<CursorOperationType, CacheItem>> items);
        Task ClearItems(string addinId);
        Task<AddressBookRecord[]> Search(ICrmAddin addinId, SearchParameters searchParameters);
    }

    public enum RelatedFieldWellKnownName {
        Id,
        Icon,
        DateTime,
        Title,
        Description,
        Other
    }
    /// <summary>
    /// Child has value 0, so the default RelatedDataKind is Child, not Undefined.
    /// </summary>
    public enum RelatedDataKind {
        Child,
        Activity,
        Undefined
    }

    public interface ICallbackFactory {
        ICallback CreateCallback(string endpoint, ICrmAddin addin);
        string GetBrandSpecificCallbackUriBase();
        string GetBrandSpecificCallbackUriScheme();
    }
    /// <summary>
    /// Because it is IDisposable, a callback must be disposed when done. WaitForCallbackAsync takes
    /// a CancellationToken so the wait can be abandoned.
    /// </summary>
    public interface ICallback : IDisposable {
        string Endpoint { get; }
        void Start(string browseTo);
        void Stop();
        System.Threading.Tasks.Task<Uri> WaitForCallbackAsync(string browseTo, CancellationToken cancel);
        event System.EventHandler<CallbackHitEventArgs> CallbackHit;
    }
}
namespace IXRIRIX.Common.Graphics {
    public interface IFont {

        float Size { get; }
        string Family { get; }
        string Style { get; }
    }

    public interface IFontLoader {
        byte[] LoadFont(string family);
    }
}
namespace IXRIRIX.Common.Graphics {
    /// <summary>
    /// CreateFont takes the same family, style and size that IFont exposes, and MeasureString sizes
    /// text for such a font.
    /// </summary>
    public interface IGraphicsEngine {

        IImage CreateImage(RawImage buffer);
        IImage CreateBlankImage(int w, int h);
        IBrush CreateBrush(UcColor color);
        IPen CreatePen(UcColor color, float thickness);
        IPath CreatePath();
        UcSizeF MeasureString(string text, IFont ucFont);
        IFont CreateFont(string family, string style, float fontSize);
    }

    /// <summary>
    /// Each image points back to its engine through Graphics. ICloneable.Clone returns object, so a
    /// clone needs a cast back to IImage.
    /// </summary>
    public interface IImage : IDisposable, ICloneable {
        IGraphicsEngine Graphics { get; }
        IPaint CreatePaint();

        void BeginEdit();
        void EndEdit();
        UcColor GetPixel(int x, int y);
        void SetPixel(int x, int y, UcColor color);

        int Width { get; }
        int Height { get; }
        void Save(Stream ms);
        RawImage ToRawImage();
    }   
}
