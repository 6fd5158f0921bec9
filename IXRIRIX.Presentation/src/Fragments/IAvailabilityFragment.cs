namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using IXRIRIX.Presentation.Misc;
    using IXRIRIX.Presentation.ViewModels;

    /// <summary>
    /// Lists availabilities and reports the user's choice.
    /// </summary>
    public interface IAvailabilityFragment : IFragment
    {
        ObservableCollectionEx<AvailabilityViewModel> Availabilities { get; set; }

        event EventHandler<AvailabilityEventArgs> AvailabilityChanged;

        IAvailabilityImageProfileProvider AvailabilityImageProfileProvider { get; }

        /// <summary>
        /// absenceText goes with the chosen availability.
        /// </summary>
        void UpdateAvailability(AvailabilityViewModel selectedAvailability, string absenceText);
    }
}
