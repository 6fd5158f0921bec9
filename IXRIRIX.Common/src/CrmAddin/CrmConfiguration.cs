/*
 * Base for an addin's configuration that keeps its owning addin and leaves the controls, saving
 * and loading to subclasses.
 */
namespace IXRIRIX.Common.CrmAddin {
    using System.Threading.Tasks;
    using Storage;

    public abstract class CrmConfiguration : ICrmConfiguration
    {
        protected CrmConfiguration(ICrmAddin addin) {
            // Set only here, because the property has no setter.
            this.Addin = addin;
        }
        public ICrmAddin Addin { get; }

        public abstract BaseControl[] Controls { get; }
        public abstract Task SaveConfig(IKeyValueStorage storage);
        public abstract Task LoadConfig(IKeyValueStorage storage);
    }
}
