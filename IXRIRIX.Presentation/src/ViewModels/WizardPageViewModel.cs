/*
 * One wizard page with an image, a title and text. Title and Text are marked translatable, with
 * translated copies held in TranslatedTitle and TranslatedText.
 */
using System.Diagnostics.Tracing;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Extensions;

namespace IXRIRIX.Presentation.ViewModels
{
	public class WizardPageViewModel : TranslatableViewModel
	{
		private string _title;
		private string _text;
		private string _translatedTitle;
		private string _translatedText;
		private string _image;
		/// <summary>
		/// The constructor is empty; all content is assigned through the notifying setters after
		/// construction.
		/// </summary>
		public WizardPageViewModel()
		{
		}
		public string Image
		{
			get => _image;
			set => SetField(ref _image, value);
		}

		public string TranslatedTitle
		{
			get => _translatedTitle;
			set => SetField(ref _translatedTitle, value);
		}

		public string TranslatedText
		{
			get => _translatedText;
			set => SetField(ref _translatedText, value);
		}

		[Translatable(nameof(TranslatedTitle))]
		public string Title
		{
			get => _title;
			set => SetField(ref _title, value);
		}

		[Translatable(nameof(TranslatedText))]
		public string Text
		{
			get => _text;
			set => SetField(ref _text, value);
		}
	}
}
