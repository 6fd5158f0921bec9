/*
 * Looks up add-ins by id and reports each add-in's enabled state.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;

namespace IXRIRIX.Domain.Managers
{
    public interface IAddinManager
    {
        IAddin FindAddinById(string id);
        AddinEnabledState CheckAddinState(IAddin addin);
    }
}
