/*
 * Turns one timestamped, directed piece of data into display text and pretty-prints it when it
 * looks like XML.
 */
using System;
using System.Text;
using System.Xml;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Presentation.ViewModels
{
    public class DataViewModel
    {
        public DataDirection DataDirection { get; }

        private static readonly XmlWriterSettings XmlWriterSettings = new XmlWriterSettings
        {
            Indent = true,
            NewLineOnAttributes = true,
        };
        public DataViewModel(DataDirection dataDirection, DateTime when, string? str, byte[]? buffer, Encoding? e)
        {
            DataDirection = dataDirection;
            When = when;
            // Text is chosen in order: a non-empty string, then the buffer decoded with the given
            // encoding or Encoding.Default, else the "% empty %" marker.
            if (!string.IsNullOrEmpty(str))
            {
                Text = str;
            }
            else if (buffer != null)
            {
                Text = (e ?? Encoding.Default).GetString(buffer);
            }
            else
            {
                Text = "% empty %";
            }
            // Text starting with "<" after leading whitespace is parsed and re-indented with each
            // attribute on its own line.
            if (!string.IsNullOrEmpty(Text) && Text.TrimStart().StartsWith("<"))
            {
                try
                {
                    Text = Text.ToXmlDocument().Print(XmlWriterSettings);
                }
                catch { }
            }
        }

        public DateTime When { get; }
        public string Text { get; }
    }
}
