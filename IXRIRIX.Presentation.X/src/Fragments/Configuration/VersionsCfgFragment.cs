/*
 * Configuration fragment that lists file versions in a full-width grid with icon, name and version
 * columns, optionally followed by buttons that open the notices and license files. Branding is
 * applied in the constructor so the optional VersionsImage can supply the icon shown on every row.
 * A button is created only when the environment names its resource, and the button array only when
 * at least one button exists; SetLoaded and CreateContent skip the missing ones. Setting
 * FileVersions replaces all grid rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Misc;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.Versions)]
    public class VersionsCfgFragment : BaseCfgFragment, IVersionsCfgFragment
    {
        private readonly ContentElementWrapper _grid;
        private readonly ContentElementWrapper _buttonNotices;
        private readonly ContentElementWrapper _buttonEula;
        private readonly ContentElementWrapper _buttonArray;

        /// <summary>
        /// Filled by the branding call in the constructor. It is marked optional, so branding may
        /// leave it unset.
        /// </summary>
        [Brandable("VersionsImage", Modifier = BrandingModifiers.Optional)]
        private RawImage VersionsImage { get; set; }

        public VersionsCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Versions)
        {
            // Runs before any controls are built, so brandable members such as VersionsImage are
            // assigned first.
            this.ApplyBranding(null);
            _grid = ContentElement.CreateWithNewId("Grid")
                .WithGridHeaders(true)
                .WithWidth("full")
                .WithGridCols(new[]
                {
                    new GridColumn("icon") { Type = "icon" },
                    new GridColumn("name") { Title = "Name".Translate() },
                    new GridColumn("version") { Title = "Version".Translate() },
                })
                .CreateWrapper();

            var buttons = new List<ContentElementWrapper>();
            // The path is captured in a local, so the click handler opens the value read at
            // construction.
            var noticesRes = UcEnvironment.NoticesResource;
            if (!noticesRes.IsNullOrEmpty())
            {
                _buttonNotices = ContentElement.CreateWithNewId("Button")
                .WithText("Notices")
                .CreateWrapper();
                _buttonNotices.ButtonClick += (sender, args) => Platform.Current.OpenFile(noticesRes);
                buttons.Add(_buttonNotices);
            }
            var eulaRes = UcEnvironment.EulaResource;
            if (!eulaRes.IsNullOrEmpty())
            {
                _buttonEula = ContentElement.CreateWithNewId("Button")
                .WithText("License agreement")
                .CreateWrapper();
                _buttonEula.ButtonClick += (sender, args) => Platform.Current.OpenFile(eulaRes);
                buttons.Add(_buttonEula);
            }
            
            // With neither resource present, the array stays null and the section shows only the
            // grid.
            if (buttons.Any())
            {
                _buttonArray = ContentElement.CreateWithNewId("ButtonArray")
                    .WithWidth("full")
                    .WithChildrenElements("buttons", buttons.Select(s => s.Element).ToArray())
                    .CreateWrapper();
            }            
        }

        public override Content[] CreateContent()
        {
            var contentControls = new List<ContentElement> { _grid.Element };
            if (this._buttonArray != null)
                contentControls.Add(_buttonArray.Element);
            // The grid's id is passed under the fillSpace key in the section's custom data.
            return new[] { new Content(null, contentControls.ToArray()) { CustomData = new Dictionary<string, object> { { "fillSpace", _grid.Id } } } };
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _grid.Parent = (WebWindow)Parent;
            if (_buttonArray != null)
                _buttonArray.Parent = (WebWindow)Parent;
            // Each button wrapper is given the window as well, not only the array that contains
            // them.
            if (_buttonNotices != null)
                _buttonNotices.Parent = (WebWindow)Parent;
            if (_buttonEula != null)
                _buttonEula.Parent = (WebWindow)Parent;
        }

        public ObservableCollectionEx<FileVersionsViewModel> FileVersions
        {
            set
            {
                // One icon data URI is computed per update and shared by all rows.
                var icon = VersionsImage.ToDataUri();
                var gridRows = value.ToEnumerableWithNullCheck().Select(s =>
                {
                    // Rows are keyed by file name, so two entries with the same name get the same
                    // row id.
                    return GridRow.WithId(s.Name)
                        .With("icon", icon)
                        .With("name", s.Name)
                        .With("version", s.Version);
                }).ToArray();
                this._grid.UpdateGridRows(gridRows);
            }
        }
    }
}
