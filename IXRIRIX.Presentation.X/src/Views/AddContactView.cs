/*
 * Runs the dialog that creates an address-book record; the page holds the form fields, and the
 * view reads and writes them by field name. Setting SupportedRecordTypes fills the type list,
 * selects the first type and runs OnTypeChanged. That method shows, hides or enables fields for
 * the type, fills the phone number types, sets up the secondary save button, then centers and
 * shows the window. Saving raises Save with callbacks; on success the dialog closes, and for the
 * secondary button it first raises PerformCrmAction for the matching record action. The page
 * reports its content height, and the window follows it at a fixed width.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.X.Views
{
    [ViewBehaviour(ViewCreationMethod.SingleOfAType, ShowOnNavigate = false)]
    public class AddContactView : BaseTranslatableView, IAddRecordFragment, IAddressBookRecordTypeListFragment, ICrmAddinActionFragment
    {
        private const string Title = "Add contact";
        private bool _formSizeChanged;
        private const int Width = 400;
        private readonly IViewPresenter _presenter;
        /// <summary>
        /// Set by UpdateWindow to the action id that a save with action looks for in the new
        /// record's actions.
        /// </summary>
        private string _editButtonActionId;
        /// <summary>
        /// Starts empty so SelectedRecordType returns null rather than failing before any types are
        /// supplied.
        /// </summary>
        private AddressBookRecordTypeViewModel[] _supportedRecordTypes = new AddressBookRecordTypeViewModel[0];
        public AddContactView(IViewPresenter presenter) : base(new NativeWindowConfiguration
        {
            ControlBox = true,
            Maximizable = false,
            Minimizable = false,
            Resizable = false,
            Frameless = false,
            ShowInTaskbar = false,
            CloseOnEscape = true,
            TopMost = false,
            Title = Title.Translate(),
            Size = new Size(Width, 1).ScalingAware(),
            Icon = RawImage.FromBranding("AddContactWindowIconImage").ToBufferImage()
        })
        {
            _presenter = presenter;
            LoadHtmlFromResource("AddContact.AddContact.html");
        }
        protected override string OriginalTitle => Title;
        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);
            _presenter.View = this;
        }
        protected override void OnFormResize(EventData e)
        {
            // The width stays fixed at 400 (scaled) while the height follows what the page
            // reports.
            NativeWebWindow.ContentSize = new Size(Width, e.Payload.Value<int>("height")).ScalingAware();
        }
        public string NumberTypeId
        {
            // Holds the chosen phone field's descriptor id; inside this class only UpdateFields
            // sets it.
            get => this.GetFieldValueAs<string>("numberType");
            private set => this.SetFieldValue("numberType", value);
        }
        public string Number
        {
            get => this.GetFieldValueAs<string>("number");
            set => this.SetFieldValue("number", value);
        }
        public string ContactName
        {
            get => this.GetFieldValueAs<string>("name");
            set => this.SetFieldValue("name", value);
        }
        public string CompanyName
        {
            get => this.GetFieldValueAs<string>("company");
            set => this.SetFieldValue("company", value);
        }
        public string Notes
        {
            get => this.GetFieldValueAs<string>("notes");
            set => this.SetFieldValue("notes", value);
        }
        public string Email
        {
            get => this.GetFieldValueAs<string>("email");
            set => this.SetFieldValue("email", value);
        }
        public string LastName
        {
            get => this.GetFieldValueAs<string>("lastName");
            set => this.SetFieldValue("lastName", value);
        }
        public string FirstName
        {
            get => this.GetFieldValueAs<string>("firstName");
            set => this.SetFieldValue("firstName", value);
        }
        public AddressBookRecordTypeViewModel SelectedRecordType
        {
            get
            {
                // Maps the numeric id held by the "type" select back to its view model; an
                // unmatched id gives null.
                var qid = SelectedRecordTypeQuickId;
                return _supportedRecordTypes.FirstOrDefault(f => f.QuickId == qid);
            }
        }
        public string SelectedRecordTypeId => SelectedRecordType?.Id;
        public string DedupToken { get; set; }
        public bool OnlyEditableTypes => false;
        private uint SelectedRecordTypeQuickId
        {
            get => this.GetFieldValueAs<uint>("type");
            // The select holds text, so the id is written as a string and read back as a uint.
            set => this.SetFieldValue("type", value.ToString());
        }
        public AddressBookRecordTypeViewModel[] SupportedRecordTypes
        {
            set
            {
                _supportedRecordTypes = value;
                // Each type is sent with its QuickId as a string id and its translated name as the
                // label.
                var list = value.ToEnumerableWithNullCheck().Select(s => new { id = s.QuickId.ToString(), name = s.TranslatedDisplayName }).ToArray();
                this.SetFieldValue("types", list);
                if(list.Any())
                {
                    // Parses the string id back, so QuickId 7 goes out as "7" and returns as 7;
                    // OnTypeChanged then lays out the form for that first type.
                    SelectedRecordTypeQuickId = Convert.ToUInt32(list.First().id);
                    OnTypeChanged();
                }
            }
        }
        public IAddinImageProfileProvider AddinImageProfileProvider => null;
        public event EventHandler<AddRecordAsyncEventArgs> Save;
        [Callback("save_click")]
        private void OnSaveClick()
        {
            OnSave(false);
        }
        [Callback("save_and_edit_click")]
        [Callback("save_and_show_click")]
        private void OnSaveAndEditClick()
        {
            OnSave(true);
        }
        private void OnSave(bool withAction)
        {
            // Starting always allows the save; Completed receives the new record's view model or
            // the exception.
            var ae = new AddRecordAsyncEventArgs
            {
                Starting = () => Task.FromResult(true),
                Completed = (vm, exception) =>
                {
                    // On failure the error is shown and the dialog stays open so the input can be
                    // corrected.
                    if(exception != null)
                    {
                        MessageBoxUtils.ShowException(exception);
                        return;
                    }

                    if(withAction)
                    {
                        // Only an action whose payload is a CRM add-in action with the remembered
                        // id qualifies; if none matches, the dialog closes without raising
                        // anything.
                        var action = vm.Actions.FirstOrDefault(fa =>
                         fa.Payload is CrmAddinActionModel model && model.ActionId == _editButtonActionId);
                        if(action != null)
                            PerformCrmAction.Raise(this, new CrmAddinActionViewModelEventArgs(action));
                    }
                    Close();
                }
            };
            // With no Save subscriber nothing happens and the dialog stays open.
            Save?.Invoke(this, ae);
        }
        [Callback("cancel_click")]
        private void OnCancel()
        {
            Close();
        }
        [Callback("type_changed")]
        private void OnTypeChanged(EventData e)
        {
            OnTypeChanged();
        }
        private void SecondarySaveButton(string type, bool enabled)
        {
            this.SendFromCSharp("secondary_save_button", new { type, visible = !enabled });
        }
        private void VisibleField(string field, bool visible)
        {
            // The page flag is inverted, so visible true clears "hidden"; EnableField does the
            // same with "disabled".
            this.SetFieldProperty(field, "hidden", !visible);
        }
        private void EnableField(string field, bool enabled)
        {
            this.SetFieldProperty(field, "disabled", !enabled);
        }
        private void MaxLengthField(string field, int length)
        {
            this.SetFieldProperty(field, "maxLength", length);
        }
        private void UpdateFields()
        {
            // Lengths are reapplied on every type change: notes allow 32768 characters and the
            // other text fields 255.
            MaxLengthField("firstName", 255);
            MaxLengthField("lastName", 255);
            MaxLengthField("name", 255);
            MaxLengthField("company", 255);
            MaxLengthField("notes", 32768);
            MaxLengthField("email", 255);

            var type = SelectedRecordType;

            // Types with split names show first and last name inputs and hide the single name;
            // otherwise the single name shows, enabled only when the type has a contact name.
            if(type?.HasFirstNameLastName == true)
            {
                VisibleField("name", false);
                VisibleField("firstName", true);
                EnableField("firstName", true);
                VisibleField("lastName", true);
                EnableField("lastName", true);
            }
            else
            {
                VisibleField("name", true);
                EnableField("name", type?.HasContactName ?? false);
                VisibleField("firstName", false);
                VisibleField("lastName", false);
            }

            // With no type selected, company, notes and email are all disabled.
            EnableField("company", type?.HasCompanyName ?? false);
            EnableField("notes", type?.HasNotes ?? false);
            EnableField("email", type?.HasEmail ?? false);

            var numberOfTypeIds = false;
            if(type != null)
            {
                // Builds an empty record to list the type's phone fields in ordinal order; for
                // example Mobile (ordinal 1) and Work (ordinal 2) give two entries, Mobile is
                // preselected and the selector is enabled.
                var list = type.CreateEmptyRecord().Fields.Where(w => w.WellKnownName == FieldWellKnownName.Phone).OrderBy(o => o.Ordinal)
                    .Select(s => new { id = s.DescriptorId, name = s.Name }).ToArray();
                this.SetFieldValue("numberTypes", list);
                if(list.Any())
                    NumberTypeId = list.First().id;
                // A single phone field leaves nothing to choose, so the selector stays disabled,
                // as it does when there is no type.
                numberOfTypeIds = list.Length > 1;
            }
            EnableField("numberTypes", numberOfTypeIds);
        }
        private void UpdateWindow()
        {
            var type = SelectedRecordType;
            if(type == null)
                return;

            var actions = type.CreateEmptyRecord().Actions;
            var button = false;
            var label = "edit";
            // The edit-mode action takes precedence over plain show, which switches the label to
            // "show"; with neither action, the button flag stays false.
            if(actions.Any(a => a.ActionId == "ShowRecordInEditMode"))
            {
                _editButtonActionId = "ShowRecordInEditMode";
                button = true;
            }
            else if(actions.Any(a => a.ActionId == "ShowRecord"))
            {
                label = "show";
                _editButtonActionId = "ShowRecord";
                button = true;
            }
            SecondarySaveButton(label, button);
        }
        private void OnTypeChanged()
        {
            UpdateFields();
            UpdateWindow();
            // wait for layout
            Post(() =>
            {
                if(ApplyCenterLocationOnce())
                    Show();
            });
        }
        public event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;
    }
}
