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
    [ConfigFragment(ConfigFragmentType.DeviceStatus)]
    public class DeviceStatusCfgFragment : BaseCfgFragment, IDeviceStateFragment
    {
        private readonly ContentElementWrapper _grid;
        private ObservableCollectionEx<DeviceStateViewModel> _states;

        public DeviceStatusCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.DeviceStatus)
        {
            _grid = ContentElement.CreateWithNewId("Grid")
                .WithGridHeaders(true)
                .WithWidth("full")
                .WithGridCols(
                    new GridColumn("name") { Title = "Name".Translate() },
                    new GridColumn("type") { Title = "Type".Translate() },
                    new GridColumn("state") { Title = "State".Translate() },
                    new GridColumn("features") { Title = "Features".Translate() })
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _grid.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content("Device status".Translate(), _grid.Element) };
        }

        public ObservableCollectionEx<DeviceStateViewModel> DeviceStates
        {
            set
            {
                if (_states != null)
                {
                    _states.CollectionChanged -= OnStatesChanged;
                    _states.ItemPropertyChanged -= OnStatesChanged;
                }
                _states = value;
                if (_states != null)
                {
                    _states.CollectionChanged += OnStatesChanged;
                    _states.ItemPropertyChanged += OnStatesChanged;
                }
                UpdateRows();
            }
        }

        private void OnStatesChanged(object sender, System.EventArgs e)
        {
            UpdateRows();
        }

        private void UpdateRows()
        {
            _grid.UpdateGridRows(_states.ToEnumerableWithNullCheck().Select((s, i) => GridRow.WithId(i.ToString())
                .With("name", s.Name)
                .With("type", s.Type)
                .With("state", s.TranslatedState)
                .With("features", s.TranslatedDeviceFeatures)).ToArray());
        }
    }
}
