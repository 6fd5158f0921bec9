/*
 * Shows one address-book record as an editable form inside a web window and sends the user's edits
 * back to whoever handles its events. Setting RecordViewModel builds one editor descriptor per
 * field and sends the list to the page as "load_config", then sets the buttons and the title. The
 * page answers through the [Callback] methods. Save writes the submitted values into the fields,
 * matched by DummyId, and raises Op together with delete. Phone, email and website actions raise
 * Action. The window is sized and shown only from OnFormResize, through the shared _scheduler that
 * OnGone disposes.
 */
using Newtonsoft.Json.Linq;
using MyWebWindow;
using MyWebWindow.Utils;
using MyWebWindow.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.X.Views
{
    [ViewBehaviour(ViewCreationMethod.SingleOfAState, ShowOnNavigate = false)]
    public partial class ContactView : BaseTranslatableView, IAddressBookRecordEditFragment, IThumbnailImageProfileProvider
    {
        /// <summary>
        /// The three brandable images are turned into data URIs and sent in one "load_icons"
        /// message, so the page gets every action icon from a single call.
        /// </summary>
        [BrandableMethod]
        void OnBranding(
            [Brandable("ActionDialImage", Modifier = BrandingModifiers.WithFallback)] RawImage dialActionImage,
            [Brandable("ActionEmailImage", Modifier = BrandingModifiers.WithFallback)] RawImage emailActionImage,
            [Brandable("ActionWebsiteImage2", Modifier = BrandingModifiers.WithFallback)] RawImage actionWebsiteImage)
        {
            // since WebWindow may not be ready yet, we use a delayed post to ensure this. Even indirect call may try to access DOM elements.
            this.Post(() =>
            {
                this.SendFromCSharp("load_icons", new
                {
                    dial_icon_str = dialActionImage.ToDataUri(),
                    email_icon_str = emailActionImage.ToDataUri(),
                    website_icon_str = actionWebsiteImage.ToDataUri()
                });
            }, TimeSpan.FromMilliseconds(200));
        }

        /// <summary>
        /// The scheduler used by OnFormResize is released once the view is gone.
        /// </summary>
        protected override void OnGone()
        {
            base.OnGone();

            _scheduler.Dispose();
        }

        /// <summary>
        /// The page reports its content size. That size is scaled with ScalingAware and applied
        /// after a half-second delay through the scheduler instead of right away.
        /// </summary>
        protected override void OnFormResize(EventData e)
        {
            base.OnFormResize(e);

            var size = new Size(
                e.Payload.Value<int>("width"),
                e.Payload.Value<int>("height")).ScalingAware();

            _scheduler.ScheduleAction(TimeSpan.FromSeconds(0.5), () =>
            {
                // Width has no upper limit, but height is capped at the content height and the
                // minimum is the content size. For a page reporting 400x600, the window can grow
                // wider but stays 600 high and never shrinks below 400x600, before scaling.
                this.NativeWebWindow.ContentMaxSize = new Size(int.MaxValue, size.Height);
                this.NativeWebWindow.ContentSize = size;
                this.NativeWebWindow.ContentMinSize = size;

                // finally show window
                this.ApplyCenterLocationOnce();
                // The class attribute sets ShowOnNavigate to false, so in this code the window
                // becomes visible here, only after its size has been applied.
                this.Show();
            });
        }

        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);

            // apply branding
            this.ApplyBranding();

            // The presenter receives this view only after the page has loaded and branding has
            // been applied.
            this.NativeWebWindow.SizeChanged += new EventHandler(NativeWebWindow_SizeChanged);

            _presenter.View = this;
        }

        private void NativeWebWindow_SizeChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// OnSave and OnDelete raise this with arguments from CreateOpArgs, so the handler's
        /// Starting and Completed callbacks drive the loading state and closing.
        /// </summary>
        public event EventHandler<AddressBookRecordOpAsyncEventArgs> Op;

        /// <summary>
        /// Every assignment re-renders the form and the buttons, even the same or a null model.
        /// With null, no fields are sent, both buttons are hidden and the title becomes ": ".
        /// </summary>
        public AddressBookRecordViewModel RecordViewModel
        {
            get { return _recordViewModel; }
            set
            {
                _recordViewModel = value;
                OnRecordChanged();
            }
        }

        private void LoadButtonsAndTitle()
        {
            // An existing record of an editable type shows both Delete and Save. A new record of
            // an editable type shows only Save. A type that cannot show edit mode shows neither. A
            // null model counts as neither new nor editable.
            var remove = _recordViewModel?.IsNew == false && _recordViewModel.RecordType.CanShowInEditMode;
            var showSave = _recordViewModel?.RecordType.CanShowInEditMode == true;
            this.SendFromCSharp("set_button_state", new
            {
                show_delete = remove,
                show_save = showSave
            });

            // update title           
            NativeWebWindow.Title = $"{RecordViewModel?.RecordModel.Addin.Name}: {RecordViewModel?.RecordModel.RecordType.Name}";
        }

        // when the source record changes:
        private void OnRecordChanged()
        {
            // 1) Render input fields
            PopulateData();

            // 2) load buttons
            LoadButtonsAndTitle();
        }

        /// <summary>
        /// Builds the {editorType, attr} pair the page expects for one field. The DummyId becomes
        /// the element id, and OnSave later uses it to map values back. For example, a Notes field
        /// becomes a TextArea with maxLength 32768, and a Phone field becomes an ActionTextBox with
        /// the name "DialActionImage" and maxLength 255.
        /// </summary>
        private object CreateField(AddressBookFieldViewModel fvm, bool isReadonly = false)
        {
            string editorType;
            var name = fvm.TranslatedName;
            var value = fvm.DisplayValue?.ToString();

            // common properties:
            Dictionary<string, object> attr = new Dictionary<string, object>()
            {
                { "id", fvm.DummyId },
                { "readonly", isReadonly },
                { "value", value },
            };

            // if it is a picture, we do not have a title and the formatter does not work:
            if (fvm.Field.WellKnownName != FieldWellKnownName.Picture)
            {
                attr["title"] = name;
            }

            switch (fvm.Field.WellKnownName)
            {
                case FieldWellKnownName.Picture:
                    editorType = "Picture";
                    // For a picture, the text value set above is replaced by the image's data URI,
                    // or by null when there is no image.
                    attr["value"] = ((RawImage)fvm.DisplayValue)?.ToDataUri();
                    break;
                case FieldWellKnownName.Phone:
                case FieldWellKnownName.Email:
                case FieldWellKnownName.Website:
                    // custom action button:
                    editorType = "ActionTextBox";
                    string icon = null;

                    if (fvm.Field.WellKnownName == FieldWellKnownName.Email)
                    {
                        icon = "EmailActionImage";
                    }
                    else if (fvm.Field.WellKnownName == FieldWellKnownName.Phone)
                    {
                        icon = "DialActionImage";
                    }
                    else if (fvm.Field.WellKnownName == FieldWellKnownName.Website)
                    {
                        icon = "ActionWebsiteImage";
                    }

                    // The icon is passed only as a name in the attributes, next to the field's
                    // value.
                    attr["icon"] = icon;
                    attr["maxLength"] = 255;
                    break;
                case FieldWellKnownName.AccountNumber:
                    // half text box:
                    editorType = "HalfTextBox";
                    attr["maxLength"] = 255;
                    break;
                case FieldWellKnownName.Title:
                case FieldWellKnownName.Notes:
                    editorType = "TextArea";
                    attr["maxLength"] = 32768;
                    break;
                default:
                    // regular input box:
                    editorType = "TextBox";
                    attr["maxLength"] = 255;
                    break;
            }

            // wrap in an anonymous type to express TS generic type
            return new
            {
                editorType,
                attr,
            };
        }

        /// <summary>
        /// The view supplies its own thumbnail profile. That profile is created once per view, on
        /// first use, with a 128x128 size adjusted for display scaling.
        /// </summary>
        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider { get { return this; } }

        private Lazy<ThumbnailImageProfile> _thumbnailImageProfile =
            new Lazy<ThumbnailImageProfile>(() => new ThumbnailImageProfile
            {
                ImageSize = new Size(128, 128).ScalingAware().ToUcSizeF()
            });

        public ThumbnailImageProfile ThumbnailImageProfile
        {
            get { return _thumbnailImageProfile.Value; }
        }

        /// <summary>
        /// Only payload properties whose names match a field's DummyId are applied, and other names
        /// are ignored. Fields missing from the payload keep their current EditValue. ToDictionary
        /// throws if two fields share a DummyId.
        /// </summary>
        [Callback("save")]
        private void OnSave(EventData e)
        {
            // map client values back:
            var map = RecordViewModel.Fields.ToDictionary(d => d.DummyId, d => d);

            string contentType = null;
            string fileName = null;

            foreach (JProperty p in e.Payload.OfType<JProperty>())
            {
                if (map.TryGetValue(p.Name, out AddressBookFieldViewModel fvm))
                {
                    // convert the Value to underlying type
                    if (fvm.EditorType == FieldType.Image)
                    {
                        // Image fields come back as data URIs, which are decoded to bytes, and the
                        // decoded content type is kept with the new RawImage.
                        var bytes = HtmlUtils.FromDataUri(p.Value.ToString(), out contentType, out fileName);
                        fvm.EditValue = new RawImage(bytes, contentType);
                    }
                    else
                    {
                        fvm.EditValue = p.Value.ToString();
                    }
                }
            }

            // kickoff
            Op?.Invoke(this, CreateOpArgs(AddressBookRecordOpAsyncEventArgs.OpType.Save));
        }

        private AddressBookFieldViewModel GetFieldByDummyId(string did)
        {
            return RecordViewModel.Fields.FirstOrDefault(f => f.DummyId == did);
        }

        /// <summary>
        /// The payload carries the field id and the current text. The field's well-known name
        /// decides whether a call, an email or a website request is raised. Only the phone request
        /// gets an exception handler here.
        /// </summary>
        [Callback("action_click")]
        private void OnAction(EventData e)
        {
            // get dummyId from parameters
            var did = e.Payload.Value<string>("id");
            var value = e.Payload.Value<string>("value");
            var fvm = GetFieldByDummyId(did);

            if (fvm.Field.WellKnownName == FieldWellKnownName.Phone)
            {
                Action?.Raise(this, FragmentActionEventArgs.MakeCall(value, default, MessageBoxUtils.MakeCallExceptionHandler));
            }
            else if (fvm.Field.WellKnownName == FieldWellKnownName.Email)
            {
                Action?.Raise(this, FragmentActionEventArgs.Email(value, default, default));
            }
            else if (fvm.Field.WellKnownName == FieldWellKnownName.Website)
            {
                Action?.Raise(this, FragmentActionEventArgs.Website(value, default, default));
            }
        }

        /// <summary>
        /// async void is needed because the page invokes this as a callback. ConfigureAwait(true)
        /// resumes on the captured context, so the later SendFromCSharp call and any error dialog
        /// run there.
        /// </summary>
        [Callback("update_picture")]
        private async void OnUpdatePicture()
        {
            var imagePath = await Platform.Current.ShowFilePickerDialog(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), new Dictionary<string, string[]> {
                    {
                        "JPEG files",  new string[] { "jpg", "jpeg" }
                    },
                    {
                        "PNG files",  new string[] { "png" }
                    },
                }).ConfigureAwait(true);

            // A null path means the picker returned no file, and nothing changes.
            if (imagePath == null)
            {
                return;
            }

            try
            {
                var image = new RawImage(File.ReadAllBytes(imagePath));

                // find target
                var fvm = this.RecordViewModel.Fields.Single(s => s.EditorType == FieldType.Image);

                // The new image only updates the page control. It reaches the view model when the
                // page later submits it through save as a data URI.
                this.SendFromCSharp("update_controls", (object)new[]
                {
                    new
                    {
                        id = fvm.DummyId,
                        value = image.ToDataUri()
                    }
                });
            }
            catch (Exception x)
            {
                MessageBoxUtils.ShowException(x);
            }
        }

        /// <summary>
        /// This works like OnAction, but unknown ids are ignored, and email and website requests
        /// also get the generic exception handler.
        /// </summary>
        [Callback("user_interaction")]
        private void OnUserInteraction(EventData e)
        {
            // get dummyId from parameters
            var id = e.Payload.Value<string>("id");
            var value = e.Payload.Value<string>("value");
            var field = RecordViewModel?.Fields.FirstOrDefault(f => f.DummyId == id);

            if (field == null)
            {
                return;
            }

            if (field.Field.WellKnownName == FieldWellKnownName.Phone)
            {
                Action?.Raise(this, FragmentActionEventArgs.MakeCall(value, default, MessageBoxUtils.MakeCallExceptionHandler));
            }
            else if (field.Field.WellKnownName == FieldWellKnownName.Email)
            {
                Action?.Raise(this, FragmentActionEventArgs.Email(value, default, default, completed: MessageBoxUtils.GenericExceptionHandler));
            }
            else if (field.Field.WellKnownName == FieldWellKnownName.Website)
            {
                Action?.Raise(this, FragmentActionEventArgs.Website(value, default, MessageBoxUtils.GenericExceptionHandler));
            }
        }

        /// <summary>
        /// Cancel closes the window without raising Op, so field edits made in the page are not
        /// written to the view model.
        /// </summary>
        [Callback("cancel")]
        void OnCancel()
        {
            Close();
        }

        [Callback("delete")]
        private void OnDelete()
        {
            Op?.Invoke(this, CreateOpArgs(AddressBookRecordOpAsyncEventArgs.OpType.Delete));
        }

        private void SetLoading(bool loading = true)
        {
            this.SendFromCSharp("set_loading", loading);
        }

        /// <summary>
        /// Starting turns on the page's loading state. On failure, Completed shows the exception
        /// and only then clears loading, so the form stays open with the user's input. On success
        /// it closes the window.
        /// </summary>
        private AddressBookRecordOpAsyncEventArgs CreateOpArgs(AddressBookRecordOpAsyncEventArgs.OpType opType)
        {
            return new AddressBookRecordOpAsyncEventArgs(RecordViewModel, opType)
            {
                Starting = () =>
                {
                    SetLoading(true);
                    return Task.FromResult(true);
                },
                Completed = async (exception) =>
                {
                    if (exception != null)
                    {
                        await MessageBoxUtils.ShowException(exception);

                        SetLoading(false);
                    }
                    else
                    {
                        Close();
                    }
                }
            };
        }

        private void PopulateData()
        {
            // Existing records whose type cannot show edit mode are read-only. New records are
            // always editable.
            bool isReadOnly = RecordViewModel?.IsNew == false && RecordViewModel.RecordType.CanShowInEditMode == false;
            // Fields are sent in Ordinal order, and each one goes through CreateField with the
            // same read-only flag.
            var fields = RecordViewModel?.Fields.ToEnumerableWithNullCheck()
                .OrderBy(o => o.Field.Ordinal)
                .Select(s => CreateField(s, isReadOnly))
                .ToArray();

            // make them available in the DOM
            this.SendFromCSharp("load_config", (object)fields);
        }

        protected override void OnLanguageChanged(object sender, System.EventArgs e)
        {
            base.OnLanguageChanged(sender, e);

            // The update is posted to run later, and each field id is re-sent with its
            // TranslatedName as read at that time.
            this.Post(() =>
            {
                // translations need to be refreshed in UI
                this.SendFromCSharp("update_controls", (object)RecordViewModel?.Fields.ToEnumerableWithNullCheck().Select(s => new { id = s.DummyId, text = s.TranslatedName }).ToArray());
            });
        }

        /// <summary>
        /// Raised for call, email and website requests from OnAction and OnUserInteraction, with
        /// the value taken from the page.
        /// </summary>
        public event EventHandler<FragmentActionEventArgs> Action;
    }
}
