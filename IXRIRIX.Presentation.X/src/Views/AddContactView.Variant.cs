/*
 * A web-window form for adding an address-book record, exposing its values to a presenter through
 * IAddRecordFragment. The form's data lives in the page: each property reads or writes a named
 * page field. Assigning SupportedRecordTypes fills the type list, selects the first entry and runs
 * OnTypeChanged, which reconfigures the fields and the secondary save button and then may show the
 * window. A save click raises Save with a callback that reports errors, can raise PerformCrmAction
 * for the selected type's view action, and closes the window.
 */
using MyWebWindow;
using MyWebWindow.Extensions;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Models;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Extensions;

namespace IXRIRIX.Presentation.X.Views
{
	[ViewBehaviour(ViewCreationMethod.OnUiRequest, ShowOnNavigate = false)]
	public partial class AddContactView : BaseTranslatableView, IAddRecordFragment
	{
		protected override string OriginalTitle => Title;

		protected override void OnContentLoaded(JavaScriptEventEventArgs e)
		{
			base.OnContentLoaded(e);
			_presenter.View = this;
		}

		protected override void OnFormResize(EventData e)
		{
			// Only the height comes from the page payload; the width stays at the window's current
			// Width.
			NativeWebWindow.ContentSize = new Size(Width, e.Payload.Value<int>("height")).ScalingAware();
		}

		#region IAddRecordFragment
		public string NumberTypeId
		{
			get { return this.GetFieldValueAs<string>("numberType"); }
			private set { this.SetFieldValue("numberType", value); }
		}
		public string Number
		{
			get { return this.GetFieldValueAs<string>("number"); }
			set { this.SetFieldValue("number", value); }
		}
		public string ContactName
		{
			get { return this.GetFieldValueAs<string>("name"); }
			set { this.SetFieldValue("name", value); }
		}
		public string CompanyName
		{
			get { return this.GetFieldValueAs<string>("company"); }
			set { this.SetFieldValue("company", value); }
		}
		public string Notes
		{
			get { return this.GetFieldValueAs<string>("notes"); }
			set { this.SetFieldValue("notes", value); }
		}
		public string Email
		{
			get { return this.GetFieldValueAs<string>("email"); }
			set { this.SetFieldValue("email", value); }
		}
		public AddressBookRecordTypeViewModel SelectedRecordType
		{
			get
			{
				// The page holds the selected type as QuickId text, which is matched against the
				// cached types; the result is null when nothing matches.
				var qid = SelectedRecordTypeQuickId;
				return _supportedRecordTypes.FirstOrDefault(f => f.QuickId == qid);
			}
		}
		public string SelectedRecordTypeId => SelectedRecordType?.Id;
		public bool OnlyEditableTypes => false;
		uint SelectedRecordTypeQuickId
		{
			get { return this.GetFieldValueAs<uint>("type"); }
			// Written as text because the page's option ids are strings, as built in
			// SupportedRecordTypes.
			set { this.SetFieldValue("type", value.ToString()); }
		}
		public AddressBookRecordTypeViewModel[] SupportedRecordTypes
		{
			set
			{
				_supportedRecordTypes = value;
				// Each type becomes an option with id set to its QuickId as text and name set to
				// its translated name, e.g. QuickId 7 gives id "7".
				var types = value
					.ToEnumerableWithNullCheck()
					.Select(s => new {id = s.QuickId.ToString(), name = s.TranslatedDisplayName})
					.ToArray();
				this.SetFieldValue("types", types);

				if (types.Any())
				{
					// The first option is selected by converting its id back, e.g. "7" to 7; the
					// form is then reconfigured for that type.
					SelectedRecordTypeQuickId = Convert.ToUInt32(types.First().id);
					OnTypeChanged();
				}
			}
		}

		public IAddinImageProfileProvider AddinImageProfileProvider => null;

		public event EventHandler<AddRecordAsyncEventArgs> Save;

		[Callback("save_click")]
		void OnSaveClick()
		{
			OnSave(false);
		}

		[Callback("save_and_edit_click")]
		[Callback("save_and_show_click")]
		void OnSaveAndEditClick()
		{
			OnSave(true);
		}

		void OnSave(bool withAction)
		{
			var evtArg = new AddRecordAsyncEventArgs
			{
				Starting = () => Task.FromResult(true),
				Completed = (vm, exception) =>
				{
					if (exception != null)
					{
						MessageBoxUtils.ShowException(exception, "Error");
						return;
					}

					if (withAction)
					{
						// _editButtonActionId was set by UpdateWindow for the selected type; if
						// the saved record has no action with that id, nothing is raised.
						var action = vm.Actions.FirstOrDefault(s => s.Payload is CrmAddinActionModel m && m.ActionId == _editButtonActionId);
						if (action != null)
							PerformCrmAction.Raise(this, new CrmAddinActionViewModelEventArgs(action));
					}

					// Reached only without an exception, so a failed save leaves the window open
					// for another try.
					Close();
				},
			};
			// With no Save subscriber nothing happens and the window stays open.
			Save?.Invoke(this, evtArg);
		}

		[Callback("cancel_click")]
		void OnCancel()
		{
			Close();
		}

		[Callback("type_changed")]
		void OnTypeChanged(EventData e)
		{
			OnTypeChanged();
		}

		void SecondarySaveButton(string type, bool enabled)
		{
			this.SendFromCSharp("secondary_save_button", new {type = type, visible = !enabled});
		}

		void VisibleField(string field, bool visible)
		{
			// The page takes negative flags, so visible and enabled are inverted into hidden and
			// disabled.
			this.SetFieldProperty(field, "hidden", !visible);
		}

		void EnableField(string field, bool enabled)
		{
			this.SetFieldProperty(field, "disabled", !enabled);
		}

		void MaxLengthField(string field, int length)
		{
			this.SetFieldProperty(field, "maxLength", length);
		}

		void UpdateFields()
		{
			// Limits are reapplied on every type change; notes allow 32768 characters (1024 * 32).
			MaxLengthField("firstName", 255);
			MaxLengthField("lastName", 255);
			MaxLengthField("name", 255);
			MaxLengthField("company", 255);
			MaxLengthField("notes", 1024 * 32);
			MaxLengthField("email", 255);

			var t = SelectedRecordType;
			// A null type, when no type matches, takes the else branch: the single name field is
			// shown but disabled, as are company, notes and email.
			if (t?.HasFirstNameLastName == true)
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
				EnableField("name", t?.HasContactName == true);
				VisibleField("firstName", false);
				VisibleField("lastName", false);
			}

			EnableField("company", t?.HasCompanyName == true);
			EnableField("notes", t?.HasNotes == true);
			EnableField("email", t?.HasEmail == true);

			var numberTypeEnabled = false;
			if (t != null)
			{
				// Number types are the fields of an empty record of this type whose well-known
				// name is NumberType, in ordinal order.
				var numberTypeFields = t
					.CreateEmptyRecord()
					.Fields
					.Where(w => w.WellKnownName == FieldWellKnownName.NumberType)
					.OrderBy(o => o.Ordinal)
					.Select(s => new {id = s.DescriptorId, name = s.Name})
					.ToArray();

				this.SetFieldValue("numberTypes", numberTypeFields);

				// The first option becomes the default; with no options, NumberTypeId keeps its
				// previous value.
				if (numberTypeFields.Any())
					NumberTypeId = numberTypeFields.First().id;

				// Choosing is enabled only with two or more options, so a single option is shown
				// but locked.
				numberTypeEnabled = numberTypeFields.Length > 1;
			}

			EnableField("numberTypes", numberTypeEnabled);
		}

		void UpdateWindow()
		{
			var t = SelectedRecordType;
			if (t == null)
				return;

			var actions = t.CreateEmptyRecord().Actions;

			var showSecondary = false;
			string type = "edit";
			// ShowRecordInEditMode wins over ShowRecord; if neither exists, _editButtonActionId
			// keeps its earlier value.
			if (actions.Any(a => a.ActionId == "ShowRecordInEditMode"))
			{
				_editButtonActionId = "ShowRecordInEditMode";
				showSecondary = true;
			}
			else if (actions.Any(a => a.ActionId == "ShowRecord"))
			{
				type = "show";
				_editButtonActionId = "ShowRecord";
				showSecondary = true;
			}

			SecondarySaveButton(type, showSecondary);
		}

		private void OnTypeChanged()
		{
			UpdateFields();
			UpdateWindow();

			// Show runs only when ApplyCenterLocationOnce returns true.
			this.Post(() =>
			{
				if (ApplyCenterLocationOnce())
					Show();
			});
		}
		#endregion

		#region ICrmAddinActionFragment
		/// <summary>
		/// Raised from OnSave's completion after a save-and-edit or save-and-show click.
		/// </summary>
		public event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;
		#endregion
	}
}
