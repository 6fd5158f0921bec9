/*
 * Runs a dialog that hosts an HTML form for creating or editing one event rule, made of a trigger
 * and an action. Enum values are turned into the page's string codes through paired forward and
 * reverse maps. LoadFrom flattens an existing item into string dictionaries for the page, and the
 * "submit" callback parses the page's JSON back into a new Configuration.Item exposed as Result.
 * For an edit, LoadFrom must run before submit so the edited item's trigger id carries over. The
 * page also asks for an insert menu of placeholder tokens, which is built from slash-separated
 * paths and shown at screen coordinates worked out from the page's element position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin.Events;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Domain.Models;
using Native = MyWebWindow.Native;

namespace Addin.Events.X
{
    /// <summary>
    /// A modal-style web dialog whose form fields are filled and read entirely through
    /// SendFromCSharp messages and Callback handlers.
    /// </summary>
    public class EditEventWindow : WebWindow
    {
        /// <summary>
        /// Read only by CreateIntegrationItems, so the integration list shown on the page is fixed
        /// once the window has loaded.
        /// </summary>
        private readonly CrmAddinModel[] _crmAddins;

        /// <summary>
        /// The Js* reverse maps are built from these forward maps, so the page strings in each one
        /// must be unique or building the reverse map fails.
        /// </summary>
        private static readonly Dictionary<ActionType, string> ActionTypeToJsMap = new()
        {
            { ActionType.PlaySound, "play_sound" },
            { ActionType.RunProgram, "run_program" },
            { ActionType.ShowMessageBox, "show_message_box" },
            { ActionType.RunWebService, "run_web_service" },
            { ActionType.OpenWebPage, "open_web_page" }
        };

        /// <summary>
        /// Used by ParseAction to turn the page's "action" string back into an enum; each pair of
        /// maps must list the same members in both directions so a loaded item can also be
        /// submitted.
        /// </summary>
        private static readonly Dictionary<string, ActionType> JsToActionTypeMap =
            ActionTypeToJsMap.InvertDictionary();

        /// <summary>
        /// The page's "category" codes; ParseTrigger and CreateTriggerDictFromConfigItem both
        /// depend on this map covering every TriggerType they handle.
        /// </summary>
        private static readonly Dictionary<TriggerType, string> TriggerTypeToJsMap = new()
        {
            { TriggerType.Call, "call" },
            { TriggerType.Device, "device" },
            { TriggerType.Contact, "contact" }
        };

        private static readonly Dictionary<string, TriggerType> JsToTriggerTypeMap =
            TriggerTypeToJsMap.InvertDictionary();

        /// <summary>
        /// HookState and CallState both use "ringing", which is fine because each reverse map is
        /// built from its own forward map.
        /// </summary>
        private static readonly Dictionary<HookStateMatch, string> HookStateToJsMap = new()
        {
            { HookStateMatch.All, "all" },
            { HookStateMatch.Held, "held" },
            { HookStateMatch.OnHook, "on_hook" },
            { HookStateMatch.OffHook, "off_hook" },
            { HookStateMatch.Ringing, "ringing" },
            { HookStateMatch.Offline, "offline" }
        };

        private static readonly Dictionary<string, HookStateMatch> JsToHookStateMap =
            HookStateToJsMap.InvertDictionary();

        private static readonly Dictionary<DndMatch, string> DndToJsMap = new()
        {
            { DndMatch.All, "all" },
            { DndMatch.Off, "off" },
            { DndMatch.On, "on" }
        };

        private static readonly Dictionary<string, DndMatch> JsToDndMap = DndToJsMap.InvertDictionary();

        private static readonly Dictionary<CallStateMatch, string> CallStateToJsMap = new()
        {
            { CallStateMatch.All, "all" },
            { CallStateMatch.Missed, "missed" },
            { CallStateMatch.Completed, "completed" },
            { CallStateMatch.Connected, "connected" },
            { CallStateMatch.Ringing, "ringing" }
        };

        private static readonly Dictionary<string, CallStateMatch> JsToCallStateMap = CallStateToJsMap.InvertDictionary();

        private static readonly Dictionary<CallDirectionMatch, string> CallDirectionToJsMap = new()
        {
            { CallDirectionMatch.All, "all" },
            { CallDirectionMatch.Inbound, "inbound" },
            { CallDirectionMatch.Outbound, "outbound" }
        };

        private static readonly Dictionary<string, CallDirectionMatch> JsToCallDirectionMap =
            CallDirectionToJsMap.InvertDictionary();

        private static readonly Dictionary<CallScopeMatch, string> CallScopeToJsMap = new()
        {
            { CallScopeMatch.All, "all" },
            { CallScopeMatch.External, "external" },
            { CallScopeMatch.Internal, "internal" }
        };

        private static readonly Dictionary<string, CallScopeMatch> JsToCallScopeMap = CallScopeToJsMap.InvertDictionary();

        private static readonly Dictionary<ContactEntriesFoundMatch, string> ContactEntriesToJsMap = new()
        {
            { ContactEntriesFoundMatch.All, "all" },
            { ContactEntriesFoundMatch.Multiple, "multiple" },
            { ContactEntriesFoundMatch.None, "none" },
            { ContactEntriesFoundMatch.One, "one" }
        };

        private static readonly Dictionary<string, ContactEntriesFoundMatch> JsToContactEntriesMap =
            ContactEntriesToJsMap.InvertDictionary();

        /// <summary>
        /// Also the lower bound for the width in OnFormResize, before scaling.
        /// </summary>
        private const int Width = 500;
        /// <summary>
        /// This is the minimum content size; OnFormResize never shrinks the window below Width by
        /// Height.
        /// </summary>
        private const int Height = 500 - 66;

        /// <summary>
        /// Stays null for a new rule; LoadFrom sets it, and it drives both IsEdit and the id copy
        /// in ParseSubmitted.
        /// </summary>
        private string _editItemId;

        /// <summary>
        /// Fixed size, no minimize, maximize or resize, and Escape closes, so Result stays null
        /// unless the submit callback runs first.
        /// </summary>
        public EditEventWindow(CrmAddinModel[] crmAddins) : base(new NativeWindowConfiguration
        {
            Minimizable = false,
            Maximizable = false,
            Frameless = false,
            Resizable = false,
            Title = "Event".Translate(),
            Size = new Size(Width, Height),
            ControlBox = true,
            CloseOnEscape = true,
            TopMost = true,
            ShowInTaskbar = false,
            ShowIcon = false
        })
        {
            _crmAddins = crmAddins;
            LoadHtmlFromResource("CustomEvents.CustomEvents.html");
        }

        #region Trigger

        /// <summary>
        /// Builds the concrete Trigger subtype named by "category", then reads only that subtype's
        /// fields. For example,
        /// {"category":"device","hook_state":"off_hook","do_not_disturb":"all"} gives a
        /// DeviceTrigger with HookState OffHook and Dnd All.
        /// </summary>
        static Trigger ParseTrigger(Newtonsoft.Json.Linq.JToken j)
        {
            // Each lookup in the Js*Map dictionaries throws KeyNotFoundException when the page
            // sends a value missing from the map, so a new enum member needs an entry in its
            // forward map here too.
            TriggerType triggerType = JsToTriggerTypeMap[j.Value<string>("category")];

            switch (triggerType)
            {
                case TriggerType.Device:
                    return new DeviceTrigger
                    {
                        HookState = JsToHookStateMap[j.Value<string>("hook_state")],
                        Dnd = JsToDndMap[j.Value<string>("do_not_disturb")]
                    };

                // Phone numbers are taken as the page sent them, with no mapping, so a missing key
                // gives null.
                case TriggerType.Call:
                    return new CallTrigger
                    {
                        CallDirection = JsToCallDirectionMap[j.Value<string>("direction")],
                        CallScope = JsToCallScopeMap[j.Value<string>("scope")],
                        CallState = JsToCallStateMap[j.Value<string>("state")],
                        RemoteTel = j.Value<string>("remote_tel"),
                        LocalTel = j.Value<string>("local_tel")
                    };

                case TriggerType.Contact:
                    return new ContactTrigger
                    {
                        CallDirection = JsToCallDirectionMap[j.Value<string>("direction")],
                        EntriesFound = JsToContactEntriesMap[j.Value<string>("entries_found")],
                        CrmAddinId = j.Value<string>("integration")
                            .If(f => f.Equals("all"), t => null, t => t)
                    };

                // With the maps as shown, every value in JsToTriggerTypeMap has a case, so this is
                // reached only if the map gains a member without a case here.
                default:
                    throw new NotSupportedException(triggerType.ToString());
            }
        }

        /// <summary>
        /// Produces the same keys ParseTrigger reads, so the page can show a stored trigger and
        /// send it straight back. For example, a CallTrigger with Inbound, External and Missed
        /// gives category "call", direction "inbound", scope "external", state "missed", plus both
        /// phone numbers.
        /// </summary>
        private static Dictionary<string, string> CreateTriggerDictFromConfigItem(Configuration.Item i)
        {
            Dictionary<string, string> dict =
                DictionaryUtils.CreateStringDictionaryAndAdd("category", TriggerTypeToJsMap[i.Trigger.TriggerType]);
            // Dispatches on the runtime type; a Trigger subtype not listed here leaves only the
            // "category" entry.
            switch (i.Trigger)
            {
                case DeviceTrigger dt:
                    dict["hook_state"] = HookStateToJsMap[dt.HookState];
                    dict["do_not_disturb"] = DndToJsMap[dt.Dnd];
                    break;
                case CallTrigger ct:
                    dict["state"] = CallStateToJsMap[ct.CallState];
                    dict["direction"] = CallDirectionToJsMap[ct.CallDirection];
                    dict["scope"] = CallScopeToJsMap[ct.CallScope];
                    dict["remote_tel"] = ct.RemoteTel;
                    dict["local_tel"] = ct.LocalTel;
                    break;
                case ContactTrigger cnt:
                    dict["integration"] = cnt.CrmAddinId;
                    dict["direction"] = CallDirectionToJsMap[cnt.CallDirection];
                    dict["entries_found"] = ContactEntriesToJsMap[cnt.EntriesFound];
                    break;
            }

            return dict;
        }

        #endregion

        #region Action

        /// <summary>
        /// Mirrors ParseTrigger for actions. For example,
        /// {"action":"run_program","program":"x","parameters":"y"} gives a
        /// RunExternalProgramActionInfo with those two strings.
        /// </summary>
        static ActionInfo ParseAction(Newtonsoft.Json.Linq.JToken j)
        {
            // This reads the action kind from "action"; the variable holds an ActionType even
            // though it is named for triggers.
            ActionType triggerType = JsToActionTypeMap[j.Value<string>("action")];

            switch (triggerType)
            {
                case ActionType.PlaySound:
                    return new PlaySoundActionInfo
                    {
                        FileName = j.Value<string>("sound")
                    };

                case ActionType.RunProgram:
                    return new RunExternalProgramActionInfo
                    {
                        Program = j.Value<string>("program"),
                        Parameters = j.Value<string>("parameters")
                    };
                // RunProgram and ShowMessageBox both read the "parameters" key, matching how
                // CreateActionDictFromConfigItem writes them.
                case ActionType.ShowMessageBox:
                    return new ShowMessageBoxActionInfo
                    {
                        Parameters = j.Value<string>("parameters")
                    };

                case ActionType.OpenWebPage:
                    return new OpenWebPageActionInfo
                    {
                        Url = j.Value<string>("url")
                    };

                case ActionType.RunWebService:
                    return new RunWebServiceActionInfo
                    {
                        Endpoint = j.Value<string>("endpoint")
                    };

                default:
                    throw new NotSupportedException(triggerType.ToString());
            }
        }

        /// <summary>
        /// Writes the keys ParseAction reads for each action type; an ActionInfo subtype with no
        /// case here sends only "action".
        /// </summary>
        private static Dictionary<string, string> CreateActionDictFromConfigItem(Configuration.Item i)
        {
            Dictionary<string, string> dict =
                DictionaryUtils.CreateStringDictionaryAndAdd("action", ActionTypeToJsMap[i.Action.ActionType]);
            switch (i.Action)
            {
                case OpenWebPageActionInfo owp:
                    dict["url"] = owp.Url;
                    break;
                case PlaySoundActionInfo pst:
                    dict["sound"] = pst.FileName;
                    break;
                case RunExternalProgramActionInfo rep:
                    dict["program"] = rep.Program;
                    dict["parameters"] = rep.Parameters;
                    break;
                case RunWebServiceActionInfo rwb:
                    dict["endpoint"] = rwb.Endpoint;
                    break;
                case ShowMessageBoxActionInfo smb:
                    dict["parameters"] = smb.Parameters;
                    break;
            }

            return dict;
        }

        #endregion

        /// <summary>
        /// Expects editItem.Trigger to be set, since its Id is read first and the trigger map
        /// lookup runs on it.
        /// </summary>
        public void LoadFrom(Configuration.Item editItem)
        {
            // Setting the id here makes IsEdit true and lets ParseSubmitted give the resubmitted
            // item the same id.
            _editItemId = editItem.Trigger.Id;

            Dictionary<string, string> dictAction = CreateActionDictFromConfigItem(editItem);
            Dictionary<string, string> dictTrigger = CreateTriggerDictFromConfigItem(editItem);

            // The editing flag is sent before the values so the page is in edit mode when the
            // action and trigger fields arrive.
            this.SendFromCSharp("set_is_editing", true);
            this.SendFromCSharp("load_action_values", dictAction);
            this.SendFromCSharp("load_trigger_values", dictTrigger);
        }

        /// <summary>
        /// Null until the page submits; a cancel or Escape close leaves it null, so callers can use
        /// that to tell a cancelled dialog from a saved one.
        /// </summary>
        public Configuration.Item Result { get; private set; }

        /// <summary>
        /// Each key is a slash-separated menu path whose segments are translated for display, and
        /// each value is the placeholder token inserted into the page field. The menu order follows
        /// this dictionary's enumeration.
        /// </summary>
        private static readonly Dictionary<string, string> MenuItems = new Dictionary<string, string>
        {
            { "Call/Id", "{Call.Id}" },
            { "Call/Start", "{Call.Start}" },
            { "Call/State", "{Call.State}" },
            { "Call/Duration", "{Call.Duration}" },
            { "Call/Scope", "{Call.Scope}" },
            { "Call/Direction", "{Call.Direction}" },
            { "Call/Remote tel", "{Call.RemoteTel}" },
            { "Call/Remote name", "{Call.RemoteName}" },
            { "Call/Remote location", "{Call.RemoteLocation}" },
            { "Call/Local tel", "{Call.LocalTel}" },
            { "Call/Local name", "{Call.LocalName}" },

            { "Device/Hook state", "{Device.HookState}" },
            { "Device/Dnd state", "{Device.DndState}" },

            { "Device/Owner contact/Name", "{Device.OwnerContact.Name}" },
            { "Device/Owner contact/Internal tel", "{Device.OwnerContact.InternalTel}" },
            { "Device/Owner contact/External tel", "{Device.OwnerContact.ExternalTel}" },
            { "Device/Owner contact/Location name", "{Device.OwnerContact.LocationName}" },
        };

        /// <summary>
        /// Runs for a mousedown on any element, so a click elsewhere on the page dismisses the menu
        /// as well.
        /// </summary>
        [EventHandler("*", "mousedown")]
        private void OnMouseDown()
        {
            // Any mouse press in the page closes an open insert menu.
            NativeWebWindow.HideContextMenu();
        }

        /// <summary>
        /// The payload gives the clicked field's position and height in page pixels, plus actionId,
        /// which names the field that should receive the token.
        /// </summary>
        [Callback("insert_click")]
        private void OnInsertClick(EventData e)
        {
            int x = (int)e.Payload.Value<float>("x");
            int y = (int)e.Payload.Value<float>("y");
            int height = (int)e.Payload.Value<float>("height");
            string actionId = e.Payload.Value<string>("actionId");

            Point p1 = this.NativeWebWindow.Location;
            // The frame height (title bar and borders) is the window size minus the content size;
            // the page reports y inside the content, so this is added to reach screen coordinates
            // below the clicked field.
            int winMenuHeight = NativeWebWindow.Size.Height - NativeWebWindow.ContentSize.Height;
            // Page coordinates are unscaled CSS pixels, so x and y plus height are scaled before
            // being added to the window origin; y + height puts the menu just under the element.
            Point p2 = new Point(x.ScalingAwareWidth() + p1.X,
                p1.Y + winMenuHeight + (y + height).ScalingAwareHeight().FlipYIfNeeded());
            // The menu appears just under the field. For example, with the window at (100,200), a
            // 30-pixel frame, scale 1 and no flip, and x=40, y=120, height=24, the menu opens at
            // (140, 374).
            this.NativeWebWindow.ShowContextMenu(p2, CreateMenuItems(), item =>
            {
                if (item.Tag != null)
                {
                    // actionId is sent back with the tag, so the page can insert a token such as
                    // "{Call.Id}" into the field that opened the menu.
                    this.SendFromCSharp("insert_click", new { actionId = actionId, tag = item.Tag.ToString() });
                }
            });
        }

        /// <summary>
        /// Turns the flat path keys into a menu tree and returns only the top-level items. For
        /// "Device/Owner contact/Name", the "Device/" node already exists from "Device/Hook state"
        /// and is reused, "Device/Owner contact/" is created under it, and the leaf is created
        /// under that.
        /// </summary>
        private Native.MenuItem[] CreateMenuItems()
        {
            Dictionary<string, Native.MenuItem> subMenus = new Dictionary<string, Native.MenuItem>();
            List<Native.MenuItem> roots = new List<Native.MenuItem>();

            foreach (KeyValuePair<string, string> pair in MenuItems)
            {
                string[] elems = pair.Key.Split('/');
                string hashPath = string.Empty;
                Native.MenuItem item = null;
                for (int i = 0; i < elems.Length; i++)
                {
                    // The key is the joined path with a trailing slash, so "Device/Owner contact/"
                    // and a top-level "Owner contact/" would stay separate entries; paths sharing
                    // a prefix reuse the same submenu.
                    hashPath += elems[i] + "/";

                    if (!subMenus.TryGetValue(hashPath, out Native.MenuItem itemFound))
                    {
                        // The display text is translated, but the lookup key stays the
                        // untranslated path, so two segments that translate to the same text are
                        // still kept apart.
                        itemFound = new Native.MenuItem(elems[i].Translate());
                        if (i == 0) roots.Add(itemFound);
                        subMenus[hashPath] = itemFound;
                        // On the first segment item is still null, so the new node is added to
                        // roots instead of to a parent.
                        item?.SubItems.Add(itemFound);
                    }

                    item = itemFound;
                }

                // Only the leaf of each path gets the Tag, and the menu callback sends only items
                // with a Tag, so clicking a group heading like "Call" inserts nothing.
                item.Tag = pair.Value;
            }

            return roots.ToArray();
        }

        /// <summary>
        /// Closes without setting Result.
        /// </summary>
        [Callback("cancel")]
        private void OnCancel()
        {
            Close();
        }

        /// <summary>
        /// Parsing happens before Close, so if a map lookup throws on an unknown value, Close is
        /// not reached and Result keeps its earlier value.
        /// </summary>
        [Callback("submit")]
        private void OnSubmit(EventData e)
        {
            ParseSubmitted(e);
            Close();
        }

        /// <summary>
        /// Expects the payload to hold a "trigger" object and an "action" object, shaped like the
        /// dictionaries that LoadFrom sends.
        /// </summary>
        private void ParseSubmitted(EventData eventData)
        {
            var jTrigger = eventData.Payload["trigger"];
            var jAction = eventData.Payload["action"];

            Trigger trigger = ParseTrigger(jTrigger);
            ActionInfo action = ParseAction(jAction);

            Configuration.Item item = new Configuration.Item(trigger, action);

            if (_editItemId != null)
            {
                // The dialog builds a fresh Trigger on submit, so the edited item's id is copied
                // back here; without it the save would look like a new rule and be appended as a
                // duplicate.
                item.Trigger.Id = _editItemId;
            }

            Result = item;
        }

        /// <summary>
        /// The values match what ParseTrigger reads from "integration": "all" becomes a null
        /// CrmAddinId, and any other value is an AddinId stored as given.
        /// </summary>
        object CreateIntegrationItems()
        {
            // The "all" entry always comes first, followed by one entry per CRM add-in using its
            // add-in id as the value.
            List<object> items = new List<object>
            {
                new
                {
                    text = "All".Translate(),
                    value = "all"
                }
            };

            items.AddRange(from s in _crmAddins
                select new
                {
                    text = s.Name,
                    value = s.AddinId
                });

            return items.ToArray();
        }

        /// <summary>
        /// True only after LoadFrom has run.
        /// </summary>
        public bool IsEdit => _editItemId != null;

        /// <summary>
        /// Sends the integration list and locale once the page has loaded, then centres the window,
        /// whose size may already have been changed by form_resize.
        /// </summary>
        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);
            this.SendFromCSharp("load_integration_items", CreateIntegrationItems());
            this.SendFromCSharp("set_locale", Translator.Default.ResolvedLanguage.ToString());
            NativeWebWindow.CenterScreen();
        }

        /// <summary>
        /// For example, a reported size of 420 by 600 becomes 500 by 600 before scaling, because
        /// the width is raised to the minimum.
        /// </summary>
        [Callback("form_resize")]
        private void OnFormResize(EventData e)
        {
            // The page reports its content size, clamped to the minimum and scaled to device
            // pixels, so the dialog grows to fit its form.
            NativeWebWindow.ContentSize = new Size(
                Math.Max(e.Payload.Value<int>("width"), Width),
                Math.Max(e.Payload.Value<int>("height"), Height)).ScalingAware();
        }
    }
}
