/*
 * Describes one availability value for display, with an optional icon and a translatable display
 * name. The icon is created only when the services supply an availability image profile.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;

namespace IXRIRIX.Presentation.ViewModels
{
    public class AvailabilityViewModel : TranslatableViewModel
    {
        private string _translatedDisplayName;

        public interface IServices
        {
            [CanBeNull]
            IAvailabilityImageProfileProvider AvailabilityImageProfileProvider { get; }
        }

        public Common.Availability Availability { get; }
        public string AbscenceText { get; }

        public RawImage Icon { get; }

        [Translatable(nameof(TranslatedDisplayName))]
        public string DisplayName { get; }

        public string TranslatedDisplayName
        {
            get => _translatedDisplayName;
            private set => SetField(ref _translatedDisplayName, value, nameof(TranslatedDisplayName));
        }

        public AvailabilityViewModel(Common.Availability availability, [NotNull] IServices services, string abscenceText = null)
        {
            Availability = availability;
            // The absence text is optional and stays null when not given.
            AbscenceText = abscenceText;

            if (services.AvailabilityImageProfileProvider?.AvailabilityImageProfile != null)
                Icon = ImageService.Default.GetImageForAvailability(availability, services.AvailabilityImageProfileProvider.AvailabilityImageProfile);

            // Loading gets a fixed text and Busy gets an empty name. Any other value uses its
            // Description attribute or, if it has none, the enum name.
            if (availability == Common.Availability.Loading)
                DisplayName = "Loading...";
            else if (availability == Common.Availability.Busy)
                DisplayName = string.Empty;
            else
                DisplayName = availability.GetAttributeOfType<DescriptionAttribute>()?.Description ?? availability.ToString();
            // Seeded first, so TranslatedDisplayName holds the plain name before translation runs.
            TranslatedDisplayName = DisplayName;
            Translate();
        }
    }
}
