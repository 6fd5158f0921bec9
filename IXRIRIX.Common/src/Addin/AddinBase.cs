/*
 * Base for add-ins holding an id and optional description; subclasses implement loading from a
 * configuration string and unloading.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Persistence.Secure;

namespace IXRIRIX.Common.Addin {
    public abstract class AddinBase : IAddin {
        protected AddinBase(string id, string descr = null) {
            Id = id;
            Description = descr;
        }

        public string Id { get; }
        public string Description { get; }

        public abstract Task Load(string cfg);
        public abstract Task Unload();

        /// <summary>
        /// Null means no configuration control unless a subclass overrides this.
        /// </summary>
        public virtual IAddinConfigControl CreateConfigControl() => null;
    }
}
