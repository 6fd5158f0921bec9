/*
 * Serializable record pairing a controlled feature with an id and an active flag.
 */
using System;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Core
{
    /// <summary>
    ///     Represents UC Policy
    /// </summary>
    [Serializable]
    public class Policy
    {
        public ControlledFeature PolicyFeature { get; set; }

        public string Id { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        ///     Текстовое представление.
        /// </summary>
        /// <returns>Строка.</returns>
        public override string ToString()
        {
            // Shows only the feature; Id and IsActive are left out.
            return PolicyFeature.ToString();
        }
    }
}
