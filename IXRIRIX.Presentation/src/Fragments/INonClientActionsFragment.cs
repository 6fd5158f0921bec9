/*
 * Fragment contract for placing a call to a given phone number.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments
{
	public interface INonClientActionsFragment : IFragment
	{
		void HandleMakeCall(string tel, bool noPrefix = false);
	}
}
