/*
 * Pairs a log level with its description text, computed once at construction.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
    public class LogLevelViewModel : ViewModel
    {
        public LogLevel LogLevel { get; }
        public string DisplayText { get; }
        
        public LogLevelViewModel(LogLevel logLevel)
        {
            LogLevel = logLevel;
            DisplayText = logLevel.GetDescription();
        }
    }
}
