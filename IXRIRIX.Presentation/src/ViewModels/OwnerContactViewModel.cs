/*
 * Contact view model for the owner, built from a contact model with the last two base-constructor
 * arguments left null, adding UserId and External values that raise change notifications when set.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class OwnerContactViewModel : ContactViewModel
    {
        private string _userId;
        private string _external;

        public OwnerContactViewModel(ContactModel contactModel, IServices services)
            : base(contactModel, services, null, null)
        {
        }

        public string UserId
        {
            get => _userId;
            set => SetField(ref _userId, value, nameof(UserId));
        }

        public string External
        {
            get => _external;
            set => SetField(ref _external, value, nameof(External));
        }
    }
}
