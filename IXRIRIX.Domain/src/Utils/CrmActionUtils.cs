/*
 * Decides which CRM add-in actions are shown and reports each action's visibility through the
 * updater. Every action starts visible. Then, per add-in, only one action of each show/edit pair
 * stays visible according to the PreferEditAction setting. Phone activity call actions are hidden
 * unless activities are enabled both by branding and by the include mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Utils
{
  public static class CrmActionUtils
  {
    public enum IncludeActivitesKind
    {
      IncludeButCheckConfig,
      IncludeForce,
      DoNotInclude
    }

    public static void ConfigureActions(IEnumerable<CrmAddinActionModel> actions, Action<CrmAddinActionModel, bool> updater, ConfigurationBlob configuration, IncludeActivitesKind includeActivities)
    {
      var preferEditAction = configuration.Items.GetValueOrDefault("ConfigurationItems.PreferEditAction").ToSafe(false);
      // ToDictionary throws on duplicate keys, so each action instance must appear only once.
      var dict = actions.ToDictionary(d => d, d => true);
      void process(string showStr, string editStr)
      {
        var groups = from g in dict.Keys
                     group g by g.Addin.AddinId into s
                     select s.ToArray();
        foreach (var group in groups)
        {
          var show = group.FirstOrDefault(f => f.ActionId == showStr);
          var edit = group.FirstOrDefault(f => f.ActionId == editStr);
          var visible = preferEditAction ? edit : show;
          var nvisible = preferEditAction ? show : edit;
          // If the preferred action exists, it stays visible and the other one of the pair is
          // hidden; if only the other one exists, it stays visible. E.g. with PreferEditAction set
          // and both ShowRecord and ShowRecordInEditMode present, ShowRecord is hidden.
          visible.IfNull(() => nvisible.IfNotNull(f => dict[f] = true), vm =>
          {
            dict[vm] = true;
            nvisible.IfNotNull(f => dict[f] = false);
          });
        }
      }

      process("ShowRecord", "ShowRecordInEditMode");
      process("CreatePhoneActivityAndShow", "CreatePhoneActivityAndEdit");
      foreach (var action in dict.Keys.ToArray())
      {
        var cfg = configuration.CrmAddins.GetValueOrDefault(action.Addin.AddinId);
        bool include;
        switch (includeActivities)
        {
          case IncludeActivitesKind.IncludeForce:
            include = true;
            break;
          case IncludeActivitesKind.IncludeButCheckConfig:
            include = cfg?.ShowActivityOnCall ?? false;
            break;
          default:
            include = false;
            break;
        }
        // Activity actions need both the branding flag and the include mode; IncludeButCheckConfig
        // reads the add-in's ShowActivityOnCall and treats a missing config as false.
        var crmActivity = Branding.Behaviour.CrmActivity.Value & include;
        var condition = action.ActionId == "CreatePhoneActivity" || action.ActionId == "CreatePhoneActivityAndEdit" || action.ActionId == "CreatePhoneActivityAndShow";
        if (action.SpecialKind == AddinActionKind.CallAction && condition && !crmActivity)
        {
          dict[action] = false;
        }
      }
      foreach (var pair in dict)
      {
        updater(pair.Key, pair.Value);
      }
    }
  }
}
