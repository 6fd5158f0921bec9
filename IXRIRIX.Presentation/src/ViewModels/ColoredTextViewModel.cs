/*
 * Pairs a text with a color for display and raises change notifications for both.
 */
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
    public class ColoredTextViewModel : ViewModel
    {
        private string _text;
        /// <summary>
        /// Stays black unless a color is given.
        /// </summary>
        private UcColor _color = UcColor.Black;

        public ColoredTextViewModel()
        {
        }

        public ColoredTextViewModel(string text, UcColor color)
        {
            Text = text;
            Color = color;
        }

        public string Text
        {
            get => _text;
            set => SetField(ref _text, value, nameof(Text));
        }

        public UcColor Color
        {
            get => _color;
            set => SetField(ref _color, value, nameof(Color));
        }
    }
}
