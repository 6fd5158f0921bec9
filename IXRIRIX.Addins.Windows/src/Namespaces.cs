// Namespaces the add-ins import that hold none of the types they use.
namespace IXRIRIX.Domain.Constants
{
}
