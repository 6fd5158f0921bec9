/*
 * Holds a response's parsed status code (0 if absent) and text.
 */
namespace CrmAddin.Goldmine.Api
{
	internal struct ResponseStatus
	{
		internal int Code;
		internal string Status;
	}
}
