/*
 * Holds small translatable choices for agent state and app bar mode selectors. AgentStateViewModel
 * wraps one agent state with a description. UnavailableAgentStateViewModel ties a state to a break
 * reason, using the reason's id and description as its own id and sub description.
 * AppBarModeViewModel wraps one AppBarMode value, and FromAppBarModeEnum builds one per enum
 * value.
 */
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using IXRIRIX.Common;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class AgentStateViewModel : TranslatableViewModel
    {
        public const string Default = "(Default)";

        private RawImage _icon;
        private string _translatedDescription;

        [NotNull]
        public AgentStateInfoModel AgentState { get; }
        public AgentStateViewModel([NotNull] AgentStateInfoModel agentState, string id = null, string subDescription = null)
        {
            // Without an explicit id, the state's name is used. Two view models for the same state
            // therefore share an id unless one is passed, as the break reason subclass does.
            Id = id ?? agentState.State.ToString();
            AgentState = agentState;
            Description = agentState.Description;
            // The sub description falls back to the main description.
            SubDescription = subDescription ?? Description;
            Translate();
        }

        [Translatable(nameof(TranslatedDescription))]
        public string Description { get; }

        public string TranslatedDescription
        {
            get => _translatedDescription;
            set => SetField(ref _translatedDescription, value, nameof(TranslatedDescription));
        }
        public string SubDescription { get; }

        public RawImage Icon
        {
            get => _icon;
            set => SetField(ref _icon, value, nameof(Icon));
        }
    }


    public class UnavailableAgentStateViewModel : AgentStateViewModel
    {
        [NotNull]
        public BreakReasonViewModel BreakReason { get; }
        public UnavailableAgentStateViewModel([NotNull] AgentStateInfoModel agentState, [NotNull] BreakReasonViewModel breakReason) : base(agentState, breakReason.Id, breakReason.Description)
        {
            BreakReason = breakReason;
        }
    }

    public class AppBarModeViewModel : TranslatableViewModel
    {
        private string _translatedDisplayName;

        public AppBarMode AppBarMode { get; }

        [Translatable(nameof(TranslatedDisplayName))]
        public string DisplayName { get; }

        public string TranslatedDisplayName
        {
            get => _translatedDisplayName;
            set => SetField(ref _translatedDisplayName, value, nameof(TranslatedDisplayName));
        }

        public AppBarModeViewModel(AppBarMode appBarMode, string displayName = null)
        {
            AppBarMode = appBarMode;
            DisplayName = displayName ?? appBarMode.ToString();
            // Seeds the translated name with the untranslated one before Translate runs.
            TranslatedDisplayName = DisplayName;
            Translate();
        }
        public static System.Collections.Generic.IEnumerable<AppBarModeViewModel> FromAppBarModeEnum()
        {
            // Select is deferred, so each enumeration creates new view model instances.
            return System.Enum.GetValues(typeof(AppBarMode)).Cast<AppBarMode>().Select(s => new AppBarModeViewModel(s));
        }
    }
}
