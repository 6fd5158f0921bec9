/*
 * Enumerations that triggers use to describe which events they react to. The Description
 * attributes give the display text for each value. Because the first member is each enum's
 * default, a new trigger starts with Ringing, Inbound, All, None and similar values unless set
 * otherwise.
 */
using System.ComponentModel;

namespace Addin.Events
{
    public enum TriggerType
    {
        [Description("Call")]
        Call,
        [Description("Device")]
        Device,
        [Description("Contact")]
        Contact,
        [Description("Button")]
        Button
    }

    public enum ActionType
    {
        [Description("Run program")]
        RunProgram,
        [Description("Play sound")]
        PlaySound,
        [Description("Show message box")]
        ShowMessageBox,
        [Description("Open web page")]
        OpenWebPage,
        [Description("Run web service")]
        RunWebService,
    }

    /// <summary>
    /// Ringing and Connected are reached through CallTrigger.CallStateMap. Missed and Completed are
    /// worked out from the call's state history, and All matches any state.
    /// </summary>
    public enum CallStateMatch
    {
        [Description("Ringing")]
        Ringing,
        [Description("Connected")]
        Connected,
        [Description("Completed")]
        Completed,
        [Description("Missed")]
        Missed,
        [Description("All")]
        All,
    }

    public enum CallDirectionMatch
    {
        [Description("Inbound")]
        Inbound,
        [Description("Outbound")]
        Outbound,
        [Description("All")]
        All,
    }

    public enum CallScopeMatch
    {
        [Description("Internal")]
        Internal,
        [Description("External")]
        External,
        [Description("All")]
        All,
    }

    /// <summary>
    /// All comes first, so it is the default; DeviceTrigger maps the host's hook states onto the
    /// other members.
    /// </summary>
    public enum HookStateMatch
    {
        [Description("All")]
        All,
        [Description("On hook")]
        OnHook,
        [Description("Off hook")]
        OffHook,
        [Description("Ringing")]
        Ringing,
        [Description("Held")]
        Held,
        [Description("Offline")]
        Offline
    }

    public enum SessionStateMatch
    {
        [Description("Connected")]
        Connected,
        [Description("Disconnected")]
        Disconnected
    }

    public enum ForwardingMatch
    {
        [Description("-")]
        None,
        [Description("All")]
        All,
        [Description("On")]
        On,
        [Description("Off")]
        Off
    }

    public enum DndMatch
    {
        [Description("All")]
        All,
        [Description("On")]
        On,
        [Description("Off")]
        Off
    }

    /// <summary>
    /// One and None compare counts. Multiple is matched by ContactTrigger against the result name
    /// instead of a count.
    /// </summary>
    public enum ContactEntriesFoundMatch
    {
        [Description("None")]
        None,
        [Description("One")]
        One,
        [Description("Multiple")]
        Multiple,
        [Description("All")]
        All
    }
}
