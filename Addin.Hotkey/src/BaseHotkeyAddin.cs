/*
 * Binds three configured hotkeys, for placing a call, answering and hanging up, to actions on the
 * add-in host. Load parses a JSON configuration, registers a callback for each key with the
 * injected engine, reports to analytics which keys are set, and then initializes the engine.
 * Unload uninitializes the engine. Placing a call dials whatever text is on the clipboard. The
 * engine is passed in through the constructor, so this abstract base holds only the call logic.
 */
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;

namespace Addin.Hotkey
{
    /// <summary>
    /// Holds the key strings read by Load, and Save and Load round-trip it through JSON.
    /// </summary>
    public class Configuration
    {
        public string Save() => this.SerializeToJson();
        public static Configuration Load(string str) => str.DeserializeFromJson<Configuration>();

        public string MakeCallHotkey { get; set; }
        public string AnswerHotkey { get; set; }
        public string HangupHotkey { get; set; }
    }

    public interface IHotkeyEngine
    {
        void Initialize();
        void Uninitiaize();
        bool RegisterHotkey(string hotkey, Action callback);

        IEnumerable<KeyValuePair<string, string>> GetAvailableHotkeys();
    }

    public abstract class BaseHotkeyAddin : AddinBase
    {
        public const string AddinDescription = "Hot keys";
        public const string AddinId = "HotkeyAddin";

        public IAddinHost AddinHost { get; }
        public IHotkeyEngine Engine { get; }

        public BaseHotkeyAddin(IAddinHost addinHost, IHotkeyEngine engine) : base(AddinId, AddinDescription)
        {
            this.AddinHost = addinHost;
            this.Engine = engine;
        }

        public override Task Load(string cfg)
        {
            // With no configuration, no hotkey is registered and the engine is not initialized.
            if (cfg.IsNullOrEmpty()) return Task.CompletedTask;

            var config = JsonConvert.DeserializeObject<Configuration>(cfg);

            // All three keys are registered before Initialize is called below.
            Engine.RegisterHotkey(config.MakeCallHotkey, OnMakeCall);
            Engine.RegisterHotkey(config.AnswerHotkey, OnAnswer);
            Engine.RegisterHotkey(config.HangupHotkey, OnHangup);

            // Only whether each key is non-empty is sent, as "True" or "False", never the key text
            // itself.
            var analytics = DictionaryUtils.CreateStringDictionary()
            .AddInline("MakeCall", (!config.MakeCallHotkey.IsNullOrEmpty()).ToString())
            .AddInline("Answer", (!config.AnswerHotkey.IsNullOrEmpty()).ToString())
            .AddInline("Hangup", (!config.HangupHotkey.IsNullOrEmpty()).ToString());

            Analyst.Current.TrackEvent("Addin.Hotkeys", analytics);

            Engine.Initialize();

            return Task.CompletedTask;
        }

        public override Task Unload()
        {
            Engine.Uninitiaize();
            return Task.CompletedTask;
        }

        private void OnHangup()
        {
            Logger.Trace();

            AddinHost.HangupFirstCall();
        }

        private void OnAnswer()
        {
            Logger.Trace();

            AddinHost.AnswerRingingCall();
        }

        void OnMakeCall()
        {
            Logger.Trace();

            // The clipboard text is passed unchanged as the number, and empty text skips dialing.
            var number = Platform.Current.GetTextFromClipboard();
            if (!string.IsNullOrEmpty(number))
            {
                try
                {
                    // Failures are logged here rather than thrown back into the engine's hotkey
                    // callback.
                    AddinHost.MakeCall(number, false);
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
            }
            else
            {
                Logger.Debug("Clipboard text is empty");
            }
        }

    }

}
