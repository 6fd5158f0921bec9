using System;
using System.ComponentModel;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Helpers;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.Owner)]
    public class OwnerCfgFragment : BaseCfgFragment, IOwnerContactFragment, IThumbnailImageProfileProvider
    {
        private readonly ContentElementWrapper _nameLabel;
        private readonly ContentElementWrapper _photoLabel;
        private readonly ContentElementWrapper _takeButton;
        private readonly ContentElementWrapper _chooseButton;
        private readonly ContentElementWrapper _deleteButton;
        private readonly ContentElementWrapper _qrCodeLabel;
        private OwnerContactViewModel _owner;

        public event EventHandler<ChangeAvatarEventArgs> ChangeAvatar;

        public OwnerCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Owner)
        {
            _nameLabel = ContentElement.CreateWithNewId("Label").WithTitle("Name").CreateWrapper();
            _photoLabel = ContentElement.CreateWithNewId("Label").WithTitle("Photo").CreateWrapper();
            _takeButton = CreateButton("Take photo", ChangeAvatarEventArgs.ChangeAvatarMode.Take);
            _chooseButton = CreateButton("Choose photo", ChangeAvatarEventArgs.ChangeAvatarMode.Choose);
            _deleteButton = CreateButton("Delete photo", ChangeAvatarEventArgs.ChangeAvatarMode.Delete);
            _qrCodeLabel = ContentElement.CreateWithNewId("Label").WithTitle("Fast login").CreateWrapper();
        }

        private ContentElementWrapper CreateButton(string text, ChangeAvatarEventArgs.ChangeAvatarMode mode)
        {
            var button = ContentElement.CreateWithNewId("Button").WithText(text).CreateWrapper();
            button.ButtonClick += (sender, args) => ChangeAvatar?.Invoke(this, new ChangeAvatarEventArgs(mode)
            {
                Completed = exception =>
                {
                    if (exception != null)
                        MessageBoxUtils.ShowException(exception, "Error");
                }
            });
            return button;
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            foreach (var w in new[] { _nameLabel, _photoLabel, _takeButton, _chooseButton, _deleteButton, _qrCodeLabel })
                w.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[]
            {
                new Content("Owner".Translate(), _nameLabel.Element, _photoLabel.Element, _takeButton.Element, _chooseButton.Element, _deleteButton.Element),
                new Content("Fast login".Translate(), _qrCodeLabel.Element)
            };
        }

        public OwnerContactViewModel OwnerContact
        {
            set
            {
                if (_owner != null)
                    _owner.PropertyChanged -= OwnerOnPropertyChanged;
                _owner = value;
                if (_owner != null)
                    _owner.PropertyChanged += OwnerOnPropertyChanged;
                UpdateOwner();
            }
        }

        public RawImage FastLoginQrCode
        {
            set => SetIcon(_qrCodeLabel, value);
        }

        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => AddressBookHelper.HookStateThumbnailImageProfileProvider;

        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => this;

        public ThumbnailImageProfile ThumbnailImageProfile => AddressBookHelper.ThumbnailImageProfile;

        private static void SetIcon(ContentElementWrapper label, RawImage image)
        {
            label.Element.WithIcon(image);
            label.UpdateControlSet("icon", label.Element.Config["icon"]);
        }

        private void OwnerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateOwner();
        }

        private void UpdateOwner()
        {
            _nameLabel.UpdateText(_owner?.TranslatedName, false);
            SetIcon(_photoLabel, _owner?.Thumbnail);
            _deleteButton.UpdateEnabled(_owner?.Photo != null);
        }
    }
}
