using System;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Extensions
{
    public static class ViewModelExtensions
    {
        /// <summary>
        /// Sets a value in a silent mode. In this case PropertyChanged event will not be fired.
        /// </summary>
        public static void SetSilent<T>(this T viewModel, Action<T> setter) where T : ViewModel
        {
            // The previous flag is restored, so nested calls keep the outer setting; an exception
            // in setter leaves it false.
            var raisePropertyChangedCopy = viewModel.RaisePropertyChanged;
            viewModel.RaisePropertyChanged = false;
            setter(viewModel);
            viewModel.RaisePropertyChanged = raisePropertyChangedCopy;
        }
    }
}
