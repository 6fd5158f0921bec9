using System.Drawing;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.ViewModels;
using MyWebWindow.Extensions;
using MyWebWindow.Native;

namespace IXRIRIX.Presentation.X.Views
{
    public partial class ContactView
    {
        private readonly IViewPresenter _presenter;
        private readonly Scheduler _scheduler;
        private AddressBookRecordViewModel _recordViewModel;

        // Hidden until the page reports its laid-out size through OnFormResize.
        public ContactView(IViewPresenter presenter) : base(new NativeWindowConfiguration
        {
            CloseOnEscape = true,
            Resizable = true,
            Title = "Contact",
            Size = new Size(600, 400).ScalingAware()
        })
        {
            _presenter = presenter;
            _scheduler = Scheduler.FromCurrentContext();
            LoadHtmlFromResource("Contact.Contact.html");
        }
    }
}
