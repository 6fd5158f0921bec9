/*
 * Exposes one named property of a peer view model as a displayable row, with an optional action
 * and its icon. The constructor reads the property's current value as a string. While the row is
 * active, it listens to the peer's PropertyChanged events and re-reads the value only when the
 * changed name matches. Setting Action also fills ActionDescription, and setting ActionIconName
 * reloads ActionIcon from the branding images.
 */
using System;
using System.ComponentModel;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Diagnostics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.RDP;

namespace IXRIRIX.Presentation.ViewModels
{
	public class PeerInfoViewModel : TranslatableViewModel
	{
		private string _category;
		private string _value;
        private PeerAction _action = PeerAction.None;
        private string _actionIconName;

        public PeerInfoViewModel(PeerHubModelViewModel peer, string propertyName)
		{
			Peer = peer;
			PropertyName = propertyName;
            // The Id joins the peer's Id with the property name, so rows for different properties
            // of one peer get different Ids.
            Id = peer.Id + propertyName;
            // Reading the value here fills Value even before the row is activated and starts
            // listening.
            UpdateValue();
        }

        public PeerHubModelViewModel Peer { get; }
        public string PropertyName { get; }

        protected override void InnerActivate()
        {
            base.InnerActivate();
            // The handler added here is removed again in InnerDeactivate, so activation and
            // deactivation must stay paired for the peer to stop updating this row.
            Peer.PropertyChanged += PeerOnPropertyChanged;
        }

        private void UpdateValue()
        {
            Value = Peer.GetPropertyValueAs<string>(PropertyName);
        }

        private void PeerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PropertyName)
                UpdateValue();
        }

        protected override void InnerDeactivate()
        {
            base.InnerDeactivate();
            Peer.PropertyChanged -= PeerOnPropertyChanged;
        }

        private string _translatedCategory;

        public string TranslatedCategory
        {
            get => _translatedCategory;
            private set => SetField(ref _translatedCategory, value);
        }

        /// <summary>
        /// The attribute names TranslatedCategory as the counterpart that holds the translated text
        /// of Category.
        /// </summary>
        [Translatable(nameof(TranslatedCategory))]
        public string Category
        {
            get => _category;
            set => SetField(ref _category, value);
        }

        public string Value
        {
            get => _value;
            private set => SetField(ref _value, value);
        }

        private RawImage _actionIcon;

        public RawImage ActionIcon
	    {
	        get => _actionIcon;
            set => SetField(ref _actionIcon, value);
	    }

	    public string ActionIconName
	    {
	        get => _actionIconName;
	        set
	        {
	            // The icon is reloaded only when SetField reports that the name actually changed.
	            if (SetField(ref _actionIconName, value))
	                UpdateActionIcon();
	        }
	    }

	    public PeerAction Action
        {
            get => _action;
            set
            {
                // An unchanged value leaves ActionDescription as it is.
                if (!SetField(ref _action, value)) return;
                switch (value)
                {
                    // Both dial variants share the description "Dial"; any value outside the
                    // listed cases falls through to an empty description.
                    case PeerAction.Dial:
                    case PeerAction.DialNoPrefix:
                        ActionDescription = "Dial";
                        break;
                    case PeerAction.Email:
                        ActionDescription = "E-mail";
                        break;
                    case PeerAction.None:
                    default:
                        ActionDescription = String.Empty;
                        break;
                }
            }
        }

        private string _actionDescription;
        private string _translatedActionDescription;

        public string TranslatedActionDescription
	    {
	        get => _translatedActionDescription;
            set => SetField(ref _translatedActionDescription, value);
	    }

	    [Translatable(nameof(TranslatedActionDescription))]
        public string ActionDescription
	    {
	        get => _actionDescription;
            set => SetField(ref _actionDescription, value);
	    }

	    private void UpdateActionIcon()
	    {
            // Picks, from the branding image set for the current name, the image that best fits
            // the platform's display density.
            ActionIcon = ImageSet.FromBranding(ActionIconName).GetBestToPlatformDensityImage();
	    }

        public enum PeerAction
        {
            None,
            Dial,
            DialNoPrefix,
            Email
        }
    }
}
