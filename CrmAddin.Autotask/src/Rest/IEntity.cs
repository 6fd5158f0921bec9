/*
 * Contract for queried entities: each carries a settable numeric Id.
 */
namespace CrmAddin.Autotask.Rest
{
    public interface IEntity
    {
        long Id { get; set; }
    }
}
