using System;
using System.Linq;
using System.Text;
using IXRIRIX.Common;

namespace Device.XmppSimple
{
    // Carries the program's own availability (and absence text) to other users of the program through what plain XMPP
    // shares: a code in front of the status message, and a trailer after the avatar image's bytes (viewers ignore it).
    public static class Hack
    {
        private const char Mark = '\u2063';
        private static readonly byte[] ImageMark = Encoding.ASCII.GetBytes("IXSTATE");

        public static string EncodeString(string text, int code) => Mark + code.ToString() + Mark + text;

        public static bool DecodeString(string value, out int code, out string text)
        {
            code = 0;
            text = value;
            var end = value?.IndexOf(Mark, 1) ?? -1;
            if (value == null || value.Length == 0 || value[0] != Mark || end < 0 || !int.TryParse(value.Substring(1, end - 1), out code))
                return false;
            text = value.Substring(end + 1);
            return true;
        }

        public static byte[] EncodeImage(byte[] image, Availability availability, string absenceText, bool isFake)
        {
            var state = Encoding.UTF8.GetBytes((int)availability + "\n" + (isFake ? 1 : 0) + "\n" + absenceText);
            return image.Concat(ImageMark).Concat(state).Concat(BitConverter.GetBytes(state.Length)).ToArray();
        }

        public static bool DecodeImage(byte[] image, out Availability availability, out string absenceText, out bool wasFake)
        {
            availability = Availability.Free;
            absenceText = null;
            wasFake = false;
            if (image == null || image.Length < ImageMark.Length + 4)
                return false;
            var length = BitConverter.ToInt32(image, image.Length - 4);
            var start = image.Length - 4 - length;
            if (length < 0 || start - ImageMark.Length < 0 || !image.Skip(start - ImageMark.Length).Take(ImageMark.Length).SequenceEqual(ImageMark))
                return false;
            var parts = Encoding.UTF8.GetString(image, start, length).Split(new[] { '\n' }, 3);
            availability = (Availability)int.Parse(parts[0]);
            wasFake = parts[1] == "1";
            absenceText = parts[2].Length == 0 ? null : parts[2];
            return true;
        }
    }
}
