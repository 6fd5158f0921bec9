/*
 * Factory contract that builds CRM content from a title, a legacy flag and CRM configuration.
 */
using IXRIRIX.Common.CrmAddin;
 
namespace IXRIRIX.Presentation.X.Misc 
{ 
    public interface ICrmContentProviderFactory
    { 
        ICrmContent CreateContent(string title, bool isLegacy, ICrmConfiguration config);
    } 
}
