using System.Collections.Specialized;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.DeviceSelector)]
    public class DeviceSelectorCfgFragment : BaseCfgFragment, IDeviceSelectorCfgFragment
    {
        private readonly ContentElementWrapper _grid;
        private ObservableCollectionEx<DialingEndpointViewModel> _endpoints;

        public DeviceSelectorCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.DeviceSelector)
        {
            _grid = ContentElement.CreateWithNewId("Grid")
                .WithGridHeaders(true)
                .WithWidth("full")
                .WithGridSelection("single")
                .WithGridCols(
                    new GridColumn("enabled") { Type = "checkbox" },
                    new GridColumn("name") { Title = "Name".Translate(), Editable = true },
                    new GridColumn("type") { Title = "Type".Translate() })
                .CreateWrapper();
            _grid.Toggle += (sender, args) => Find(args.DataId, e => e.Enabled = args.Value);
            _grid.RowEdit += (sender, args) => Find(args.DataId, e => e.TranslatedName = args.Value);
            _grid.GridSelection += (sender, args) => PreferredEndpointId = args.SelectedRows.FirstOrDefault();
        }

        public bool WithXsiNoneSet => false;

        public bool WithArtificialTeams => false;

        public string PreferredEndpointId { get; private set; }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _grid.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content("Devices".Translate(), _grid.Element) };
        }

        public ObservableCollectionEx<DialingEndpointViewModel> Endpoints
        {
            set
            {
                if (_endpoints != null)
                    _endpoints.CollectionChanged -= OnEndpointsChanged;
                _endpoints = value;
                if (_endpoints != null)
                    _endpoints.CollectionChanged += OnEndpointsChanged;
                UpdateRows();
            }
        }

        private void Find(string id, System.Action<DialingEndpointViewModel> action)
        {
            var endpoint = _endpoints?.FirstOrDefault(f => f.Id == id);
            if (endpoint != null)
                action(endpoint);
        }

        private void OnEndpointsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateRows();
        }

        private void UpdateRows()
        {
            _grid.UpdateGridRows(_endpoints.ToEnumerableWithNullCheck().Select(s => GridRow.WithId(s.Id)
                .With("enabled", s.Enabled)
                .With("name", s.TranslatedName)
                .With("type", s.DeviceType)).ToArray());
        }
    }
}
