using Act.UI;

namespace Daldevan.Act.Plugin
{
	/// <summary>
	/// Class to store shared data.
    /// </summary>
    /// <remarks> There is only one Act! Plugin per application domain - but there potentially could be many instance of our remoted object, so we need to use a static class to hold properties and data that is shared by all instances of the remote object.</remarks>
	internal static class ActShared
    {
        /// <summary>Gets or sets the <see cref="ActApplication"/> for the Act! instance that the Act! Plugin was loaded by.</summary>
        internal static ActApplication App { get; set; }
    }
}
