/*
 * Presents one CRM address-book record as a search result. The constructor copies name, company,
 * phones and display text from the record, then builds a record-type child, a colored contact-type
 * badge, an avatar thumbnail and a synchronized action list. Actions are the record's non-call
 * actions, plus a show-contact entry when related data is allowed. Child view models are activated
 * with this object as owner and deactivated with it. While active, it listens for configuration
 * updates and reapplies action visibility. CopyToClipboard flattens the shown data into lines of
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Domain.Utils;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Managers;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Utils;
using IXRIRIX.Presentation.ViewModels.Dialpad;

namespace IXRIRIX.Presentation.ViewModels
{
	public class SearchAddressBookRecordViewModel : SearchViewModel, ViewModelWithLifecycle.IOwner
	{
		public interface IServices : CrmAddinActionViewModel.IServices, AddressBookRecordTypeViewModel.IServices
		{
			IThumbnailImageProfileProvider ThumbnailImageProfileProvider { get; }
			IConfigManager ConfigManager { get; }
			UcSession Session { get; }
		}

		private readonly IServices _services;

		public CrmAddressBookRecordModel RecordModel { get; }
		public string FirstName { get; }
		public string LastName { get; }

		public ObservableCollectionEx<CrmAddinActionViewModel> Actions { get; } = new ObservableCollectionEx<CrmAddinActionViewModel>();

		public SearchAddressBookRecordViewModel(CrmAddressBookRecordModel model, string addinDescription, IServices services)
			: base(model.RecordId, model.Addin.AddinId, addinDescription, model.Addin.Priority)
		{
			_services = services;
			RecordModel = model;
			ContactName = model[FieldWellKnownName.ContactName].ToSafeString();
			CompanyName = model[FieldWellKnownName.CompanyName].ToSafeString();
			FirstName = model[FieldWellKnownName.FirstName].ToSafeString();
			LastName = model[FieldWellKnownName.LastName].ToSafeString();
			DisplayText = model.DisplayText;

			// Empty phone values are dropped; TempPhones joins the remaining ones, one per line.
			var phones = model.Fields.Where(w => w.WellKnownName == FieldWellKnownName.Phone).Select(s => s.Value.ToSafeString()).Where(w => !w.IsNullOrEmpty()).ToArray();
			Phones = phones;
			TempPhones = string.Join(Environment.NewLine, phones);
			// ActivateInline is given this object as owner, which is matched by Deactivate(this)
			// in InnerDeactivate.
			RecordType = new AddressBookRecordTypeViewModel(model.RecordType, services).ActivateInline(this);
			if (!model.ContactType.IsNullOrEmpty())			
				ContactType = new ColoredTextViewModel(model.ContactType, ColorUtils.GetContactTypeColor(model.ContactType));

			// Call actions are excluded. The record itself is appended as the source of a
			// show-contact action, but only when the environment, the session feature and the
			// add-in all enable related data.
			var actions = new List<object>(model.Actions.Where(w => w.SpecialKind != AddinActionKind.CallAction).Cast<object>());
			var checkRelatedData = _services.Session.CheckFeature(ControlledFeature.ShowRelatedData);
			if (UcEnvironment.IsRelatedDataEnabled && checkRelatedData && model.Addin.HasRelatedDataEnabledAddins)
			{
				actions.Add(model);
			}

			// Each item's key is the action's UniqueId, or the fixed "#showContact" for the record
			// entry. Any other item type throws NotSupportedException, in both the key selector
			// and the factory.
			Actions.Synchronize2(actions,
				vm => vm.Id,
				mdl => mdl is CrmAddinActionModel actionModel ? actionModel.UniqueId :
						mdl is CrmAddressBookRecordModel ? "#showContact" : throw new NotSupportedException("Not supported type"),
				mdl => mdl is CrmAddinActionModel actionModel ? new CrmAddinActionViewModel(actionModel, _services).ActivateInline(this) :
					 mdl is CrmAddressBookRecordModel recordModel ? CrmAddinActionViewModel.ShowContactFromAddressBook(recordModel, _services).ActivateInline(this) :
					 throw new NotSupportedException("Not supported type"));
			// A thumbnail is made only when a profile is available. Initials supply its text, with
			// an empty string when they are null.
			if (services.ThumbnailImageProfileProvider?.ThumbnailImageProfile != null)
				Avatar = ImageService.Default.CreateThumbnail(services.ThumbnailImageProfileProvider.ThumbnailImageProfile, (RawImage)model[FieldWellKnownName.Picture], Initials ?? "");

			// Applies config-driven visibility once at construction, before the ConfigUpdated
			// subscription that is added on activation.
			UpdateFromConfig();
		}
		/// <summary>
		/// Unsubscribes first, then releases every child view model this owner activated: the
		/// record type and each action.
		/// </summary>
		protected override void InnerDeactivate()
		{
			_services.ConfigManager.ConfigUpdated -= ConfigManagerOnConfigUpdated;
			RecordType.Deactivate(this);
			Actions.ForEach(f => f.Deactivate(this));
		}
		protected override void InnerActivate()
		{
			_services.ConfigManager.ConfigUpdated += ConfigManagerOnConfigUpdated;
		}
		private void UpdateFromConfig()
		{
			ViewModelUtils.UpdateActions(Actions.ToArray(), _services.ConfigManager, CrmActionUtils.IncludeActivitesKind.DoNotInclude);
		}
		private void ConfigManagerOnConfigUpdated(object sender, System.EventArgs e)
		{
			// Runs the visibility update through UiContext.Execute rather than directly inside the
			// event handler.
			UiContext.Execute(UpdateFromConfig);
		}
		public void CopyToClipboard()
		{
			var builder = new StringBuilder();
			// ContactName stands in for the first and last names; only when it is empty does each
			// non-empty name part get its own line. Company, display text, phones and visible
			// action URLs follow in that order.
			if (!ContactName.IsNullOrEmpty())
				builder.AppendLine(ContactName);
			else
			{
				if (!FirstName.IsNullOrEmpty())
					builder.AppendLine(FirstName);
				if (!LastName.IsNullOrEmpty())
					builder.AppendLine(LastName);
			}
			if (!CompanyName.IsNullOrEmpty())
				builder.AppendLine(CompanyName);
			if (!DisplayText.IsNullOrEmpty())
				builder.AppendLine(DisplayText);
			foreach (var phone in Phones)
				builder.AppendLine(phone);
			foreach (var action in ViewModelUtils.SaveVisibleActionsWithUrls(Actions))
			{
				builder.AppendLine(action);
			}
			Platform.Current.CopyToClipboard(builder.ToString());
		}

		public AddressBookRecordTypeViewModel RecordType { get; }
		public ColoredTextViewModel ContactType { get; }

		public string[] Phones { get; }
		public string TempPhones { get; }

		public string Initials
		{
			get
			{
				// Initials prefer ContactName, then "First Last", then the company name. Trimming
				// the result lets whitespace-only initials fall through to the company.
				var initialsCandidate = ContactName;
				if (initialsCandidate.IsNullOrEmpty())
					initialsCandidate = FirstName + " " + LastName;
				var initials = initialsCandidate.ExtractInitials().Trim();
				if (initials.IsNullOrEmpty())
					initials = CompanyName.ExtractInitials();
				return initials;
			}
		}

		public string CompanyName { get; }
		public string ContactName { get; }
		public RawImage Avatar { get; }
		public string DisplayText { get; }
	}
}
