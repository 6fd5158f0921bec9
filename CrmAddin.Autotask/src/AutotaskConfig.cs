/*
 * Edits the Autotask connection settings through four controls: three text boxes for the API user,
 * secret and impersonated user, and an option list of entities. LoadConfig reads an
 * AutotaskSettings object from storage, or builds a default one when storage is null, and copies
 * its values into the controls. SaveConfig writes the control values back into that same object
 * and stores it. SaveConfig depends on _currentSettings, which only LoadConfig assigns, so
 * LoadConfig has to run first.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CrmAddin.Autotask
{
    public class AutotaskConfig : CrmConfiguration
    {
        public AutotaskConfig(AutotaskAddin addin) : base(addin)
        {
            CreateControls();
        }

        /// <summary>
        /// Each call returns a new array, so callers cannot add or remove controls in the internal
        /// list.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        private readonly List<BaseControl> _controls = new List<BaseControl>(); 

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // Writes into the object LoadConfig created, so any fields the controls do not cover
            // keep their loaded values.
            _currentSettings.Username = UsernameTextBox.Value;
            _currentSettings.Secret = SecretTextBox.Value;
            _currentSettings.ImpersonateAs = ImpersonateAsTextBox.Value;
            // Only ticked entities are stored, so an unticked entity is never synced. A ticked entity
            // keeps its loaded cache dates; a newly ticked one starts without any.
            _currentSettings.Entities = EntitiesOptionList.SelectedValues.Cast<AutotaskSettings.Entity>()
                .Select(ent => _currentSettings.Entities?.FirstOrDefault(loaded => loaded.Name == ent.Name) ?? new AutotaskSettings.Entity { Name = ent.Name }).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // A null storage gives default settings, whose Entities lists every supported entity
            // with no cache dates.
            _currentSettings = storage == null ? new AutotaskSettings() : await AutotaskSettings.LoadAsync(storage).ConfigureAwait(false);
            UsernameTextBox.Value = _currentSettings.Username ?? "";
            SecretTextBox.Value = _currentSettings.Secret ?? "";
            ImpersonateAsTextBox.Value = _currentSettings.ImpersonateAs ?? "";
            // An item is ticked when its label matches a stored entity name exactly (ordinal,
            // case-sensitive). When Entities is null, every supported entity is ticked.
            EntitiesOptionList.SelectedValues = EntitiesOptionList.Items
                .Where(li => (_currentSettings.Entities ?? AutotaskSettings.SupportedEntities).Any(ent => ent.Name.Equals(li.Label, StringComparison.Ordinal)))
                .Select(li => li.Value)
                .ToArray();
        }

        private void CreateControls()
        {
            UsernameTextBox = new TextBox {Label = "API user"};
            SecretTextBox = new TextBox {Label = "API user secret", IsPassword = true};
            ImpersonateAsTextBox = new TextBox {Label = "Impersonate user"};

            EntitiesOptionList = new OptionList(AutotaskSettings.SupportedEntities)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid
            };

            // Clearing first keeps the list at exactly these four controls if CreateControls runs
            // more than once.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                UsernameTextBox,
                SecretTextBox,
                ImpersonateAsTextBox,
                EntitiesOptionList
            });
        }

        private TextBox UsernameTextBox, SecretTextBox, ImpersonateAsTextBox;
        private OptionList EntitiesOptionList;
        private AutotaskSettings _currentSettings;
    }
}
