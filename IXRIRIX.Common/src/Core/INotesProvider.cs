/*
 * Provider of a notes string that is initialized from credentials and a partner id, edited through
 * Notes, then saved.
 */
using System.Threading.Tasks;

namespace IXRIRIX.Common.Core
{
	public interface INotesProvider : IProvider
	{
		Task InitializeNotes(LoginCredentials creds, string partnerId);
		string Notes { get; set; }
		Task SaveNotes();
	}
}
