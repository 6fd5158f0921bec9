/*
 * Presents an outgoing number for selection, where a null model (see CreateDefault) stands for the
 * user's own number and is marked IsDefault.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class OutgoingNumberViewModel : TranslatableViewModel
    {
        private string _translatedDisplayName;

        public OutgoingNumberViewModel(OutgoingNumberModel outgoingNumber)
        {
            OutgoingNumber = outgoingNumber;
            IsDefault = outgoingNumber is null;
            // The default entry uses the same fixed text as both Id and DisplayName.
            Id = outgoingNumber?.Id ?? "(My own number)";
            DisplayName = outgoingNumber?.Description ?? "(My own number)";
            // DisplayName never changes after construction, so translating here fills
            // TranslatedDisplayName before the view first reads it.
            Translate();
        }

        public OutgoingNumberModel OutgoingNumber { get; }

        public string TranslatedDisplayName
        {
            get => _translatedDisplayName;
            set => SetField(ref _translatedDisplayName, value, nameof(TranslatedDisplayName));
        }

        [Translatable("TranslatedDisplayName")]
        public string DisplayName { get; }

        public bool IsDefault { get; }

        public static OutgoingNumberViewModel CreateDefault()
        {
            return new OutgoingNumberViewModel(null);
        }
    }
}
