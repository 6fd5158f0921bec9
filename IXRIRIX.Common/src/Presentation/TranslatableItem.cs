using System;

namespace IXRIRIX.Common.Presentation
{
    /// <summary>
    /// Item which can be translated by using a translations system.
    /// </summary>
    public sealed class TranslatableItem
    {
        /// <summary>
        /// Getter and Setter let the translation system read and write the text without knowing the
        /// source type.
        /// </summary>
        public TranslatableItem(Object source, String id, Func<String> getter, Action<String> setter, Boolean isDynamic = false)
        {
            Source = source;
            Id = id;
            Getter = getter;
            Setter = setter;
            IsDynamic = isDynamic;
        }

        public Object[] Parameters { get; set; }

        public Object Source { get; }

        /// <summary>
        ///     Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public String Id { get; }

        /// <summary>
        ///     Gets the getter.
        /// </summary>
        /// <value>The getter.</value>
        public Func<String> Getter { get; }

        /// <summary>
        ///     Gets the setter.
        /// </summary>
        /// <value>The setter.</value>
        public Action<String> Setter { get; }

        public Boolean IsDynamic { get; }

        public override String ToString()
        {
            // Shows source and identifier, for example "Form=Title".
            return $"{Source}={Id}";
        }
    }
}
