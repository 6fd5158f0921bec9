/*
 * Lists the persistence modes a CRM add-in can take.
 */
namespace IXRIRIX.Domain
{
    public enum CrmAddinPersistence
    {
        NotPersistent,
        PersistentNormal,
        PersistentDynamic,
        Osab
    }
}
