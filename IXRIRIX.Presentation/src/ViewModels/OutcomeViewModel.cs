/*
 * Exposes an outcome model for display, copying its Description and IsDefault once at construction
 * into read-only properties.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class OutcomeViewModel : ViewModel
    {
        public OutcomeModel OutcomeModel { get; }

        public OutcomeViewModel(OutcomeModel outcomeModel)
        {
            OutcomeModel = outcomeModel;
            Description = outcomeModel.Description;
            IsDefault = outcomeModel.IsDefault;
        }

        public bool IsDefault { get; }

        public string Description { get; }
    }
}
