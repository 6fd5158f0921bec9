/*
 * Translatable timeout choices. The default sequence is Infinite (-1) followed by 5 to 60 seconds
 * in 5-second steps, 13 entries in total.
 */
using System.Collections.Generic;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Extensions;

namespace IXRIRIX.Presentation.ViewModels
{
	public class TimeoutViewModel : TranslatableViewModel
	{
		private string _translatedDisplayText;

		public static IEnumerable<TimeoutViewModel> GenerateDefaultSequence()
		{
			yield return new TimeoutViewModel(-1);
			for (int seconds = 5; seconds <= 60; seconds += 5)
				yield return new TimeoutViewModel(seconds);
		}

		public TimeoutViewModel(int value)
		{
			// Any negative value reads as Infinite. Otherwise the "<1>" template takes
			// TimeoutSeconds as its parameter, as the Translatable attribute declares.
			DisplayText = value < 0 ? "Infinite" : "<1> secs";
			TimeoutSeconds = value;
			Translate();
		}
		public string TranslatedDisplayText
		{
			get => _translatedDisplayText;
			set => SetField(ref _translatedDisplayText, value);
		}

		[Translatable(nameof(TranslatedDisplayText), ParameterProperties = new[] {nameof(TimeoutSeconds) })]
		public string DisplayText { get; }
		public int TimeoutSeconds { get; }
	}
}
