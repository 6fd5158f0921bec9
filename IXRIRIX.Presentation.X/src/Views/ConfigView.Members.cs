using System.Collections.Generic;
using System.Drawing;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Fragments.Configuration;
using MyWebWindow.Extensions;
using MyWebWindow.Native;

namespace IXRIRIX.Presentation.X.Views
{
    public partial class ConfigView
    {
        private readonly IViewPresenter _presenter;
        private readonly List<BaseCfgFragment> _fragments = new List<BaseCfgFragment>();
        private ConfigGroupMenuItemViewModel[] _menuItems;

        public ConfigView(IViewPresenter presenter) : base(new NativeWindowConfiguration
        {
            CloseOnEscape = true,
            Resizable = true,
            Title = "Configuration",
            Size = new Size(900, 640).ScalingAware(),
            MinSize = new Size(700, 480).ScalingAware(),
            Icon = new RawImage(IXRIRIX.Common.Branding.Branding.Current.GetByteArray("TrayMenuSettingsImage")).ToBufferImage()
        })
        {
            _presenter = presenter;
            ApplyCenterLocationOnce();
            LoadHtmlFromResource("Config.Config.html");
        }
    }
}
