using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Services.EventBusMessages;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public partial class AddressBookSearchFragmentPresenter
    {
        // Opens the add-contact view for the call this search serves, under this search's dedup token.
        private void FragmentOnAddContact(object sender, AddressBookAddContactEventArgs e)
        {
            var state = StateObject.New()
                .Add("#CallSourceModel", StateCall)
                .Add("#DedupToken", _dedupToken);
            _eventBusService.Post(new NavigateEventBusMessage("ViewRole.AddContact") { State = state });
        }
    }
}
