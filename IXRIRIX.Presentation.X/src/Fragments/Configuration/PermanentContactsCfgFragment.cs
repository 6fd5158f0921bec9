/*
 * Configuration fragment with one select box for choosing the address book where contacts are
 * stored. The box is built in the constructor, bound to its window in SetLoaded, and placed under
 * a translated "Contacts" heading by CreateContent. Its items come from add-in view models, and
 * PermanentAddinId reads and writes the selected item's value.
 */
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.PermanentContacts)]
    public class PermanentContactsCfgFragment : BaseCfgFragment, IPemanentContactsCfgFragment
    {
        private readonly ContentElementWrapper _comboBox;

        public PermanentContactsCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.PermanentContacts)
        {
            _comboBox = ContentElement.CreateWithNewId("SelectBox")
                .WithTitle("Address book to store contacts")
                .WithWidth("md")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            // The wrapper gets its window only here, after the base has marked the fragment
            // loaded. The explicit cast throws InvalidCastException if the parent view is not a
            // WebWindow.
            _comboBox.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[]
            {
                new Content("Contacts".Translate(), new[] { _comboBox.Element }),
            };
        }

        public CrmAddinInfoViewModel[] PermanentAddins
        {
            set
            {
                // Each add-in becomes an item that shows its DisplayText and carries its Id as the
                // value. So PermanentAddinId deals in ids, never in display text.
                _comboBox.Element.WithComboboxItems(value.ToEnumerableWithNullCheck().Select(s =>
                {
                    return new ComboBoxItem(s.DisplayText, s.Id);
                }).ToArray());
            }
        }

        public string PermanentAddinId
        {
            get => _comboBox.RetrieveValue<string>(null);
            set => _comboBox.UpdateValue(value);
        }
    }
}
