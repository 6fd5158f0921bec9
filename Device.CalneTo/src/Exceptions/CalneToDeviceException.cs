using System;

namespace Device.CalneTo.Exceptions
{
    public class CalneToDeviceException : Exception
    {
        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="text">Pass message.</param>
        public CalneToDeviceException(string text) : base(text)
        {
        }
    }
}
