/*
 * Wraps exceptions in user-friendly messages and shows them as platform error dialogs. Handlers
 * ignore null exceptions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.X.Utils
{
	public class MessageBoxUtils
	{
		public static void CallActionExceptionHandler(Exception e)
		{
			if (e == null)
			{
				return;
			}

			if (!(e is UserFriendlyException))
			{
				e = new UserFriendlyException("That call control command could not be performed", e);
			}

			ShowException(e);
		}

		public static void MakeCallExceptionHandler(Exception e)
		{
			TryMakeCallExceptionHandler(e);
		}

		/// <summary>
		/// Returns false for null and true after showing an error. Any exception, even a
		/// UserFriendlyException, gets wrapped.
		/// </summary>
		public static bool TryMakeCallExceptionHandler(Exception e = null)
		{
			if (e == null)
			{
				return false;
			}

			e = new UserFriendlyException("The selected device was not able to make the call", e);

			ShowException(e);

			return true;
		}

		public static void GenericExceptionHandler(Exception obj)
		{
			if (obj == null)
			{
				return;
			}

			ShowException(obj);
		}

		public static Task ShowException(Exception e, string caption = "Error")
		{
			var message = e.Message;
			// The message comes from the exception itself if it is a UserFriendlyException, or
			// else from the first such inner exception. Otherwise it comes from the last inner
			// exception with no inner exception of its own. For example, A wrapping B wrapping C
			// shows C's message.
			var ufe = e as UserFriendlyException ?? e.EnumerateInnerExceptions().OfType<UserFriendlyException>().FirstOrDefault();
			if (ufe != null)
			{
				message = ufe.TranslatedMessage;
				if (!ufe.TranslatedTitle.IsNullOrEmpty())
				{
					caption = ufe.Title;
				}
			}
			else
			{
				var last = e.EnumerateInnerExceptions().LastOrDefault(f => f.InnerException == null);
				if (last != null)
				{
					message = last.Message;
				}
			}

			return Platform.Platform.Current.ShowError(caption, message);
		}
	}
}
