/*
 * Prefills a quick-create contact form from the parent view's state and saves it through the CRM
 * addin manager. When the parent state changes, the presenter picks the call contact that matches
 * the CRM contact and takes each field from the first CRM search record. It falls back to the call
 * contact's values and then pushes the results into the fragment. A save reads the fragment
 * fields, creates the record on the thread pool, runs dedup when the state holds a dedup token and
 * a call, posts event bus messages, and reports completion to the fragment. The presenter passes
 * itself as the services object to the record view model it creates.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Presentation.Mvp;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
public class AddRecordFragmentPresenter : FragmentPresenter<IAddRecordFragment>, AddressBookRecordViewModel.IServices, CrmAddinActionViewModel.IServices, AddressBookRecordTypeViewModel.IServices
{
    private readonly IEventBusService _eventBusService;

    public AddRecordFragmentPresenter(IViewPresenter parent, IEventBusService eventBusService, ICrmAddinManager crmAddinManager, IConfigManager configManager) : base(parent)
    {
        _eventBusService = eventBusService;
        CrmAddinManager = crmAddinManager;
        ConfigManager = configManager;
    }

    protected override void OnAttachFragment()
    {
        base.OnAttachFragment();
        // Both handlers are removed again in OnDetachFragment, so an attach and detach pair leaves
        // no subscription behind.
        Fragment.Save += FragmentOnSave;
        Parent.View.StateChanged += ViewOnStateChanged;
    }

    protected override void OnDetachFragment()
    {
        base.OnDetachFragment();
        Fragment.Save -= FragmentOnSave;
        Parent.View.StateChanged -= ViewOnStateChanged;
    }

    /// <summary>
    /// Each property looks up and casts the state value on every access; a value of another type
    /// under the key throws InvalidCastException.
    /// </summary>
    private CrmContactInfoModel StateCrmContact => (CrmContactInfoModel)ParentViewState["#CrmContactInfoModel"];
    private ICallSourceModel StateCall => (ICallSourceModel)ParentViewState["#CallSourceModel"];
    private string StateDedupToken => (string)ParentViewState["#DedupToken"];

    protected override void OnParentViewStateChanged(StateObject state)
    {
        // Without both a CRM contact and a call in state, the fragment keeps whatever values it
        // already shows.
        if (StateCrmContact == null || StateCall == null)
            return;

        ContactModel contact = null;
        var cNumber = StateCrmContact.CreatedFromNumber?.DialString;
        var cEmail = StateCrmContact.CreatedFromEmail;
        // Direction chooses the fallback contact; any direction not listed leaves contact null, so
        // only CRM records supply the values.
        switch (StateCall?.Direction)
        {
            case CallDirection.Internal:
            {
                // Internal calls are cast to MergedCallModel. A participant matches when its
                // number's dial string equals the number the CRM contact was created from, or when
                // its email equals that email, ignoring case.
                var call = (MergedCallModel)StateCall;
                contact = call.Participants
                    .ToEnumerableWithNullCheck()
                    .FirstOrDefault(x =>
                    {
                        if (!cNumber.IsNullOrEmpty() && x.Number?.ToPhoneNumber().DialString == cNumber)
                            return true;
                        if (!x.Email.IsNullOrEmpty() && x.Email.Equals(cEmail, StringComparison.OrdinalIgnoreCase))
                            return true;
                        return false;
                    });
            }
                break;
            case CallDirection.Incoming:
                contact = StateCall.CallerContact;
                break;
            case CallDirection.Outgoing:
                contact = StateCall.CalledContact;
                break;
        }

        // Records from every result are flattened in result order. Each first* value is the field
        // of the first record, so it stays null when that record lacks it, even if a later record
        // has it.
        var crmRecords = StateCrmContact.OriginalResults
            .Where(w => w.Records.ToEnumerableWithNullCheck().Any())
            .SelectMany(s => s.Records)
            .ToArray();
        var firstContactName = crmRecords.Select(s => s.ContactName).FirstOrDefault();
        var firstCompanyName = crmRecords.Select(s => s.CompanyName).FirstOrDefault();
        var firstEmail = crmRecords.Select(s => s.Email).FirstOrDefault();
        var firstFirstName = crmRecords.Select(s => s.FirstName).FirstOrDefault();
        var firstLastName = crmRecords.Select(s => s.LastName).FirstOrDefault();

        // A contact name is taken from the CRM record if present, else from the call contact's
        // display name. First and last names fill in from the contact, then from splitting that
        // name.
        var contactName = (firstContactName ?? contact?.DisplayName).ToSafeString();
        firstFirstName = firstFirstName ?? contact?.FirstName;
        firstLastName = firstLastName ?? contact?.LastName;
        if (!contactName.IsNullOrEmpty())
        {
            // An empty separator array splits on whitespace. "Ann Marie Lee" gives first name
            // "Ann" and last name "Marie Lee".
            var tmpSplitName = contactName.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
            firstFirstName = firstFirstName ?? tmpSplitName[0];
            firstLastName = firstLastName ?? string.Join(" ", tmpSplitName.Skip(1));
        }

        Fragment.CompanyName = (firstCompanyName ?? contact?.Department).ToSafeString();

        Fragment.DedupToken = StateDedupToken;

        // Names wrapped in parentheses are blanked. "(Unknown caller)" splits to "(Unknown" and
        // "caller)", and all three values are then cleared.
        if (!contactName.IsNullOrEmpty() && contactName.StartsWith("("))
            contactName = string.Empty;
        if (!firstFirstName.IsNullOrEmpty() && firstFirstName.StartsWith("("))
            firstFirstName = string.Empty;
        if (!firstLastName.IsNullOrEmpty() && firstLastName.EndsWith(")"))
            firstLastName = string.Empty;

        Fragment.FirstName = firstFirstName.ToSafeString();
        Fragment.LastName = firstLastName.ToSafeString();
        Fragment.ContactName = contactName;
        Fragment.Email = (firstEmail ?? contact?.Email).ToSafeString();
        // Non-empty notes are joined one per line.
        Fragment.Notes = string.Join(Environment.NewLine, StateCrmContact.Notes.WhereIsNotNullOrEmpty());
        // The number is the dial string, which is null when the CRM contact has no
        // CreatedFromNumber.
        Fragment.Number = cNumber;
    }

    private void OnStateChanged()
    {
    }

    private void ViewOnStateChanged(object sender, System.EventArgs e)
    {
        OnStateChanged();
    }

    private async Task Save(AddRecordAsyncEventArgs args)
    {
        Exception ex = null;
        CrmAddressBookRecordModel rec = null;
        CrmDedupEventBusMessage dm = null;
        try
        {
            // A false result from InvokeStarting cancels the save before anything is read or
            // created.
            if (!await args.InvokeStarting())
                return;

            // Fragment values are read on the calling thread before the work moves to the thread
            // pool.
            var company = Fragment.CompanyName;
            var contact = Fragment.ContactName;
            var fn = Fragment.FirstName;
            var ln = Fragment.LastName;
            var notes = Fragment.Notes;
            var number = Fragment.Number;
            var email = Fragment.Email;
            var nt = Fragment.NumberTypeId;
            var id = Fragment.SelectedRecordTypeId;

            rec = await Task.Run(() => CrmAddinManager.QuickCreateNewRecordAndSave(id, contact, company, number, nt,
                                                                                   notes, email, fn, ln))
                            .ConfigureAwait(false);
            // Dedup runs only with a non-empty dedup token and a call in state. The dedup message
            // is built only after DoDedup returns, so a failed dedup posts no dedup message, while
            // the record itself already exists.
            if (!StateDedupToken.IsNullOrEmpty() && StateCall != null)
            {
                await Task.Run(() => CrmAddinManager.DoDedup(StateCall, rec));

                dm = new CrmDedupEventBusMessage(StateCall, rec.Addin.AddinId, StateDedupToken);
            }
        }
        catch (Exception exception)
        {
            Logger.Exception(exception);
            ex = exception;
        }
        finally
        {
            // Messages go out only when a record was created, with the dedup message posted before
            // the saved-record message. Completion is always reported, with a view model or null
            // and any caught exception.
            if (rec != null)
            {
                if (dm != null)
                    _eventBusService.Post(dm);
                _eventBusService.Post(new CrmRecordSavedEventBusMessage(rec));
            }

            OnFragment(f => args.InvokeCompleted(rec.IfNull(()=>null, model=>new AddressBookRecordViewModel(model, this)), ex));
        }
    }

    /// <summary>
    /// Save catches its own exceptions, so this async void handler does not rethrow failures from
    /// the save.
    /// </summary>
    private async void FragmentOnSave(object sender, AddRecordAsyncEventArgs e)
    {
        await Save(e);
    }

    #region IServices

    #region AddressBookRecordViewModel.IServices

    public IAddinActionImageProfileProvider AddinActionImageProfileProvider => null;
    public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => null;

    #endregion

    #region CrmAddinActionViewModel.IServices

    public ICrmAddinManager CrmAddinManager { get; }

    public IConfigManager ConfigManager { get; }
    public IAddinImageProfileProvider AddinImageProfileProvider => null;

    #endregion

    #endregion
}
}
