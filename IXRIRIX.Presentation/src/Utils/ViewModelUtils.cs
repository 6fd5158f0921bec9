/*
 * Bridges CRM add-in action view models and their models. One helper lists visible actions that
 * have URLs as text; the other applies configuration-driven visibility to the actions.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Domain.Utils;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Utils
{
	public static class ViewModelUtils
	{
		public static IEnumerable<string> SaveVisibleActionsWithUrls(IEnumerable<CrmAddinActionViewModel> actions)
		{
			foreach (var action in actions.Where(w => w.IsVisible))
			{
				var payload = action.Payload;
				// Only CrmAddinActionModel payloads with a non-empty URL yield a line, formatted
				// as "display text: url".
				if (payload is CrmAddinActionModel model && !model.Url.IsNullOrEmpty())
					yield return action.TranslatedFullDisplayText + ": " + model.Url;
			}
		}
		public static void UpdateActions(CrmAddinActionViewModel[] actions, IConfigManager configManager, CrmActionUtils.IncludeActivitesKind includeActivities)
		{
			var config = configManager.GetConfigurationBlob();
			// Maps each model to its first view model, so the ConfigureActions callback can set
			// IsVisible on it. Actions with other payloads keep their current visibility.
			var proj = actions.Where(w => w.Payload is CrmAddinActionModel).ToSafeDictionary(d => (CrmAddinActionModel)d.Payload, d => d.First());
			CrmActionUtils.ConfigureActions(proj.Keys, (model, b) =>
			{
				proj[model].IsVisible = b;
			}, config, includeActivities);
		}
	}
}
